/*
 * Defines what the player can interact with in the world: a hold time, a hint, an action, and
 * whether it is usable now.
 */
using Game.Infrastructure.Core.Player;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions
{
    public interface IInteractable
    {
        GameObject GameObject { get; }
        float HoldTime { get; }
        void Interact(SteamPlayer player);
        string GetHint();
        
        bool IsUsable => true;
    }
}
