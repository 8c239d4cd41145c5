/*
 * Networked pickup in the world that holds its item state as bytes synced from the server to
 * clients. The server seeds this state either through Initialize before spawn or from
 * ItemData.InitialState in OnStartServer. Collide actions overwrite the state, and each change
 * calls the visuals with the new bytes on clients. On interact, the interact actions are chained,
 * and the final state goes into the player's inventory, after which the object is destroyed.
 */
using Game.Infrastructure.Core.Gravity;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Utils;
using Mirror;
using System;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World
{
    public class WorldItem : ItemGravityStateTrigger, IInteractable    
    {
        public event Action<WorldItem> Destroyed;
        public bool IsUsable => false;
        public GameObject GameObject => gameObject;
        public float HoldTime => 0f;
        /// <summary>
        /// During Interact, actions read the chained state here, and at other times they read the
        /// synced state.
        /// </summary>
        public byte[] State => _interactState ?? _itemState;
        public ItemVisuals Visuals => _visuals;
        public Collider Collider { get; private set; }
        
        [SerializeField] private ItemVisuals _visuals;
        [SerializeField] private AudioSource _audioSource;
        [field: SerializeField] public ItemData ItemData { get; private set; }
        
        /// <summary>
        /// Assigning this on the server replicates it, and the hook passes the new bytes to
        /// _visuals.
        /// </summary>
        [SyncVar(hook = nameof(OnItemStateChanged))]
        private byte[] _itemState;
        // The state an interact action reads: the previous action's result during Interact.
        private byte[] _interactState;
        
        private Rigidbody _throwRigidbody;
        private bool _initialized;
        
        
        private void Awake()
        {
            _throwRigidbody = GetComponent<Rigidbody>();
            // The collider is taken from the visuals object, so _visuals must have one.
            Collider = _visuals.GetComponent<Collider>();
        }
        

        [Server]
        public void Initialize(byte[] state)
        {
            _itemState = state;
            _initialized = true;
        }
        
        public override void OnStartServer()
        {
            base.OnStartServer();
            if (_initialized) return;

            var data = ItemData.InitialState ?? new ItemStateData();
            _itemState = data.Serialize();
        }

        [ClientRpc]
        public void RpcPlaySound(int soundHash, float volume)
        {
            if (ItemData?.AudioConfig == null)
            {
                this.LogError("Audio config not found on itemData");
                return;
            }
        
            AudioClip clip = ItemData.AudioConfig.GetClip(soundHash);
        
            if (clip != null)
            {
                _audioSource.PlayOneShot(clip, volume);
            }
            else
            {
                this.LogError("Audio clip " + soundHash +  " not found on itemData");
            }
        }
        
        [Server]
        public void Interact(Player.SteamPlayer player)
        {
            this.Log("interact called");
            if (!player.TryGetComponent(out Player.Inventory.PlayerInventory inventory)) return;
            
            this.Log("PlayerInventory found");

            var state = _itemState;
            
            if (ItemData?.InteractActions != null)
            {
                foreach (var action in ItemData.InteractActions)
                {
                    _interactState = state;
                    state = action.OnInteractHandler(player, this);
                }

                // Cleared so that State goes back to reporting the synced state.
                _interactState = null;
            }
            
            if (inventory.AddItem(ItemData.Id, state))
                NetworkServer.Destroy(gameObject);
        }

        [Server]
        public void Throw(float force)
        {
            _throwRigidbody.AddForce(transform.forward * force, ForceMode.Impulse);
        }

        public string GetHint()
        {
            return "Pick Up";
        } 
        
        private void OnItemStateChanged(byte[] _, byte[] itemState)
        {
            _visuals.UpdateData(itemState);
        }
        
        [ServerCallback]
        private void OnCollisionEnter(Collision collision)
        {
            if (!NetworkServer.active) return;
            
            // Each action's result replaces the synced state in turn, so the last action's bytes
            // are the ones kept.
            ItemData?.CollideActions?.ForEach(a =>
            {
                _itemState = a.OnCollisionEnterHandler(collision, this);
            });
        }

        private void OnDestroy()
        {
            // Lets listeners drop references to this item once it is destroyed.
            Destroyed?.Invoke(this);
        }
    }
}
