/*
 * Moves a player's inventory to and from a JSON save kept per Steam ID by the network manager.
 * GetData bundles the player's Steam ID and the inventory's slots into a PlayerData record for
 * saving. Load reads that player's saved JSON once, deserializes it and passes the slots to the
 * inventory. Awake must run first, because both methods use the components it caches.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Player.Inventory;
using Game.Infrastructure.Networks;
using Mirror;
using Newtonsoft.Json;

namespace Game.Infrastructure.Core.Player
{
    public class PlayerSaves : NetworkBehaviour
    {
        [System.Serializable]
        public class PlayerData
        {
            public string SteamId;
            public List<ItemSlot> InventorySlots = new List<ItemSlot>();
        }

        [SyncVar] private string _data;
        public string Data => _data;

        private SteamPlayer _steamPlayer;
        private PlayerInventory _inventory;

        private bool _loaded = false;

        private void Awake()
        {
            _inventory = GetComponent<PlayerInventory>();
            _steamPlayer = GetComponent<SteamPlayer>();
        }

        [Server]
        public PlayerData GetData()
        {
            return new PlayerData
            {
                SteamId = GetComponent<SteamPlayer>().SteamId,
                InventorySlots = _inventory.Slots,
            };
        }

        [Server]
        public void Load()
        {
            if (!NetworkServer.active) return;

            // The flag is set before the save is read, so later calls return at once even when the
            // save gives no data.
            if (_loaded) return;
            _loaded = true;

            var save = ((GameNetworkManager)NetworkManager.singleton).GetSave(_steamPlayer.SteamId);
            var data = JsonConvert.DeserializeObject<PlayerData>(save);
            // A null result leaves the inventory with whatever slots it already has.
            if (data == null) return;

            _inventory.Initialize(data.InventorySlots);
        }
    }
}
