/*
 * Keeps a server-owned, network-synchronized list of player Steam IDs. The list only changes on
 * the server, and Mirror's SyncList sends each change to clients. Kicking a player removes the ID
 * first and then asks the game's network manager to drop that player's connection.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Networks;
using Mirror;

namespace Game.Infrastructure.Core.Services.GamePlayers
{
    public class GamePlayersService : NetworkBehaviour, IGamePlayersService
    {
        private readonly SyncList<string> _players = new SyncList<string>();

        public SyncList<string> Players => _players;

        [Server]
        public void AddPlayer(string steamId)
        {
            // Makes additions idempotent, so the list never holds the same ID twice.
            if (_players.Contains(steamId))
                return;
            
            _players.Add(steamId);
        }

        [Server]
        public void RemovePlayer(string steamId)
        {
            _players.Remove(steamId);
        }   

        [Server]
        public void KickPlayer(string steamId)
        {
            var networkManager = NetworkManager.singleton as GameNetworkManager;
            // The ID is removed even when the active manager is not a GameNetworkManager, in which
            // case the disconnect request is skipped.
            RemovePlayer(steamId);
            
            if (networkManager == null)
                return;

            networkManager.KickPlayer(steamId);
        }
    }
}
