/*
 * Keeps a networked charge that the server drains over time, with a charge of zero counting as
 * death. On server start the charge is filled, and the game manager's state event turns draining
 * on or off. While draining is on, Update subtracts speed times frame time. Charge and the enabled
 * flag are SyncVars, so clients learn of changes through OnChargeChanged, which raises the client
 * change, death and revive events. ServerDead is raised on the server by DecreaseCharge.
 */
using System;
using Game.Infrastructure.Networks;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Charge
{
    public class PlayerCharge : NetworkBehaviour
    {
        [SerializeField]
        private float _maxCharge = 100f;

        [SerializeField]
        private float _runOutSpeed;

        [SyncVar(hook = nameof(OnChargeChanged))]
        private float _charge;
        
        [SyncVar]
        private bool _enabled;

        /// <summary>
        /// Set only in OnStartServer, so IsDeadInitialized does not read the default charge of zero
        /// before that point as dead.
        /// </summary>
        private bool _isChargeInitialized;
        
        public event Action<float> ClientChargeChanged;
        public event Action ClientDead;
        public event Action ClientRevived;
        public event Action<PlayerCharge> ServerDead;
        
        public bool IsDead => _charge <= 0;
        public bool IsDeadInitialized => _isChargeInitialized && IsDead;
        public float Charge => _charge;

        public override void OnStartServer()
        {
            _charge = _maxCharge;
            _isChargeInitialized = true;
            var gameNetworkManager = NetworkManager.singleton as GameNetworkManager;
            gameNetworkManager.ServerGameStateChanged += OnGameStateChanged;
        }

        public override void OnStopServer()
        {
            var gameNetworkManager = NetworkManager.singleton as GameNetworkManager;
            gameNetworkManager.ServerGameStateChanged -= OnGameStateChanged;
        }

        [ContextMenu("Suicide")]
        private void Suicide()
        {
            CmdSuicide();
        }

        [Command]
        private void CmdSuicide()
        {
            // With a max of 100, the clamp in DecreaseCharge takes this to exactly 0, which raises
            // ServerDead.
            DecreaseCharge(1000f);
        }

        [Server]
        private void OnGameStateChanged(bool state)
        {
            if (state)
                Enable();
            else
                Disable();
        }

        [Server]
        public void Enable()
        {
            _enabled = true;
        }

        [Server]
        public void Disable()
        {
            _enabled = false;
        }

        [ServerCallback]
        private void Update()
        {
            if (_enabled)
                RunOutCharge();
        }

        [Server]
        public void SetRunOutSpeed(float speed)
        {
            if (speed < 0) return;
            _runOutSpeed = speed;
        }

        [Server]
        public void IncreaseCharge(float amount)
        {
            if (amount < 0) return;
            _charge = Mathf.Clamp(_charge + amount, 0, _maxCharge);
        }

        [Server]
        public void DecreaseCharge(float amount)
        {
            if (amount < 0) return;

            _charge = Mathf.Clamp(_charge - amount, 0, _maxCharge);

            // Raised on every call that leaves charge at or below zero, not only on the crossing;
            // the IsDead check in RunOutCharge keeps the per-frame drain from repeating it.
            if (_charge <= 0)
                ServerDead?.Invoke(this);
        }

        [Server]
        public void ResetCharge()
        {
            // Disabling first stops Update from draining the refilled charge until Enable is
            // called again; clients see a jump up from 0 as a revive.
            Disable();
            _charge = _maxCharge;
        }

        [Server]
        private void RunOutCharge()
        {
            if (IsDead)
                return;
            
            // E.g. speed 5 at a 0.02 s frame removes 0.1 per frame, emptying 100 in 20 seconds.
            DecreaseCharge(_runOutSpeed * Time.deltaTime);
        }

        private void OnChargeChanged(float oldCharge, float newCharge)
        {
            ClientChargeChanged?.Invoke(_charge);
            // Only a crossing of zero raises death or revive; changes that stay on one side just
            // report the new value.
            if (oldCharge > 0 && newCharge <= 0)
                ClientDead?.Invoke();
            else if (oldCharge <= 0 && newCharge > 0)
                ClientRevived?.Invoke();
        }
    }
}
