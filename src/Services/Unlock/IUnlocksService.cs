using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Core.Services.Unlock
{
    /// <summary>
    /// Read-only view; adding unlocks is done through the concrete service.
    /// </summary>
    public interface IUnlocksService : IService
    {
        bool IsUnlocked(int id);
    }
}
