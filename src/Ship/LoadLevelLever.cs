/*
 * Server-side lever that toggles the ship and turns its collider on or off on every client by RPC.
 * On the server it listens to the network manager's game-state event and the quota service's
 * expiry event. A state change stores the synced in-game flag and re-enables the collider. Quota
 * expiry and each interaction disable it, and an interaction also toggles the ship.
 */
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Quota;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Ship
{
    public class LoadLevelLever : NetworkBehaviour, IInteractable
    {
        [SerializeField] private Ship _ship;
        [SerializeField] private float _holdTime = 0.5f;

        [SyncVar] private bool _inGame;

        private Collider _collider;

        public GameObject GameObject => gameObject;
        public float HoldTime => _holdTime;

        private void Awake()
        {
            _collider = GetComponent<Collider>();
        }

        public override void OnStartServer()
        {
            var networkManager = NetworkManager.singleton as GameNetworkManager;
            
            networkManager.ServerGameStateChanged += OnGameStateChanged;
            
            ServiceLocator.G.Get<IQuotaService>().Expired += OnQuotaExpired;
        }
        public override void OnStopServer()
        {
            var networkManager = NetworkManager.singleton as GameNetworkManager;
            
            networkManager.ServerGameStateChanged -= OnGameStateChanged;
            
            // Any exception from getting the quota service or unsubscribing is swallowed, so
            // stopping the server still completes.
            try
            {
                ServiceLocator.G.Get<IQuotaService>().Expired -= OnQuotaExpired;
            }
            catch {}
        }

        [Server]
        private void OnQuotaExpired()
        {
            RpcSetEnabled(false);
        }

        [Server]
        private void OnGameStateChanged(bool gameStarted)
        {
            _inGame = gameStarted;
            RpcSetEnabled(true);
        }

        [Server]
        public void Interact(SteamPlayer player)
        {
            // Only a game-state change turns the collider back on, so after one pull the lever
            // stays unusable until then.
            RpcSetEnabled(false);
            _ship.Toggle();
        }

        public string GetHint()
        {
            // The flag is a SyncVar, so clients show the hint for the server's state.
            return _inGame ? "Return" : "Fly to the order";
        }

        [ClientRpc]
        private void RpcSetEnabled(bool active)
        {
            _collider.enabled = active;
        }
    }
}
