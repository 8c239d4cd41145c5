/*
 * Shows the local player's current interaction hint and hides it while that player spectates.
 * Start hooks the static spawn and destroy events of SteamPlayer, then subscribes at once if a
 * local player already exists. Subscribe shows the view, listens for spectating changes and
 * mirrors the player's CurrentHint into the text. Unsubscribe hides the view and drops both links.
 * OnDestroy removes the static handlers and whatever is still attached to the living player.
 */
using System;
using System.Diagnostics;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Interactions;
using R3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Game.Infrastructure.Core.UI.Player
{
    public class InteractionHintView : MonoBehaviour
    {
        [SerializeField] private RectTransform _hintContainer;
        [SerializeField] private TMP_Text _hintText;

        private PlayerInteractions _playerInteractions;
        private IDisposable _playerSubscription;

        private void Start()
        {
            // The handlers are hooked before the Instance check, so a player spawning later still
            // reaches Subscribe.
            SteamPlayer.LocalPlayerSpawned += Subscribe;
            SteamPlayer.LocalPlayerDestroyed += Unsubscribe;

            if (SteamPlayer.Instance != null)
            {
                Subscribe(SteamPlayer.Instance);
            }
        }

        public void Enable() => gameObject.SetActive(true);

        public void Disable() => gameObject.SetActive(false);

        private void OnSpectatingChanged(bool spectating)
        {
            // Spectating hides the whole view, and leaving spectating shows it again.
            if (spectating)
            {
                Disable();
                return;
            }

            Enable();
        }

        private void Subscribe(SteamPlayer steamPlayer)
        {
            // The component is read from SteamPlayer.Instance. If it is missing, nothing is
            // subscribed and the view keeps its current active state.
            if (SteamPlayer.Instance.gameObject.TryGetComponent(out PlayerInteractions playerInteractions))
            {
                Enable();
                steamPlayer.SpectatingChanged += OnSpectatingChanged;
                _playerSubscription = playerInteractions.CurrentHint.Subscribe(hint =>
                {
                    // Only an empty string hides the container. Any other value shows it,
                    // including whitespace and null.
                    _hintContainer.gameObject.SetActive(hint != string.Empty);
                    _hintText.text = hint;
                    // Rebuilds the container's layout now, so its size fits the new text in this
                    // frame rather than after the next layout pass.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(_hintContainer);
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
