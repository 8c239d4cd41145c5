using System;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Core.Items.RepairableItems;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using Mirror;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Scanner
{
    /// <summary>
    /// Action that is performed when the scanner is used. 
    /// It determines the total reward of the targeted repairable item 
    /// and saves this information to the player's inventory state.
    /// </summary>
    [Serializable]
    public class ScanTargetUseAction : ItemUseAction
    {
        public override bool CanUse(SteamPlayer steamPlayer, NetworkBehaviour target) => true;

        /// <summary>
        /// Writes -1 when the target is null or has no repairable, so the screen shows "NON" rather
        /// than a stale reward.
        /// </summary>
        public override void CompleteUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            // Without an inventory there is no slot to hold the result, so the scan is dropped
            // silently.
            if (!steamPlayer.TryGetComponent<PlayerInventory>(out var inventory))
                return;

            int scannedReward = -1;

            if (target != null)
            {
                BaseRepairableItem repairable = null;

                // A RepairPoint is checked first and reports its MainRepairable's reward, so
                // aiming at a point scores the whole item it belongs to.
                if (target.TryGetComponent<RepairPoint>(out var repairPoint))
                    repairable = repairPoint.MainRepairable;
                else if (target.TryGetComponent<BaseRepairableItem>(out var repairableItem))
                    repairable = repairableItem;

                if (repairable != null)
                    scannedReward = repairable.Reward;
            }

            // Reads and rewrites the currently selected slot, so the scanner must still be the
            // active item when the use completes.
            var scannerData = ItemStateData.Deserialize<ScannerData>(inventory.Slots[inventory.CurrentSlotIndex].State);
            scannerData.LastScannedReward = scannedReward;
            // Stores the new state through the inventory so the change is synced rather than
            // edited in place.
            inventory.ChangeItemData(scannerData.Serialize());
        }
    }

    /// <summary>
    /// Represents the saved state of the Scanner item.
    /// </summary>
    public class ScannerData : ItemStateData
    {
        /// <summary>
        /// Last scanned reward (-1 if nothing has been scanned).
        /// </summary>
        public int LastScannedReward = -1;
    }

    /// <summary>
    /// Handles client-side visual updates of the scanner based on synced data.
    /// </summary>
    public class ScannerVisuals : ItemVisuals
    {
        [SerializeField] private TMP_Text _screenText;
        [SerializeField] private Image _screenBackground;

        /// <summary>
        /// Updates the scanner's visuals based on the given synced state data.
        /// </summary>
        public override void UpdateData(byte[] state)
        {
            // Empty state means nothing has been synced yet; the screen keeps its current look
            // instead of showing "NON".
            if (state == null || state.Length == 0)
                return;

            var data = ItemStateData.Deserialize<ScannerData>(state);

            // Any negative reward is treated as "nothing scanned", matching the -1 default.
            if (data.LastScannedReward < 0)
            {
                _screenText.text = "NON";
                _screenText.color = Color.red;
                _screenBackground.color = new Color(0.2f, 0, 0);
            }
            else
            {
                // A reward of 250 shows as "$250".
                _screenText.text = $"${data.LastScannedReward}";
                _screenText.color = Color.green;
                _screenBackground.color = new Color(0f, 0.2f, 0f);
            }
        }
    }
}
