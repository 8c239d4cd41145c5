/*
 * Shows a defeat panel with main-menu and retry buttons. Show switches input to UI mode and
 * reveals the retry button only while this peer runs the server. Retry reloads the "Game" scene
 * through GameNetworkManager, and main menu leaves the lobby.
 */
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using Game.Infrastructure.Steamworks;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Player
{
    public class LosePanel : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;

        [SerializeField] private Button _mainMenuButton;
        [SerializeField] private Button _retryButton;

        private void Start()
        {
            Hide();

            _retryButton.onClick.AddListener(OnRetryButtonClicked);
            _mainMenuButton.onClick.AddListener(OnMainMenuButtonClicked);
        }

        public void Show()
        {
            ServiceLocator.G.Get<IInputSystem>().SwitchToUI();
            // Retry is hidden first, so a client never keeps it visible from an earlier Show.
            _retryButton.gameObject.SetActive(false);
            _panel.SetActive(true);
            
            if (NetworkServer.active)
            {
                _retryButton.gameObject.SetActive(true);
            }
        }

        private void Hide() => _panel.SetActive(false);

        /// <summary>
        /// Reachable only on the server side, because Show reveals the retry button only while
        /// NetworkServer.active is true.
        /// </summary>
        private void OnRetryButtonClicked()
        {
            (NetworkManager.singleton as GameNetworkManager).ServerLoadScene("Game");
        }

        private void OnMainMenuButtonClicked()
        {
            ServiceLocator.G.Get<ILobby>().LeaveLobby();
        }

        private void OnDestroy()
        {
            Hide();
        }
    }
}
