/*
 * Links Steam lobbies to Mirror networking. Creating a lobby starts a host and publishes the
 * host's Steam ID under a lobby data key. Entering a lobby on a machine that is not already a
 * server reads that key, uses it as the network address and starts a client. The Steam callbacks
 * registered in the constructor drive this flow. `_lobbyId` is set only after a successful create
 * or join, and `LeaveLobby` clears it.
 */
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Utils;
using Mirror;
using Steamworks;

namespace Game.Infrastructure.Steamworks {
    public class SteamLobby : ILobby, IService {
        private const string HostAddressKey = "HostAddress";
        
        private Callback<LobbyCreated_t> _lobbyCreated;
        private Callback<GameLobbyJoinRequested_t> _lobbyJoinRequested;
        private Callback<LobbyEnter_t> _lobbyEntered;
        
        // CSteamID is a struct, so we can use Nullable<>.
        private CSteamID? _lobbyId;
        public CSteamID? LobbyId => _lobbyId;

        private NetworkManager NetworkManager => NetworkManager.singleton;

        public SteamLobby() {
            _lobbyCreated       = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
            _lobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
            _lobbyEntered       = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        }

        public bool OpenInviteOverlay() {
            // Having no lobby returns false without a warning; only a lobby ID that is present but
            // invalid is logged.
            if (!_lobbyId.HasValue) return false;
            if (!_lobbyId.Value.IsValid()) {
                this.LogWarning("Lobby ID is invalid.");
                return false;
            }
            
            SteamFriends.ActivateGameOverlayInviteDialog(_lobbyId.Value);
            return true;
        }

        public void HostLobby(ELobbyType lobbyType) {
            // Leaving first stops any running client or server, so `OnLobbyCreated` can call
            // `StartHost` without a session already active.
            if (_lobbyId != null)
                LeaveLobby();
            
            // The lobby's member limit follows the `NetworkManager`'s `maxConnections`.
            SteamMatchmaking.CreateLobby(lobbyType, NetworkManager.maxConnections);
        }
        
        /// <summary>
        /// Leaves the current lobby and stops networking.
        /// </summary>
        public void LeaveLobby() {
            if (_lobbyId.HasValue) {
                SteamMatchmaking.LeaveLobby(_lobbyId.Value);
            }
            
            if (NetworkClient.active) NetworkManager.StopClient();
            if (NetworkServer.active) NetworkManager.StopServer();

            _lobbyId = null;
        }
        
        private void OnLobbyCreated(LobbyCreated_t callback) {
            // On failure nothing is started and `_lobbyId` keeps whatever value it had.
            if (callback.m_eResult != EResult.k_EResultOK) return;

            NetworkManager.StartHost();
            _lobbyId = new CSteamID(callback.m_ulSteamIDLobby);
            
            // The host's own Steam ID, as text, becomes the address that joining clients pass to
            // `networkAddress`.
            SteamMatchmaking.SetLobbyData(_lobbyId.Value, HostAddressKey, SteamUser.GetSteamID().ToString());
        }
        
        private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t callback) {
            if (_lobbyId != null)
                LeaveLobby();
            
            SteamMatchmaking.JoinLobby(callback.m_steamIDLobby);
        }
        
        private void OnLobbyEntered(LobbyEnter_t callback) {
            // A failed join (the lobby is full or gone) starts nothing and is not kept.
            if (callback.m_EChatRoomEnterResponse != (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) return;

            // When this machine is already running the server, as the host is, it must not also
            // start a separate client.
            if (NetworkServer.active) return;
            
            // Retrieve host address set by host.
            string hostAddress = SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), HostAddressKey);
            
            // This is the Steam ID string the host stored in `OnLobbyCreated`.
            NetworkManager.networkAddress = hostAddress;
            NetworkManager.StartClient();

            _lobbyId = new CSteamID(callback.m_ulSteamIDLobby);
        }
    }
}
