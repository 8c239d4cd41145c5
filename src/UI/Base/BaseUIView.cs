/*
 * Base for panels that start hidden, open through Show and close from either their back button or
 * the input system's UI back action. Show attaches the close handler to that action and closing
 * detaches it, so the handler is attached only while the panel is shown.
 */
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Injection;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Base
{
    public abstract class BaseUIView : MonoBehaviour
    {
        [SerializeField] private Button _backButton;
        
        protected virtual void Start()
        {
            gameObject.SetActive(false);
            
            _backButton.onClick.AddListener(OnBackButtonPressed);
        }

        public virtual void Show()
        {
            ServiceLocator.G.Get<IInputSystem>().UIBackPerformed += OnBackButtonPressed;
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            // Hide reuses the back handler, so hiding and back-closing also detach the input
            // handler.
            OnBackButtonPressed();
        }

        protected virtual void OnBackButtonPressed()
        {
            ServiceLocator.G.Get<IInputSystem>().UIBackPerformed -= OnBackButtonPressed;
            gameObject.SetActive(false);
        }
        
        protected virtual void OnDestroy()
        {
            _backButton.onClick.RemoveListener(OnBackButtonPressed);
            // Destroyed while shown, the back input handler goes too.
            ServiceLocator.G.Get<IInputSystem>().UIBackPerformed -= OnBackButtonPressed;
        }
    }
}
