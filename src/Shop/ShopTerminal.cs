/*
 * Shop terminal that steps through a catalog of items and sells the selected one for tickets, with
 * all changes made on the server. Button presses reach ServerHandleButton, which either moves a
 * synced index or attempts a purchase. Clients learn of index changes through the SyncVar hook and
 * raise OnDisplayItemChanged so displays can update. A purchase checks the item's CanBuy first,
 * then deducts its cost, then lets the item apply its effect.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Core.Items.ShipItems;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Services.Money;
using Game.Infrastructure.Core.Shop.Configs;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Shop
{
    public class ShopTerminal : NetworkBehaviour
    {
        public event Action<ShopItemConfig> OnDisplayItemChanged;

        public Ship3DPrinter Printer => _printer;
        public IReadOnlyList<ShopItemConfig> Catalog => _catalog;
        
        [SerializeField] private Ship3DPrinter _printer;
        [SerializeField] private List<ShopItemConfig> _catalog;
        
        /// <summary>
        /// Index into _catalog of the displayed item, written only on the server; its hook runs on
        /// clients when it changes.
        /// </summary>
        [SyncVar(hook = nameof(OnCurrentIndexChanged))]
        private int _currentIndex;
        
        private IMoneyService _currencyService;

        private void Start()
        {
            _currencyService = ServiceLocator.G.Get<IMoneyService>();
        }
        
        /// <summary>
        /// Shows the item for the index received at spawn, because the change hook does not report
        /// that first value.
        /// </summary>
        public override void OnStartClient()
        {
            if (_catalog.Count > 0)
            {
                OnDisplayItemChanged?.Invoke(_catalog[_currentIndex]);
            }
        }

        public ShopItemConfig GetCurrentItem()
        {
            if (_catalog == null || _catalog.Count == 0)
            {
                return null;
            }
            return _catalog[_currentIndex];
        }

        [Server]
        public void ServerHandleButton(SteamPlayer player, ShopButtonType buttonType)
        {
            if (!NetworkServer.active)
            {
                return;
            }
            
            if (_catalog.Count == 0)
            {
                return;
            }
            
            switch (buttonType)
            {
                case ShopButtonType.Next:
                    // Wraps forward: with three items, index 2 becomes 0.
                    _currentIndex = (_currentIndex + 1) % _catalog.Count;
                    break;
                
                case ShopButtonType.Previous:
                    var newIndex = _currentIndex - 1;
                    // Wraps backward: with three items, index 0 becomes 2.
                    if (newIndex < 0)
                    {
                        newIndex = _catalog.Count - 1;
                    }
                    _currentIndex = newIndex;
                    break;
                
                case ShopButtonType.Buy:
                    TryBuyCurrentItem();
                    break;
            }
        }

        [Server]
        private void TryBuyCurrentItem()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            
            var item = _catalog[_currentIndex];
            
            // CanBuy is checked before any tickets are taken, so a refused item costs nothing, and
            // ProcessPurchase runs only after the deduction succeeds.
            if (!item.CanBuy(this))
            {
                this.Log($"Cannot buy {item.DisplayName} right now.");
                return;
            }

            if (_currencyService.TryDecreaseTickets(item.Cost))
            {
                this.Log($"Item {item.DisplayName} bought for {item.Cost}!");
                item.ProcessPurchase(this);
            }
            else
            {
                this.Log("Not enough money!");
            }
        }

        private void OnCurrentIndexChanged(int oldIndex, int newIndex)
        {
            if (_catalog.Count > 0)
            {
                OnDisplayItemChanged?.Invoke(_catalog[newIndex]);
            }
        }
    }
}
