/*
 * Shows a fill bar for how long the local player has held an item's use, and hides it while the
 * progress is zero or less. It subscribes to UseHoldProgress on PlayerItemUsage when the local
 * player spawns, or at once if one already exists. It disposes that subscription when the player
 * goes or when this view is destroyed.
 */
using System;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using R3;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Player.Inventory
{
    public class ItemUsageView : MonoBehaviour
    {
        [SerializeField] private GameObject _progressContainer;
        [SerializeField] private Image _progressFillImage;
        
        private IDisposable _playerSubscription;
        
        private void Start()
        {
            gameObject.SetActive(false);
            
            SteamPlayer.LocalPlayerSpawned += Subscribe;
            SteamPlayer.LocalPlayerDestroyed += Unsubscribe;
            
            if (SteamPlayer.Instance != null)
            {
                Subscribe(SteamPlayer.Instance);
            }
        }

        private void Subscribe(SteamPlayer steamPlayer)
        {
            // Reads the component from SteamPlayer.Instance rather than from the argument.
            if (SteamPlayer.Instance.gameObject.TryGetComponent(out PlayerItemUsage playerItemUsage))
            {
                gameObject.SetActive(true);
                // The bar starts hidden, and the first progress value above zero shows it.
                _progressContainer.SetActive(false);
                
                _playerSubscription = playerItemUsage.UseHoldProgress.Subscribe(progress =>
                {
                    bool shouldShow = progress > 0;
                    // Calls SetActive only when visibility actually flips, because this runs on
                    // every progress update.
                    if (_progressContainer.activeSelf != shouldShow)
                    {
                        _progressContainer.SetActive(shouldShow);
                    }

                    if (shouldShow)
                    {
                        // Progress goes straight into fillAmount, which Unity clamps to 0..1. For
                        // example, 0.25 fills a quarter of the bar.
                        _progressFillImage.fillAmount = progress;
                    }
                });
            }
        }
        
        private void Unsubscribe(SteamPlayer steamPlayer)
        {
            gameObject.SetActive(false);
            _playerSubscription?.Dispose();
        }
        
        private void OnDestroy()
        {
            SteamPlayer.LocalPlayerSpawned -= Subscribe;
            SteamPlayer.LocalPlayerDestroyed -= Unsubscribe;
            // Destroyed while the local player lives, the subscription goes here.
            _playerSubscription?.Dispose();
        }
    }
}
