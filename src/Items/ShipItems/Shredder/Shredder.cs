/*
 * Server-side trigger volume. A rigidbody carrying a WorldItem is destroyed and earns
 * _rewardPerItem. Otherwise, a living PlayerCharge found in the collider's parents loses charge.
 * Both cases play effects on clients by RPC. Each shredded item's netId is kept in
 * _processingItems for one second, so repeated trigger entries before the destroy pay only once.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Core.Services.Money;
using Game.Infrastructure.Injection;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.ShipItems.Shredder
{
    [RequireComponent(typeof(Collider))]
    public class Shredder : NetworkBehaviour
    {
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _shredSound;
        [SerializeField] private ShredderVisual _visual;
        [field: SerializeField] private int _rewardPerItem = 15;
        
        private IMoneyService _moneyService;
        
        private readonly HashSet<uint> _processingItems = new();

        public override void OnStartServer()
        {
            base.OnStartServer();
            _moneyService = ServiceLocator.G.Get<IMoneyService>();

            // Forcing a trigger makes OnTriggerEnter fire instead of a physical collision.
            GetComponent<Collider>().isTrigger = true;
        }
        
        [ServerCallback]
        private void OnTriggerEnter(Collider other)
        {
            // Items are checked first and return early, so a collider on an item is never treated
            // as a player.
            if (other.attachedRigidbody != null && 
                other.attachedRigidbody.TryGetComponent(out WorldItem worldItem))
            {
                ShredItem(worldItem);
                return;
            }
            
            PlayerCharge charge = other.GetComponentInParent<PlayerCharge>();
            if (charge != null && !charge.IsDead)
            {
                ShredPlayer(charge);
            }
        }

        [Server]
        private void ShredItem(WorldItem item)
        {
            uint netId = item.netId;
            // HashSet.Add returns false for an id already present, which blocks a second reward
            // for the same item.
            if (!_processingItems.Add(netId)) return;

            _moneyService.AddMoney(_rewardPerItem);

            NetworkServer.Destroy(item.gameObject);

            RpcPlayShredEffects();

            ForgetProcessedItemAsync(netId).Forget();
        }

        [Server]
        private void ShredPlayer(PlayerCharge playerCharge)
        {
            // Removes a fixed 1000 charge on each entry of a living player.
            playerCharge.DecreaseCharge(1000);
            RpcPlayShredEffects();
        }
        
        [ClientRpc]
        private void RpcPlayShredEffects()
        {
            if (_audioSource != null && _shredSound != null)
            {
                _audioSource.PlayOneShot(_shredSound);
            }

            _visual.PlayEatingAnimation();
        }
        
        private async UniTaskVoid ForgetProcessedItemAsync(uint netId)
        {
            // The id is removed after one second. If the shredder is destroyed first, the delay is
            // cancelled and the id stays in the set.
            await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: destroyCancellationToken);
            _processingItems.Remove(netId);
        }
    }
}
