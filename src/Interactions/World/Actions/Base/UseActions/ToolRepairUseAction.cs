/*
 * Repair action for tools that adds the screw minigame to the base repair flow. Starting on a
 * VentilationScrew also starts the minigame. CompleteUse is inherited, so finishing still repairs
 * the target and removes the held item.
 */
using System;
using Game.Infrastructure.Core.Items.RepairableItems.Ventilation;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Minigames;
using JetBrains.Annotations;
using Mirror;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Base.UseActions
{
    [Serializable]
    public class ToolRepairUseAction : RepairTargetUseAction
    {
        public override void StartUse(SteamPlayer steamPlayer, [CanBeNull] NetworkBehaviour target)
        {
            var repairable = GetRepairable(target);
            
            if (repairable != null)
            {
                int itemId = GetCurrentItemId(steamPlayer);
                repairable.SetRepairInProgress(itemId);
                
                if (repairable is VentilationScrew screw && steamPlayer.TryGetComponent<PlayerScrewMinigame>(out var minigame))
                {
                    minigame.TargetStartMinigame(screw);
                }
            }
        }

        public override void StopUse(SteamPlayer steamPlayer, [CanBeNull] NetworkBehaviour target)
        {
            var repairable = GetRepairable(target);
            
            if (repairable != null)
                repairable.SetRepairInProgress(-1);
            
            // Stopping ends the minigame whenever the player has the component, even if the target
            // was null or not a screw.
            if (steamPlayer.TryGetComponent<PlayerScrewMinigame>(out var minigame))
            {
                minigame.TargetStopMinigame();
            }
        }
    }
}
