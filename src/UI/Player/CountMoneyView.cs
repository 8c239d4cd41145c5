/*
 * Shows the money amount from the money service in a text field: Start subscribes to the service's
 * reactive value and writes the current value once, and OnDestroy disposes the subscription.
 */
using System;
using Game.Infrastructure.Core.Services.Money;
using Game.Infrastructure.Injection;
using R3;
using TMPro;
using UnityEngine;

namespace Game.Infrastructure.Core.UI.Player
{
    public class CountMoneyView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _countMoneyText;

        private IDisposable _disposable;

        private void Start()
        {
            var moneyService = ServiceLocator.G.Get<IMoneyService>();
            _disposable = moneyService.Money.Subscribe(CountMoneyChanged);
            CountMoneyChanged(moneyService.Money.CurrentValue);
        }

        private void CountMoneyChanged(int value) => _countMoneyText.text = value.ToString();

        private void OnDestroy()
        {
            // The null check covers a view destroyed before Start ran, when no subscription exists
            // yet.
            _disposable?.Dispose();
        }
    }
}
