/*
 * Tracks the local player's stamina as a reactive value. Stamina drains each frame the movement
 * state machine is in its running state and regenerates only after RegenDelay seconds without a
 * drain or consumption. All changes are clamped to 0..MaxStamina.
 */
using Mirror;
using R3;
using UnityEngine;
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Player.Movement.States;

namespace Game.Infrastructure.Core.Player.Stamina
{
    [RequireComponent(typeof(PlayerMovement))]
    public class PlayerStamina : NetworkBehaviour
    {
        [SerializeField] private PlayerStaminaConfig _config;
        private PlayerMovement _playerMovement;

        private float _lastDrainTime;
        private readonly ReactiveProperty<float> _currentStamina = new();

        public ReadOnlyReactiveProperty<float> CurrentStamina => _currentStamina;
        public float MaxStamina => _config.MaxStamina;
        /// <summary>
        /// Strictly above the minimum: with the config default of 15, exactly 15 stamina is not
        /// enough to start running.
        /// </summary>
        public bool CanStartRunning => _currentStamina.Value > _config.MinStaminaToRun;

        private void Awake()
        {
            _playerMovement = GetComponent<PlayerMovement>();
            _currentStamina.Value = MaxStamina;
        }

        [ClientCallback]
        private void Update()
        {
            // Only the owning client simulates its stamina; every other copy keeps its starting
            // value.
            if (!NetworkClient.active) return;
            if (!isLocalPlayer) return;

            PlayerMovementContext context = _playerMovement.Context;
            if (context?.CurrentState == null)
                return;

            if (context.CurrentState == context.RunningState)
                DrainStamina(context);
            else
                RegenStamina();
        }

        public void ConsumeStamina(float amount)
        {
            // Also restarts the regen delay. With the defaults, a cost of 20 taken from 10 stamina
            // clamps to 0.
            _currentStamina.Value = Mathf.Clamp(_currentStamina.Value - amount, 0, MaxStamina);
            _lastDrainTime = Time.time;
        }

        private void DrainStamina(PlayerMovementContext context)
        {
            // The drain is per second and scaled by frame time: at the default rate of 25 and a
            // 0.02 s frame, it removes 0.5.
            _currentStamina.Value = Mathf.Clamp(_currentStamina.Value - _config.DrainRate * Time.deltaTime,
                0,
                _config.MaxStamina);

            _lastDrainTime = Time.time;
        }

        private void RegenStamina()
        {
            // With the default delay of 1, regen starts one second after the last drain or
            // consumption.
            if (Time.time - _lastDrainTime < _config.RegenDelay) return;

            if (_currentStamina.Value < _config.MaxStamina)
            {
                _currentStamina.Value = Mathf.Clamp(_currentStamina.Value + _config.RegenRate * Time.deltaTime,
                    0,
                    _config.MaxStamina);
            }
        }
    }
}
