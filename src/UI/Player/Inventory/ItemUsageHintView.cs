/*
 * Shows the local player's current item-use hint as text and hides the hint box when the hint is
 * empty. It subscribes to CurrentUseHint on PlayerItemUsage when the local player spawns, or at
 * once if one already exists. It disposes that subscription when the player goes or when this view
 * is destroyed.
 */
using System;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Inventory;
using R3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Player.Inventory
{
    public class ItemUsageHintView : MonoBehaviour
    {
        [SerializeField] private RectTransform _hintContainer;
        [SerializeField] private TMP_Text _hintText;
        
        private IDisposable _playerSubscription;
        
        private void Start()
        {
            // Hidden until a player with a PlayerItemUsage is found.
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
                
                _playerSubscription = playerItemUsage.CurrentUseHint.Subscribe(hint =>
                {
                    // A null or empty hint hides the container; any other text shows it.
                    bool shouldShow = !string.IsNullOrEmpty(hint);
                    _hintContainer.gameObject.SetActive(shouldShow);
                    if (shouldShow)
                    {
                        _hintText.text = hint;
                        // Rebuilds the layout at once, so the container resizes to fit the new
                        // text in this frame.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(_hintContainer);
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
