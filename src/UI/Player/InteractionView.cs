/*
 * Shows a fill bar for the local player's hold progress and hides it while that player spectates.
 * Subscription follows the same pattern as the hint view: static SteamPlayer spawn and destroy
 * events, plus an immediate subscribe if a local player exists. Start hides the object first, so
 * the view appears only once a player with PlayerInteractions is found. Enable and Disable both
 * hide the progress container, which appears only when a progress value above zero arrives.
 */
using System;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Interactions;
using R3;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Player
{
    public class InteractionView : MonoBehaviour
    {
        [SerializeField] private GameObject _progressContainer;
        [SerializeField] private Image _progressFillImage;
        
        private IDisposable _playerSubscription;

        private void Start()
        {
            // Hidden until Subscribe finds a player with PlayerInteractions. The static handlers
            // added below still fire while the object is inactive.
            gameObject.SetActive(false);

            SteamPlayer.LocalPlayerSpawned += Subscribe;
            SteamPlayer.LocalPlayerDestroyed += Unsubscribe;

            if (SteamPlayer.Instance != null)
            {
                Subscribe(SteamPlayer.Instance);
            }
        }

        public void Enable()
        {
            gameObject.SetActive(true);
            // The bar stays hidden after enabling, so a stale fill never shows until fresh
            // progress above zero comes in.
            _progressContainer.SetActive(false);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
            _progressContainer.SetActive(false);
        }

        private void OnSpectatingChanged(bool spectating)
        {
            if (spectating)
            {
                Disable();
                return;
            }

            Enable();
        }

        private void Subscribe(SteamPlayer steamPlayer)
        {
            if (SteamPlayer.Instance.gameObject.TryGetComponent(out PlayerInteractions playerInteractions))
            {
                Enable();
                steamPlayer.SpectatingChanged += OnSpectatingChanged;
                _playerSubscription = playerInteractions.HoldProgress.Subscribe(progress =>
                {
                    // Zero or below hides the bar. For example, 0.4 shows it filled to 0.4, and a
                    // later 0 hides it while leaving the fill at 0.4.
                    bool shouldShow = progress > 0f;
                    // SetActive is called only when the visible state actually changes, not on
                    // every progress update.
                    if (_progressContainer.activeSelf != shouldShow)
                    {
                        _progressContainer.SetActive(shouldShow);
                    }

                    if (shouldShow)
                    {
                        _progressFillImage.fillAmount = progress;
                    }
                });
            }
        }

        private void Unsubscribe(SteamPlayer steamPlayer)
        {
            Disable();
            steamPlayer.SpectatingChanged -= OnSpectatingChanged;
            _playerSubscription?.Dispose();
        }

        private void OnDestroy()
        {
            SteamPlayer.LocalPlayerSpawned -= Subscribe;
            SteamPlayer.LocalPlayerDestroyed -= Unsubscribe;

            // Destroyed while the local player lives, the player's handlers go here.
            _playerSubscription?.Dispose();
            if (SteamPlayer.Instance != null)
                SteamPlayer.Instance.SpectatingChanged -= OnSpectatingChanged;
        }
    }
}
