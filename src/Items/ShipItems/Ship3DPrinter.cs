/*
 * Server-side print queue. QueueForPrinting enqueues an item and starts PrintRoutineAsync if no
 * routine is running. The routine then handles items one at a time: close the door, play the sound
 * on clients, wait _printDuration, spawn the prefab at _spawnPoint, and hold the door open for
 * _doorOpenDuration. The door state is a SyncVar whose hook drives the animator. The routine stops
 * when the object is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.ShipItems
{
    public class Ship3DPrinter : NetworkBehaviour
    {
        [SerializeField] private Transform _spawnPoint;
        [SerializeField] private Animator _doorAnimator;
        [SerializeField] private AudioSource _audioSource;
        [field: SerializeField, Header("Settings")] private float _printDuration = 3f;
        [field: SerializeField] private float _doorOpenDuration = 5f;
        
        private readonly Queue<ItemData> _printQueue = new();
        /// <summary>
        /// PrintRoutineAsync sets this before its first await, so a second QueueForPrinting in the
        /// same frame already sees true and starts no second loop.
        /// </summary>
        private bool _isPrinting;
        
        [SyncVar(hook = nameof(OnDoorStateChanged))] 
        private bool _isDoorOpen;

        [Server]
        public void QueueForPrinting(ItemData itemData)
        {
            if (itemData == null || itemData.WorldItemPrefab == null)
            {
                this.LogError("Invalid ItemData or missing WorldItemPrefab");
                return;
            }

            _printQueue.Enqueue(itemData);
            this.Log($"Queued for printing: {itemData.name}. Queue size: {_printQueue.Count}");

            // Items queued while a routine runs are picked up by that routine's while loop.
            if (!_isPrinting)
            {
                PrintRoutineAsync(this.GetCancellationTokenOnDestroy()).Forget();
            }
        }

        [Server]
        private async UniTaskVoid PrintRoutineAsync(CancellationToken token)
        {
            _isPrinting = true;

            try 
            {
                // With the defaults and two items, the first spawns at about 3 s. The second
                // spawns at about 3 + 5 + 3 = 11 s, and the door closes again at about 16 s.
                while (_printQueue.Count > 0)
                {
                    ItemData currentItemData = _printQueue.Dequeue();

                    // Closing at the start of each item shuts the door left open by the previous
                    // print. If the door is already closed, the value doesn't change and no hook
                    // fires.
                    _isDoorOpen = false;

                    RpcPlayPrintEffect();
                    
                    await UniTask.WaitForSeconds(_printDuration, cancellationToken: token);
                    
                    GameObject spawnedObj = Instantiate(
                        currentItemData.WorldItemPrefab.gameObject,
                        _spawnPoint.position, 
                        _spawnPoint.rotation
                    );

                    NetworkServer.Spawn(spawnedObj);
                    
                    
                    _isDoorOpen = true;
                    await UniTask.WaitForSeconds(_doorOpenDuration, cancellationToken: token);
                }
            }
            finally
            {
                // Also runs on cancellation at destroy. Items still queued stay in _printQueue.
                _isDoorOpen = false;
                _isPrinting = false;
            }
        }

        [ClientRpc]
        private void RpcPlayPrintEffect()
        {
            if (_audioSource != null)
            {
                _audioSource.Play();
            }
        }

        private void OnDoorStateChanged(bool oldState, bool newState)
        {
            // Mirror assigns the field before calling the hook, so _isDoorOpen equals newState
            // here.
            if (_isDoorOpen)
            {
                _doorAnimator.SetTrigger("ToOpen");
            }
            else
            {
                _doorAnimator.SetTrigger("ToClose");
            }
        }
    }
}
