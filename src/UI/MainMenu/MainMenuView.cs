/*
 * Main menu that hides its settings panel at start and wires four buttons: host a friends-only
 * lobby through the lobby service, open the Steam friends overlay to join a friend, show settings,
 * and quit the application. OnDestroy removes the same four listeners.
 */
using Game.Infrastructure.Core.UI.Settings;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Steamworks;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.MainMenu
{
    public class MainMenuView : MonoBehaviour
    {
        [SerializeField] private Button _hostButton;
        [SerializeField] private Button _joinFriendButton;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _quitGameButton;
        [SerializeField] private SettingsView _settingsPanel;

        private void Start()
        {
            // Starts the settings panel closed, so it appears only after the settings button is
            // pressed.
            _settingsPanel.Hide();
            
            _hostButton.onClick.AddListener(OnHostButtonClicked);
            _joinFriendButton.onClick.AddListener(OnJoinFriendButtonClicked);
            _settingsButton.onClick.AddListener(OnSettingsButtonClicked);
            _quitGameButton.onClick.AddListener(OnQuitGameButtonClicked);
        }

        private void OnHostButtonClicked()
        {
            // A friends-only lobby type, so only the host's Steam friends can find and join it.
            ServiceLocator.G.Get<ILobby>().HostLobby(global::Steamworks.ELobbyType.k_ELobbyTypeFriendsOnly);
        }

        private void OnJoinFriendButtonClicked()
        {
            global::Steamworks.SteamFriends.ActivateGameOverlay("Friends");
        }

        private void OnSettingsButtonClicked()
        {
            _settingsPanel.Show();
        }

        private void OnQuitGameButtonClicked()
        {
            // Application.Quit does nothing in the editor and works only in a built player.
            Application.Quit();
        }

        private void OnDestroy()
        {
            _hostButton.onClick.RemoveListener(OnHostButtonClicked);
            _joinFriendButton.onClick.RemoveListener(OnJoinFriendButtonClicked);
            _settingsButton.onClick.RemoveListener(OnSettingsButtonClicked);
            _quitGameButton.onClick.RemoveListener(OnQuitGameButtonClicked);
        }
    }
}
