/*
 * Tracks the PlayerCharge of each registered player on the server and raises AllDead when every
 * tracked player reports IsDeadInitialized. Registration subscribes to each charge's ServerDead
 * event. A death moves that player to spectator through the game network manager and then
 * re-checks the group. Kill methods drain charge, and the respawn methods reset charge and place
 * players at _respawnPosition. Register, Unregister, Respawn and each death all run CheckAllDead.
 */
using System;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Networks;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.GamePlayers
{
    public class PlayersLiveController : NetworkBehaviour, IPlayersLiveController
    {
        [SerializeField] private Transform _respawnPosition;
        
        private readonly System.Collections.Generic.List<PlayerCharge> _players = new System.Collections.Generic.List<PlayerCharge>();

        public event Action AllDead;

        [Server]
        public void Register(SteamPlayer steamPlayer)
        {
            // SteamPlayers with no PlayerCharge component are ignored. Registering the same charge
            // twice is a no-op, so ServerDead is never subscribed twice.
            if (steamPlayer.TryGetComponent(out PlayerCharge charge))
            {
                if (_players.Contains(charge))
                    return;
                
                charge.ServerDead += OnPlayerDead;
                _players.Add(charge);
                CheckAllDead();
            }
        }

        [Server]
        public void Unregister(SteamPlayer steamPlayer)
        {
            if (steamPlayer.TryGetComponent(out PlayerCharge charge))
            {
                // Unsubscribing only after a successful removal keeps the subscriptions matched
                // with the list.
                if (_players.Remove(charge) == false)
                    return;
                
                charge.ServerDead -= OnPlayerDead;
                CheckAllDead();
            }
        }

        [Server]
        public void KillAll()
        {
            foreach (var player in _players)
            {
                // Drains every tracked charge by the same fixed amount. Deaths then arrive through
                // ServerDead and OnPlayerDead.
                player.DecreaseCharge(999);
            }
        }
        
        [Server]
        public void KillPlayer(SteamPlayer steamPlayer)
        {
            if (steamPlayer.TryGetComponent(out PlayerCharge charge))
            {
                // Players who are not registered are left alone.
                if (_players.Contains(charge) == false)
                    return;
                
                charge.DecreaseCharge(999);
            }
        }

        [Server]
        public void RespawnAll()
        {
            // Each dead player's respawn goes through the GameNetworkManager singleton.
            var gameManager = NetworkManager.singleton as GameNetworkManager;
            
            foreach (var player in _players)
            {
                // Charge is reset for everyone, but only players dead before the reset are
                // respawned at the respawn point.
                var wasDead = player.IsDead;
                if (player.TryGetComponent(out PlayerCharge charge)) 
                    charge.ResetCharge();
                
                if (wasDead == false)
                    continue;
                
                gameManager!.Respawn(player.netIdentity, _respawnPosition.position);
            }
        }
        
        [Server]
        public void Respawn(SteamPlayer steamPlayer)
        {
            // Works without registration. After the respawn the group is checked again.
            var manager = NetworkManager.singleton as GameNetworkManager;
            manager!.Respawn(steamPlayer.netIdentity, _respawnPosition.position);

            CheckAllDead(); 
        }

        [Server] 
        private void OnPlayerDead(PlayerCharge player) 
        {
            var manager = NetworkManager.singleton as GameNetworkManager;
            // The player is moved to spectator first, and the all-dead check runs after that.
            manager!.MoveToSpectator(player.netIdentity);
            
            CheckAllDead();
        }

        [Server]
        private void CheckAllDead()
        {
            // Returns on the first player whose IsDeadInitialized is false. With no tracked
            // players the loop is skipped and AllDead still fires.
            foreach (var player in _players)
            {
                if (player.IsDeadInitialized == false)
                    return;
            }

            AllDead?.Invoke();
        }
    }
}
