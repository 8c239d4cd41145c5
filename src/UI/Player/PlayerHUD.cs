/*
 * Drives the player's HUD. It shows money, charge as a health percentage and a fading stamina bar,
 * along with timed panels for ship events (close-warning countdown, arrival, order end) and quota
 * events (loss, overdue payment). Start hooks static ship and SteamPlayer events. Subscribe
 * connects per-player sources and services when the local player spawns, and Unsubscribe
 * disconnects them and hides the HUD. OnDestroy removes whatever is still attached. The whole HUD
 * is deactivated while spectating, which also stops a running countdown through OnDisable. Stamina
 * visibility is set as a target alpha that Update approaches each frame.
 */
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Core.Player.Stamina;
using Game.Infrastructure.Core.Quota;
using Game.Infrastructure.Core.Services.Money;
using Mirror;
using R3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using DG.Tweening;
using Game.Infrastructure.Core.Ship;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Steamworks;

namespace Game.Infrastructure.Core.UI.Player
{
    public class PlayerHUD : MonoBehaviour
    {
        [SerializeField] private TMP_Text _moneyText;
        [SerializeField] private TMP_Text _healthText;
        [SerializeField] private LosePanel _losePanel;
        [SerializeField] private CanvasGroup _attentionPanel;
        [SerializeField] private TMP_Text _attentionText;
        [SerializeField] private CanvasGroup _arrivedPanel;
        [SerializeField] private TMP_Text _arrivedDaysRemainingText;
        [SerializeField] private CanvasGroup _paymentOverduePanel;
        [SerializeField] private CanvasGroup _orderEndPanel;
        [SerializeField] private TMP_Text _orderRevenueText;

        [Header("Stamina")] [SerializeField] private Image _staminaFillImage;
        [SerializeField] private CanvasGroup _staminaCanvas;
        /// <summary>
        /// Used as the per-frame lerp factor times deltaTime. At 5 and 60 fps, each frame closes
        /// about 8% of the remaining gap.
        /// </summary>
        [SerializeField] private float _staminaFadeSpeed = 5f;

        private IMoneyService _moneyService;
        private IQuotaService _quotaService;

        private IDisposable _moneySubscription;
        private IDisposable _staminaSubscription;

        /// <summary>
        /// The countdown coroutine and its blink tween are kept so PlayAttention and OnDisable can
        /// stop both together.
        /// </summary>
        private Coroutine _attentionRoutine;
        private Sequence _attentionSequence;

        /// <summary>
        /// Set to 0 at full stamina and 1 otherwise, and approached gradually in Update.
        /// </summary>
        private float _targetStaminaAlpha;

        private void Start()
        {
            SteamPlayer.LocalPlayerSpawned += Subscribe;
            SteamPlayer.LocalPlayerDestroyed += Unsubscribe;
            Core.Ship.Ship.ClientCloseRequired += PlayAttention;
            Core.Ship.Ship.ClientArrived += PlayArrived;
            Core.Ship.Ship.ClientReturned += OnOrderEnd;

            if (SteamPlayer.Instance)
            {
                Subscribe(SteamPlayer.Instance);
            }
        }

        private void Update()
        {
            // Stops adjusting once within 0.01 of the target. From 1 toward 0, the alpha halts
            // just below 0.01 rather than reaching exactly 0.
            if (Mathf.Abs(_staminaCanvas.alpha - _targetStaminaAlpha) > 0.01f)
            {
                _staminaCanvas.alpha = Mathf.Lerp(_staminaCanvas.alpha, _targetStaminaAlpha,
                    Time.deltaTime * _staminaFadeSpeed);
            }
        }

        private void Subscribe(SteamPlayer player)
        {
            player.SpectatingChanged += OnSpectatingChanged;
            // Spawning shows the HUD at once, as if spectating had just ended.
            OnSpectatingChanged(false);

            _moneyService = ServiceLocator.G.Get<IMoneyService>();
            _moneySubscription = _moneyService.Money.Subscribe(m =>
            {
                _moneyText.text = $"{m}$";
            });
            _moneyText.text = $"{_moneyService.Money}$";
            _quotaService = ServiceLocator.G.Get<IQuotaService>();
            // Added on every spawn and removed in Unsubscribe, so each spawn and destroy pair
            // leaves one handler.
            _quotaService.ClientLose += OnLose;
            _quotaService.ClientExpired += OnExpired;
            
            if (player.TryGetComponent(out PlayerCharge playerCharge))
            {
                playerCharge.ClientChargeChanged += OnHealthChanged;
                OnHealthChanged(playerCharge.Charge);
            }

            if (player.TryGetComponent(out PlayerStamina playerStamina))
            {
                // Any earlier stamina subscription is disposed before being replaced, so only one
                // stays live.
                _staminaSubscription?.Dispose();
                _staminaSubscription = playerStamina.CurrentStamina.Subscribe(staminaValue =>
                {
                    // MaxStamina is read again on every change rather than captured once.
                    UpdateStaminaUI(staminaValue, playerStamina.MaxStamina);
                });
            }
        }

        private void UpdateStaminaUI(float currentStamina, float maxStamina)
        {
            if (_staminaFillImage != null)
            {
                // For example, 30 of 100 stamina gives a fill of 0.3.
                _staminaFillImage.fillAmount = currentStamina / maxStamina;
            }

            if (_staminaCanvas != null)
            {
                // Full stamina fades the bar out, and any lower value fades it in.
                _targetStaminaAlpha = currentStamina >= maxStamina ? 0f : 1f;
            }
        }

