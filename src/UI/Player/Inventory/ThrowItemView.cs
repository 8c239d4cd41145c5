/*
 * Shows the local player's throw strength as a fill bar driven by ThrowMultiplier on
 * PlayerInventoryView, and hides it while the player spectates. It hooks onto the local player on
 * spawn, or at once if one already exists. It unhooks when the player is removed or when this view
 * is destroyed.
 */
using System;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using R3;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Player.Inventory
{
    public class ThrowItemView : MonoBehaviour
    {
        [SerializeField] private Image _throwBar;
        private IDisposable _subscription;

        private void Start()
        {
            Disable();
            SteamPlayer.LocalPlayerSpawned += Subscribe;
            SteamPlayer.LocalPlayerDestroyed += Unsubscribe;

            if (SteamPlayer.Instance != null)
            {
                Subscribe(SteamPlayer.Instance);
            }
        }

        private void Subscribe(SteamPlayer steamPlayer)
        {
            // Looks for PlayerInventoryView on the player itself; without it the bar stays hidden.
            if (steamPlayer.TryGetComponent(out PlayerInventoryView playerInventoryView))
            {
                Enable();
                steamPlayer.SpectatingChanged += OnSpectatingChanged;
                _subscription = playerInventoryView.ThrowMultiplier.Subscribe(value => { _throwBar.fillAmount = value; });
            }
        }
        
        public void Enable()
        {
            // Resets the bar to empty before showing it, so returning from spectating starts at 0
            // until the next value arrives.
            _throwBar.fillAmount = 0;
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        private void OnSpectatingChanged(bool spectating)
        {
            if (spectating)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }

        private void Unsubscribe(SteamPlayer steamPlayer)
        {
            Disable();
            // Detaches from the player that is going away, matching what Subscribe attached to it.
            steamPlayer.SpectatingChanged -= OnSpectatingChanged;
            _subscription?.Dispose();
        }

        private void OnDestroy()
        {
            SteamPlayer.LocalPlayerSpawned -= Subscribe;
            SteamPlayer.LocalPlayerDestroyed -= Unsubscribe;

            // Destroyed while the local player lives, the player's handlers go here.
            _subscription?.Dispose();
            // Detaches the spectating handler from SteamPlayer.Instance, if one still exists.
            if (SteamPlayer.Instance != null)
                SteamPlayer.Instance.SpectatingChanged -= OnSpectatingChanged;
        }
    }
}
