/*
 * Service-locator contract for a set of unlocked integer IDs, with an observable that emits each
 * newly unlocked ID.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using R3;

namespace Game.Infrastructure.Core.Services.Unlock
{
    public interface IUnlocksService : IService
    {
        Observable<int> OnItemUnlocked { get; }
        bool IsUnlocked(int id);
        void Unlock(int id);
    }
}
