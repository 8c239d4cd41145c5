using Game.Infrastructure.Core.Lobby;
using Game.Infrastructure.Core.Services.LobbyPlayers;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Networks
{
    /// <summary>
    /// The game's NetworkManager: gives each connection the player of the current scene and changes
    /// scenes for everyone.
    /// </summary>
    public class GameNetworkManager : NetworkManager
    {
        [SerializeField] private LobbyPlayer _lobbyPlayerPrefab;

        public override void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            LobbyPlayer lobbyPlayer = Instantiate(_lobbyPlayerPrefab);
            NetworkServer.AddPlayerForConnection(conn, lobbyPlayer.gameObject);
        }

        public override void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            if (conn.identity != null && conn.identity.TryGetComponent(out LobbyPlayer lobbyPlayer))
                ServiceLocator.G.Get<ILobbyPlayersService>().UnregisterPlayer(new LobbyPlayerData { Id = lobbyPlayer.Id });

            base.OnServerDisconnect(conn);
        }

        public void ServerLoadScene(string sceneName) => ServerChangeScene(sceneName);
    }
}
