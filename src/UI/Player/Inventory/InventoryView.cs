/*
 * Hotbar that mirrors the local player's inventory. It highlights the current slot and shows each
 * slot's item icon, looked up by item id in the items database. It hooks onto the local player
 * when that player spawns, or at once if one already exists, and unhooks when the player or this
 * view is destroyed. It hides while the player spectates. SelectSlot and SetSlotIcon use the same
 * index for _slots and for the inventory's Slots, so both lists must be at least that long.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using UnityEngine;

namespace Game.Infrastructure.Core.UI.Player.Inventory
{
    public class InventoryView : MonoBehaviour
    {
        [SerializeField] private ItemsDatabase _itemsDatabase;
        [SerializeField] private List<InventorySlotView> _slots;

        private PlayerInventory _playerInventory;

        private void Start()
        {
            // Hidden until a local player with a PlayerInventory is found.
            gameObject.SetActive(false);

            SteamPlayer.LocalPlayerSpawned += Subscribe;
            SteamPlayer.LocalPlayerDestroyed += Unsubscribe;

            if (SteamPlayer.Instance != null)
            {
                Subscribe(SteamPlayer.Instance);
            }

            // Highlights slot 0 at start, so _slots must hold at least one entry.
            SelectSlot(0);
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        private void OnSpectatingChanged(bool spectating)
        {
            if (spectating)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }

        private void Subscribe(SteamPlayer steamPlayer)
        {
            // A player without a PlayerInventory leaves the view hidden and not hooked.
            if (steamPlayer.gameObject.TryGetComponent(out PlayerInventory playerInventory))
            {
                Enable();
                steamPlayer.SpectatingChanged += OnSpectatingChanged;
                _playerInventory = playerInventory;
                playerInventory.CurrentSlotChanged += SelectSlot;
                playerInventory.SlotChanged += SetSlotIcon;
            }
        }

        private void Unsubscribe(SteamPlayer steamPlayer)
        {
            if (steamPlayer.gameObject.TryGetComponent(out PlayerInventory playerInventory))
            {
                Disable();
                steamPlayer.SpectatingChanged -= OnSpectatingChanged;
                playerInventory.CurrentSlotChanged -= SelectSlot;
                playerInventory.SlotChanged -= SetSlotIcon;
                _playerInventory = null;
            }
        }

        /// <summary>
        /// The second event argument is ignored; the icon is read from the inventory's current
        /// Slots.
        /// </summary>
        private void SetSlotIcon(int index, int _)
        {
            InventorySlotView slot = _slots[index];

            int itemId = _playerInventory.Slots[index].Id;

            // Id 0 is treated as an empty slot and clears the icon.
            if (itemId == 0)
            {
                slot.SetIcon(null);
                return;
            }

            ItemData itemData = _itemsDatabase.Items.FirstOrDefault(i => i.Id == itemId);
            // An id missing from the database leaves the slot's previous icon in place.
            if (itemData == null)
            {
                return;
            }

            slot.SetIcon(itemData.Icon);
        }

        private void SelectSlot(int index)
        {
            foreach (InventorySlotView slot in _slots)
            {
                slot.Deselect();
            }

            _slots[index].Select();
        }

        private void OnDestroy()
        {
            SteamPlayer.LocalPlayerSpawned -= Subscribe;
            SteamPlayer.LocalPlayerDestroyed -= Unsubscribe;

            // Destroyed while the local player lives, the player's handlers go here.
            if (_playerInventory != null)
            {
                // Takes SteamPlayer from the same object as the inventory, which is where
                // Subscribe found both.
                _playerInventory.GetComponent<SteamPlayer>().SpectatingChanged -= OnSpectatingChanged;
                _playerInventory.CurrentSlotChanged -= SelectSlot;
                _playerInventory.SlotChanged -= SetSlotIcon;
            }
        }
    }
}
