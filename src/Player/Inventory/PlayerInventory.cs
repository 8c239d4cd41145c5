/*
 * Fixed-size inventory kept on the server and mirrored to clients through a Mirror SyncList. The
 * server fills the list with empty slots when it starts. After that, its methods act only on the
 * currently selected slot, and every change writes a whole new ItemSlot back through the indexer.
 * Clients choose the selected slot through a command. On each client, the SyncVar hook and the
 * list's OnSet callback turn these changes into local events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Inventory
{
    public class PlayerInventory : NetworkBehaviour
    {
        [SerializeField] private int _capacity;

        [SyncVar(hook = nameof(OnCurrentSlotChanged))]
        private int _currentSlotIndex;

        private readonly SyncList<ItemSlot> _slots = new();
        
        public event Action<int, int> SlotChanged;
        public event Action<int> CurrentSlotChanged;
        
        /// <summary>
        /// Returns a new List built by ToList on every read, so editing it does not change the
        /// synced slots.
        /// </summary>
        public List<ItemSlot> Slots => _slots.ToList();
        public int CurrentSlotIndex => _currentSlotIndex;

        public override void OnStartServer()
        {
            for (int i = 0; i < _capacity; i++)
            {
                _slots.Add(new ItemSlot { Id = 0 });
            }
        }
        
        public override void OnStartClient()
        {
            // Only OnSet is subscribed, so SlotChanged reports indexer assignments but not the
            // initial Add calls; handlers get the index and the new id only.
            _slots.OnSet += (index, slot) => { SlotChanged?.Invoke(index, slot.Id); };
        }

        [Server]
        public void Initialize(List<ItemSlot> slots)
        {
            // Must run after OnStartServer has filled the list; a null list, or one whose count
            // differs from the filled capacity, is ignored without any error.
            if (slots == null || slots.Count != _slots.Count)
                return;
            
            for (int i = 0; i < _slots.Count; i++)
            {
                _slots[i] = new ItemSlot
                {
                    Id = slots[i].Id,
                    State = slots[i].State
                };
            }
        }
        
        [Command]
        public void CmdChangeCurrentSlot(int slotIndex)
        {
            // An out-of-range index sent by a client is dropped; a valid one updates the SyncVar,
            // which triggers OnCurrentSlotChanged on clients.
            if (slotIndex < 0 || slotIndex >= _slots.Count)
                return;
            
            _currentSlotIndex = slotIndex;
        }

        [Server]
        public bool AddItem(int id, byte[] state)
        {
            var currentSlot = _slots[_currentSlotIndex];
            // Adds only into the selected slot and only if its id is 0; when that slot is occupied
            // it returns false without trying other slots.
            if (!currentSlot.IsEmpty)
                return false;
            
            _slots[_currentSlotIndex] = new ItemSlot { Id = id, State = state };
            
            this.Log($"Added item with id: {id}");
            return true;
        }

        [Server]
        public bool RemoveItem(int id)
        {
            // The selected slot must hold exactly this id; for example, if it holds 5,
            // RemoveItem(3) returns false and nothing changes.
            if (_slots[_currentSlotIndex].Id != id)
                return false;
            
            _slots[_currentSlotIndex] = new ItemSlot { Id = 0 };
            return true;
        }

        [Server]
        public bool ChangeItemData(byte[] state)
        {
            // Keeps the slot's id and replaces only its state, even when the slot is empty; the
            // method always reports true.
            _slots[_currentSlotIndex] = new ItemSlot { Id = _slots[_currentSlotIndex].Id, State = state };
            return true;
        }

        private void OnCurrentSlotChanged(int oldSlot, int newSlot)
        {
            CurrentSlotChanged?.Invoke(newSlot);
        }
    }
}
