/*
 * Service-locator contract for shared money and ticket balances, which can be observed as
 * read-only reactive properties.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using R3;

namespace Game.Infrastructure.Core.Services.Money
{
    public interface IMoneyService : IService
    {
        ReadOnlyReactiveProperty<int> Money { get; }
        ReadOnlyReactiveProperty<int> Tickets { get; }
        void AddMoney(int amount);
        bool TryDecreaseMoney(int amount);
        void AddTickets(int amount);
        bool TryDecreaseTickets(int amount);
        /// <summary>
        /// Returns the balance that is cleared.
        /// </summary>
        int RemoveMoney();
    }
}
