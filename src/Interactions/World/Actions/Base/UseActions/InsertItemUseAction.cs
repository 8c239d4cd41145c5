/*
 * Use action that moves the held item into a receptacle on the target. CanUse asks the receptacle
 * whether it accepts the active slot's id and state. CompleteUse builds a world object from
 * _worldPrefab, gives it that state, spawns it, and offers it to the receptacle. The inventory
 * item is removed only if the insertion succeeds; otherwise the spawned object is destroyed again.
 */
using Game.Infrastructure.Core.Items;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using Mirror;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Base.UseActions
{
    /// <summary>
    /// Represents a use action for interacting with an item receptacle.
    /// </summary>
    [Serializable]
    public class InsertItemUseAction : ItemUseAction
    {
        [SerializeField] private GameObject _worldPrefab;

        public override bool CanUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            if (target == null || !target.TryGetComponent<IItemReceptacle>(out var receptacle))
                return false;

            if (!steamPlayer.TryGetComponent<PlayerInventory>(out var inventory))
                return false;

            var activeSlot = inventory.Slots[inventory.CurrentSlotIndex];

            if (activeSlot.IsEmpty)
                return false;

            return receptacle.CanAcceptItem(activeSlot.Id, activeSlot.State);
        }

        public override void CompleteUse(SteamPlayer steamPlayer, NetworkBehaviour target)
        {
            if (target == null || !target.TryGetComponent<IItemReceptacle>(out var receptacle))
                return;

            var inventory = steamPlayer.GetComponent<PlayerInventory>();
            var activeSlot = inventory.Slots[inventory.CurrentSlotIndex];

            var itemGo = GameObject.Instantiate(_worldPrefab);
            // The new object is placed in the target's scene, so it shares a scene with the
            // receptacle.
            SceneManager.MoveGameObjectToScene(itemGo, target.gameObject.scene);

            if (itemGo.TryGetComponent<WorldItem>(out var worldItem))
                worldItem.Initialize(activeSlot.State);

            // The object is spawned on the network before the receptacle is offered it; if the
            // receptacle refuses it, NetworkServer.Destroy removes it again.
            NetworkServer.Spawn(itemGo);

            if (receptacle.TryInsertItem(itemGo, activeSlot.State))
            {
                inventory.RemoveItem(activeSlot.Id);
            }
            else
            {
                NetworkServer.Destroy(itemGo);
            }
        }
    }
}
