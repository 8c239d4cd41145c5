using Game.Infrastructure.Core.Player;
using JetBrains.Annotations;
using Mirror;
using System;

namespace Game.Infrastructure.Core.Interactions.World.Actions
{
    /// <summary>
    /// Represents the logic triggered when a player is using an item.
    /// </summary>
    [Serializable]
    public abstract class ItemUseAction
    {
        /// <summary>
        /// Default lets every use proceed; overrides return false to block StartUse and CompleteUse
        /// for this player and target.
        /// </summary>
        public virtual bool CanUse(SteamPlayer steamPlayer, NetworkBehaviour target) => true;
        /// <summary>
        /// Called when the player starts using the item.
        /// </summary>
        public virtual void StartUse(SteamPlayer steamPlayer, [CanBeNull]NetworkBehaviour target) { }

        /// <summary>
        /// Called when the player stops using the item.
        /// </summary>
        public virtual void StopUse(SteamPlayer steamPlayer, [CanBeNull]NetworkBehaviour target) { }

        /// <summary>
        /// Called each frame while the player is using the item.
        /// </summary>
        public virtual void UpdateUse(SteamPlayer steamPlayer, [CanBeNull]NetworkBehaviour target) { }

        /// <summary>
        /// Called when the item usage has successfully completed.
        /// </summary>
        public virtual void CompleteUse(SteamPlayer steamPlayer, [CanBeNull]NetworkBehaviour target) { }
    }
}
