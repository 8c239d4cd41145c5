/*
 * A popup that shows the reason from a connection-reject message received by the network client
 * and closes when the apply button is pressed. Start hides the panel and registers the handler,
 * and OnDestroy removes both the listener and the handler.
 */
using Game.Infrastructure.Networks.Messages;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.MessageHandler
{
    public class NetworkMessageHandler : MonoBehaviour
    {
        [SerializeField] private RectTransform _panel;
        [SerializeField] private TMP_Text _messageText;
        [SerializeField] private Button _applyButton;
        
        private void Start()
        {
            Hide();
            
            _applyButton.onClick.AddListener(Hide);
            NetworkClient.RegisterHandler<GameConnectionRejectMessage>(Show);
        }

        private void Show(GameConnectionRejectMessage message)
        {
            _panel.gameObject.SetActive(true);
            _messageText.text = message.Reason;
        }

        private void Hide()
        {
            _panel.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            _applyButton.onClick.RemoveListener(Hide);
            // Mirror keys handlers by message type, so this removes whatever handler is registered
            // for that type.
            NetworkClient.UnregisterHandler<GameConnectionRejectMessage>();
        }
    }
}