        private void PlayAttention(float time)
        {
            // StartCoroutine cannot run on an inactive object, so while the HUD is hidden the
            // warning is skipped entirely.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // A new countdown replaces any one already running, and its blink.
            if (_attentionRoutine != null)
            {
                StopCoroutine(_attentionRoutine);
                _attentionSequence?.Kill();
            }

            _attentionRoutine = StartCoroutine(AttentionRoutine(time));
        }

        private void PlayArrived(int days)
        {
            _arrivedPanel.gameObject.SetActive(true);
            _arrivedDaysRemainingText.text = days.ToString();
            _arrivedPanel.alpha = 1.0f;
            var sequence = DOTween.Sequence();
            // The first step fades from 1 to 1, which only holds the panel fully visible for 2
            // seconds. The second fades it out over 2 seconds, then the panel is deactivated.
            sequence.Append(_arrivedPanel.DOFade(1.0f, 2f));
            sequence.Append(_arrivedPanel.DOFade(0f, 2f));
            sequence.OnComplete(() => { _arrivedPanel.gameObject.SetActive(false); });
        }

        /// <summary>
        /// Stopping the coroutine here skips its end, so its loop tween is killed and the panel is
        /// hidden directly.
        /// </summary>
        private void OnDisable()
        {
            // Also runs when spectating deactivates the HUD, so a countdown never survives being
            // hidden.
            if (_attentionRoutine != null)
            {
                StopCoroutine(_attentionRoutine);
                _attentionSequence?.Kill();
            }

            _attentionPanel.gameObject.SetActive(false);
        }

        private IEnumerator AttentionRoutine(float time)
        {
            _attentionPanel.gameObject.SetActive(true);
            var timer = time;

            Sequence sequence = _attentionSequence = DOTween.Sequence();
            // The blink fades to 0 over one second and back, with -1 loops meaning forever. It
            // ends only when killed.
            sequence.Append(_attentionPanel.DOFade(0f, 1f).SetEase(Ease.InQuad)).SetLoops(-1, LoopType.Yoyo);

            // For example, with a time of 3, the first frame shows 2.98 rounded to 3. The label
            // reaches 0 near the end, and the loop exits once the timer drops below 0.
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                _attentionText.text = Mathf.RoundToInt(timer).ToString();
                yield return null;
            }

            sequence.Kill();
            _attentionPanel.gameObject.SetActive(false);
        }

        private void OnLose()
        {
            _losePanel.Show();
        }

        private void OnSpectatingChanged(bool isSpectating)
        {
            // Toggles the whole HUD object, which triggers OnDisable when hiding.
            gameObject.SetActive(!isSpectating);
        }

        private void OnHealthChanged(float health)
        {
            // For example, a charge of 72.6 shows as "73%".
            _healthText.text = $"{Mathf.RoundToInt(health)}%";
        }

        private void Unsubscribe(SteamPlayer player)
        {
            player.SpectatingChanged -= OnSpectatingChanged;
            // Treats the player's removal like spectating, so the HUD hides.
            OnSpectatingChanged(true);

            _moneySubscription.Dispose();
            _staminaSubscription?.Dispose();
            _quotaService.ClientLose -= OnLose;
            _quotaService.ClientExpired -= OnExpired;
            if (player.TryGetComponent(out PlayerCharge playerCharge))
            {
                playerCharge.ClientChargeChanged -= OnHealthChanged;
            }
        }

        /// <summary>
        /// Uses the same 2-second hold and 2-second fade as the arrival panel, showing the revenue
        /// from the return event.
        /// </summary>
        private void OnOrderEnd(int cash)
        {
            _orderEndPanel.gameObject.SetActive(true);
            _orderEndPanel.alpha = 1.0f;
            _orderRevenueText.text = cash.ToString();
            var sequence = DOTween.Sequence();
            sequence.Append(_orderEndPanel.DOFade(1.0f, 2f));
            sequence.Append(_orderEndPanel.DOFade(0f, 2f));
            sequence.OnComplete(() => { _orderEndPanel.gameObject.SetActive(false); });
        }

        private void OnExpired()
        {
            _paymentOverduePanel.gameObject.SetActive(true);
            // Blinks the overdue panel between its alpha and 0, one second each way, with no loop
            // limit.
            DOTween.Sequence().Append(_paymentOverduePanel.DOFade(0f, 1f).SetEase(Ease.InQuad))
                .SetLoops(-1, LoopType.Yoyo).OnComplete(() => { _paymentOverduePanel.gameObject.SetActive(false); });
        }

        private void OnDestroy()
        {
            SteamPlayer.LocalPlayerSpawned -= Subscribe;
            SteamPlayer.LocalPlayerDestroyed -= Unsubscribe;
            Core.Ship.Ship.ClientCloseRequired -= PlayAttention;
            Core.Ship.Ship.ClientArrived -= PlayArrived;
            Core.Ship.Ship.ClientReturned -= OnOrderEnd;

            // Covers a HUD destroyed while the local player still lives, when Unsubscribe never
            // disposed these.
            _moneySubscription?.Dispose();
            _staminaSubscription?.Dispose();

            // Destroyed before the local player, Unsubscribe never runs, so its handlers go here.
            if (_quotaService != null)
            {
                _quotaService.ClientLose -= OnLose;
                _quotaService.ClientExpired -= OnExpired;
            }

            if (SteamPlayer.Instance != null)
            {
                // The player given to Subscribe is not stored, so the current Instance is used to
                // detach its handlers.
                SteamPlayer.Instance.SpectatingChanged -= OnSpectatingChanged;
                if (SteamPlayer.Instance.TryGetComponent(out PlayerCharge playerCharge))
                    playerCharge.ClientChargeChanged -= OnHealthChanged;
            }
        }
    }
}
