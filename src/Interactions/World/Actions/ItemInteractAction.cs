/*
 * Base type for actions that run when a player interacts with a world item, each returning new
 * state bytes.
 */
using Game.Infrastructure.Core.Player;
using System;

namespace Game.Infrastructure.Core.Interactions.World.Actions
{
    [Serializable]
    public abstract class ItemInteractAction
    {
        public abstract byte[] OnInteractHandler(SteamPlayer player, WorldItem item);
    }
}
