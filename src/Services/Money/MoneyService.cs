/*
 * Keeps two shared counters, money and tickets, as Mirror SyncVars and mirrors each one into an R3
 * reactive property through its SyncVar hook. The server sets both to zero at start. Every change
 * after that goes through the SyncVar, and the hook copies the new value into the observable
 * property. Increases ignore non-positive amounts. Decreases succeed only when the balance covers
 * the amount.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Utils;
using Mirror;
using R3;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.Money
{
    public class MoneyService : NetworkBehaviour, IMoneyService
    {
        [SyncVar(hook = nameof(OnMoneyChanged))] private int _syncedMoney;
        [SyncVar(hook = nameof(OnTicketsChanged))] private int _syncedTickets;
        
        private readonly ReactiveProperty<int> _money = new ReactiveProperty<int>();
        private readonly ReactiveProperty<int> _tickets = new ReactiveProperty<int>();

        public ReadOnlyReactiveProperty<int> Money => _money;
        public ReadOnlyReactiveProperty<int> Tickets => _tickets;

        public override void OnStartServer()
        {
            _syncedMoney = 0;
            // The reactive properties are set directly here, alongside the SyncVars, so they hold
            // the starting zero right away.
            _money.Value = _syncedMoney;
            
            _syncedTickets = 0;
            _tickets.Value = _syncedTickets;
        }

        [Server]
        public void AddMoney(int amount)
        {
            // Zero and negative amounts are ignored, so this can never lower the balance.
            if (amount <= 0)
                return;

            _syncedMoney += amount;
            this.Log($"Added {amount} money. Full: {_syncedMoney}");
        }

        [Server]
        public bool TryDecreaseMoney(int amount)
        {
            if (amount < 0)
                return false;
            
            // Example: with 10 money, a request for 15 returns false and leaves 10. A request for
            // 10 returns true and leaves 0. A request for 0 succeeds and changes nothing.
            if (_syncedMoney >= amount)
            {
                _syncedMoney -= amount;
                this.Log($"Decrease {amount} money. Full: {_syncedMoney}");
                return true;
            }

            this.Log("No money");
            return false;
        }

        [Server]
        public void AddTickets(int amount)
        {
            if (amount <= 0)
                return;

            _syncedTickets += amount;
            this.Log($"Added {amount} tickets. Full: {_syncedTickets}");
        }

        [Server]
        public bool TryDecreaseTickets(int amount)
        {
            if (amount < 0)
                return false;
            
            if (_syncedTickets >= amount)
            {
                _syncedTickets -= amount;
                this.Log($"Decrease {amount} tickets. Full: {_syncedTickets}");
                return true;
            }

            this.Log("No tickets");
            return false;
        }

        /// <summary>
        /// Zeroes the money and returns the old amount. Tickets are not touched.
        /// </summary>
        public int RemoveMoney()
        {
            int currentMoney = _syncedMoney;
            _syncedMoney = 0;
            this.Log($"Removed all money: {currentMoney}");
            return currentMoney;
        }
        
        /// <summary>
        /// Subscribers to Money see each new synchronized value through this hook.
        /// </summary>
        private void OnMoneyChanged(int oldValue, int newValue) => _money.Value = newValue;

        private void OnTicketsChanged(int oldValue, int newValue) => _tickets.Value = newValue;
    }
}
