/*
 * Switches between input, graphics and audio settings tabs. Each button opens its panel alone and
 * makes itself non-interactable to mark it as the selected tab. Start runs the base setup,
 * activates the object, wires the buttons and opens the input tab by default. OnDestroy runs the
 * base cleanup and removes the listeners.
 */
using Game.Infrastructure.Core.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Settings
{
    public class SettingsView : BaseUIView
    {
        [SerializeField] private Button _inputSettingsButton;
        [SerializeField] private Button _graphicsSettingsButton;
        [SerializeField] private Button _audioSettingsButton;

        [SerializeField] private RectTransform _inputPanel;
        [SerializeField] private RectTransform _graphicsPanel;
        [SerializeField] private RectTransform _audioPanel;

        protected override void Start()
        {
            base.Start();

            gameObject.SetActive(true);

            _inputSettingsButton.onClick.AddListener(OnInputButtonClicked);
            _graphicsSettingsButton.onClick.AddListener(OnGraphicButtonClicked);
            _audioSettingsButton.onClick.AddListener(OnAudioButtonClicked);

            // The input tab is selected by default each time Start runs.
            OnInputButtonClicked();
        }

        private void OnInputButtonClicked() => OpenPanel(_inputSettingsButton, _inputPanel);

        private void OnGraphicButtonClicked() => OpenPanel(_graphicsSettingsButton, _graphicsPanel);

        private void OnAudioButtonClicked() => OpenPanel(_audioSettingsButton, _audioPanel);

        private void OpenPanel(Button button, RectTransform panel)
        {
            // Resetting every button and panel first leaves exactly one panel visible and one
            // button disabled, whichever tab was open before.
            EnableAllButtons();
            DisableAllPanels();
            button.interactable = false;
            panel.gameObject.SetActive(true);
        }

        private void DisableAllPanels()
        {
            _inputPanel.gameObject.SetActive(false);
            _graphicsPanel.gameObject.SetActive(false);
            _audioPanel.gameObject.SetActive(false);
        }

        private void EnableAllButtons()
        {
            _inputSettingsButton.interactable = true;
            _graphicsSettingsButton.interactable = true;
            _audioSettingsButton.interactable = true;
        }

        protected override void OnDestroy()
        {
            // Base cleanup runs first, then the three click listeners added in Start are removed.
            base.OnDestroy();

            _inputSettingsButton.onClick.RemoveListener(OnInputButtonClicked);
            _graphicsSettingsButton.onClick.RemoveListener(OnGraphicButtonClicked);
            _audioSettingsButton.onClick.RemoveListener(OnAudioButtonClicked);
        }
    }
}
