/*
 * Service-locator contract for the replicated Steam ID list. Its mutators are server-only in the
 * implementation.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using Mirror;

namespace Game.Infrastructure.Core.Services.GamePlayers
{
    public interface IGamePlayersService : IService
    {
        SyncList<string> Players { get; }
        void AddPlayer(string steamId);
        void RemovePlayer(string steamId);
        void KickPlayer(string steamId);
    }
}
