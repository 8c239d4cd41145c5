/*
 * Lobby player over Mirror: the owning client reads its Steam ID and name, packs them with a ready
 * flag into LobbyPlayerData and sends it to the server by command. The server registers or updates
 * the player in the lobby players service, but only when the claimed ID matches the Steam ID bound
 * to the sending connection.
 */
using Game.Infrastructure.Core.Services.LobbyPlayers;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using Mirror;
using Steamworks;
using UnityEngine;

namespace Game.Infrastructure.Core.Lobby
{
    public class LobbyPlayer : NetworkBehaviour
    {
        /// <summary>
        /// Written on the server when registration passes, then replicated so all copies expose it
        /// through Id.
        /// </summary>
        [SyncVar] 
        private ulong _playerId;

        public ulong Id => _playerId;

        /// <summary>
        /// These three are filled only on the owning client and are the source of every
        /// LobbyPlayerData it sends.
        /// </summary>
        private ulong _id;
        private string _name;
        private bool _isReady;
        
        private GameNetworkManager _networkManager;

        public override void OnStartLocalPlayer()
        {
            _id = SteamUser.GetSteamID().m_SteamID;
            _name = SteamFriends.GetPersonaName();
            
            _networkManager = NetworkManager.singleton as GameNetworkManager;
            
            CmdAddPlayerData(CreatePlayerData());
        }
        
        public void SetReady(bool isReady)
        {
            _isReady = isReady;
            CmdUpdatePlayerData(CreatePlayerData());
        }

        public void StartGame()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            
            LoadGameScene();
        }
         
        private LobbyPlayerData CreatePlayerData()
        {
            return new LobbyPlayerData()
            {
                Id = _id,
                Name = _name,
                IsReady = _isReady
            };
        }
        
        private void LoadGameScene()
        {
            _networkManager.ServerLoadScene("Game");
        }
         
        [Command]
        private void CmdUpdatePlayerData(LobbyPlayerData lobbyPlayer)
        {
            // A mismatched ID, compared as strings, drops the update silently.
            if (lobbyPlayer.Id.ToString() != GameNetworkManager.SteamIdOf(connectionToClient)) return;
            ServiceLocator.G.Get<ILobbyPlayersService>().UpdatePlayerData(lobbyPlayer);
        }
        
        [Command]
        private void CmdAddPlayerData(LobbyPlayerData lobbyPlayer)
        {
            if (lobbyPlayer.Id.ToString() != GameNetworkManager.SteamIdOf(connectionToClient)) return;
            _playerId = lobbyPlayer.Id;
            ServiceLocator.G.Get<ILobbyPlayersService>().RegisterPlayer(lobbyPlayer);
        }
    }
}
