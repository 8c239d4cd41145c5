/*
 * Runs the lobby screen: it keeps player rows in step with the lobby players service, sends the
 * local player's ready state and lets the host start the game. Start gets the players service and
 * lobby from the service locator, wires the buttons and subscribes to the connect, disconnect and
 * data-change events. Each event handler ignores events while no network client is active. Rows
 * are matched by player Id. Every row change re-checks whether the start button can be pressed,
 * which needs every connected player to be ready.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Core.Lobby;
using Game.Infrastructure.Core.Services.LobbyPlayers;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Steamworks;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Lobby
{
    public class LobbyView : MonoBehaviour
    {
        [SerializeField] private Button _inviteFriendsButton;
 
        [Header("Game Ready")] 
        [SerializeField] private Button _readyButton;
        [SerializeField] private Button _notReadyButton;
        [SerializeField] private Button _startGameButton;
        [SerializeField] private Button _quitGameButton;

        [Header("Players List")] 
        [SerializeField] private LobbyPlayerListElementView _playerElementPrefab;
        [SerializeField] private Transform _listContainer;

        /// <summary>
        /// Rows on screen, at most one per player Id, because OnPlayerAdded skips an Id that is
        /// already present.
        /// </summary>
        private readonly List<LobbyPlayerListElementView> _players = new();
        
        private ILobbyPlayersService _playersService;
        private ILobby _lobby;

        private void Start()
        {
            _playersService = ServiceLocator.G.Get<ILobbyPlayersService>();
            _lobby = ServiceLocator.G.Get<ILobby>();

            // Only a running server, that is the host, keeps the start button; clients hide it.
            if (!NetworkServer.active)
            {
                _startGameButton.interactable = false;
                _startGameButton.gameObject.SetActive(false);
            }
            
            // Everyone starts not ready, so only the Ready button shows.
            _notReadyButton.gameObject.SetActive(false);  

            _inviteFriendsButton.onClick.AddListener(OnInviteFriendsButtonClick);
            _startGameButton.onClick.AddListener(OnStartGameButtonClick);
            _notReadyButton.onClick.AddListener(OnNotReadyButtonClick);
            _readyButton.onClick.AddListener(OnReadyButtonClick);
            _quitGameButton.onClick.AddListener(QuitLobby);
            
            _playersService.PlayerConnected += OnPlayerAdded;
            _playersService.PlayerDisconnected += OnPlayerRemoved;
            _playersService.PlayerDataChanged += OnPlayerChanged;
        }
        
        private void QuitLobby()
        {
            _lobby.LeaveLobby();
        }

        private void StartGame()
        {
            // Goes through the LobbyPlayer component on the local player object, so a local player
            // must already be spawned.
            NetworkClient.localPlayer.gameObject.GetComponent<LobbyPlayer>().StartGame();
        }
        
        private void OnInviteFriendsButtonClick()
        {
            ServiceLocator.G.Get<ILobby>().OpenInviteOverlay();
        }
        
        private void OnStartGameButtonClick() => StartGame();

        private void OnReadyButtonClick()
        {
            // Without an active client there is no local player to mark ready, so the click does
            // nothing.
            if (!NetworkClient.active)
            {
                return;
            }
            
            NetworkClient.localPlayer.gameObject.GetComponent<LobbyPlayer>().SetReady(true);
            
            // Swaps to the Not Ready button at once, without waiting for the service to report the
            // change.
            UpdateReadyButtons(true);
        }
        
        private void OnNotReadyButtonClick()
        {
            if (!NetworkClient.active)
            {
                return;
            }
            
            NetworkClient.localPlayer.gameObject.GetComponent<LobbyPlayer>().SetReady(false);
            UpdateReadyButtons(false);
        }

        private void UpdateReadyButtons(bool isReady)
        {
            _readyButton.gameObject.SetActive(!isReady);
            _notReadyButton.gameObject.SetActive(isReady);
        }

        private void OnPlayerAdded(LobbyPlayerData lobbyPlayerData)
        {
            if (!NetworkClient.active)
            {
                return;
            }
            
            // A repeated connect event for the same Id is ignored, so a player never gets two
            // rows.
            if (_players.Any(p => p.LobbyPlayerData.Id == lobbyPlayerData.Id))
            {
                return;
            }
            
            LobbyPlayerListElementView playerView = Instantiate(_playerElementPrefab, _listContainer);
            playerView.SetPlayerData(lobbyPlayerData);
            
            _players.Add(playerView);
            
            UpdateStartGameButton();
        }

        private void OnPlayerRemoved(LobbyPlayerData lobbyPlayerData)
        {
            if (!NetworkClient.active)
            {
                return;
            }
            
            LobbyPlayerListElementView lobbyPlayerView = _players.Find(p => p.LobbyPlayerData.Id == lobbyPlayerData.Id);
            // An unknown Id has no row to remove, and the start button is left as it was.
            if (lobbyPlayerView == null)
            {
                return;
            }
            
            Destroy(lobbyPlayerView.gameObject);
            _players.Remove(lobbyPlayerView);
            
            UpdateStartGameButton();
        }

        private void OnPlayerChanged(LobbyPlayerData lobbyPlayerData)
        {
            if (!NetworkClient.active)
            {
                return;
            }
            
            LobbyPlayerListElementView lobbyPlayerView = _players.Find(p => p.LobbyPlayerData.Id == lobbyPlayerData.Id);
            if (lobbyPlayerView == null)
            {
                return;
            }
            
            lobbyPlayerView.SetPlayerData(lobbyPlayerData);
            UpdateStartGameButton();
        }

        private void UpdateStartGameButton()
        {
            // Reads the service's connected players rather than the rows, so a player without a
            // row still counts. With no connected players, All returns true and the button is
            // enabled.
            bool isAllPlayerReady = _playersService.GetConnectedPlayers().All(p => p.IsReady);
            
            _startGameButton.interactable = isAllPlayerReady;
        }

        private void OnDestroy()
        {
            // The service handlers go even after the client has stopped, e.g. once the lobby is
            // left.
            _playersService.PlayerConnected -= OnPlayerAdded;
            _playersService.PlayerDisconnected -= OnPlayerRemoved;
            _playersService.PlayerDataChanged -= OnPlayerChanged;

            // Button listeners are removed only while a client is still active. The service
            // handlers above are removed in either case.
            if(!NetworkClient.active)
            {
                return;
            }
            
            _inviteFriendsButton.onClick.RemoveListener(OnInviteFriendsButtonClick);
            _notReadyButton.onClick.RemoveListener( OnNotReadyButtonClick);
            _readyButton.onClick.RemoveListener(OnReadyButtonClick);
        }
    }
}
