/*
 * Pause menu for gameplay. The player pause action opens the panel and switches input to UI.
 * Continue or the UI back action closes it and switches input back to gameplay. Settings opens the
 * settings view, and Leave leaves the lobby through the lobby service.
 */
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.UI.Settings;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Steamworks;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Pause
{
    public class PauseView : MonoBehaviour
    {
        [SerializeField] private GameObject _pausePanel;
        [SerializeField] private SettingsView _settingsView;

        [SerializeField] private Button _continueButton;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _leaveButton;

        private IInputSystem _inputSystem;
        private ILobby _lobby;
        private bool _isPaused;

        private void Start()
        {
            _pausePanel.SetActive(false);
            
            _inputSystem = ServiceLocator.G.Get<IInputSystem>();
            _lobby = ServiceLocator.G.Get<ILobby>();
            
            _inputSystem.PlayerPausePerformed += Pause;

            _continueButton.onClick.AddListener(Resume);
            _settingsButton.onClick.AddListener(OnSettingsButtonPressed);
            _leaveButton.onClick.AddListener(Leave);
        }

        private void Pause()
        {
            _pausePanel.SetActive(true);
            _inputSystem.SwitchToUI();
            // Attached here and detached in Resume, so the back action resumes the game only while
            // it is paused.
            _inputSystem.UIBackPerformed += Resume;
        }

        private void Resume()
        {
            _pausePanel.SetActive(false);
            _inputSystem.SwitchToGameplay();
            _inputSystem.UIBackPerformed -= Resume;
        }

        private void OnSettingsButtonPressed()
        {
            _settingsView.Show();
        }

        private void Leave()
        {
            _lobby.LeaveLobby();
        }

        private void OnDestroy()
        {
            _inputSystem.PlayerPausePerformed -= Pause;
            // Removing a handler that is not attached does nothing in C#, so this line covers
            // being destroyed both while paused and while not paused.
            _inputSystem.UIBackPerformed -= Resume;
            _leaveButton.onClick.RemoveListener(Leave);
        }
    }
}
