/*
 * Interactable wheel that one player at a time can mount to generate charge for a linked pedestal.
 * Mounting on the server gives the rider's connection authority over the wheel. This lets the
 * rider's client send the charge and dismount commands, and it tells the rider's movement
 * component to enter wheel mode. Dismounting reverses both steps, and Update frees the wheel if
 * the rider object disappears.
 */
using Game.Infrastructure.Core.Interactions;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Movement;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Items.Charging
{
    public class ChargingWheel : NetworkBehaviour, IInteractable
    {
        [SerializeField] private ChargingPedestal _pedestal;
        [SerializeField] private Transform _playerMountPoint;
        
        /// <summary>
        /// Charge added to the pedestal for each unit of movement the rider reports.
        /// </summary>
        [SerializeField] private float _chargePerUnit = 5f;
        
        /// <summary>
        /// Synced so that clients can show the usable state and hint.
        /// </summary>
        [SyncVar]
        private bool _isOccupied;
        private SteamPlayer _currentPlayer;

        public Transform MountPoint => _playerMountPoint;
        public bool IsUsable => !_isOccupied;
        public GameObject GameObject => gameObject;
        public float HoldTime => 1f;

        /// <summary>
        /// A second player interacting while the wheel is occupied is ignored.
        /// </summary>
        public void Interact(SteamPlayer player)
        {
            if (_isOccupied) return;
            MountPlayer(player);
        }

        public string GetHint()
        {
            if (!_isOccupied)
            {
                return "Enter Wheel";
            }
            else
            {
                return "Occupied";
            }
        }

        [ServerCallback]
        private void Update()
        {
            // A rider whose connection left without dismounting is gone, and the wheel is free again.
            if (_isOccupied && _currentPlayer == null)
                _isOccupied = false;
        }

        [Server]
        private void MountPlayer(SteamPlayer player)
        {
            _isOccupied = true;
            _currentPlayer = player;

            netIdentity.AssignClientAuthority(player.connectionToClient);
            

            if (player.TryGetComponent(out PlayerMovement controller))
            {
                controller.TargetSetWheelState(true, gameObject);
            }
        }

        [Command]
        public void CmdGenerateCharge(float speedOrDistanceDelta)
        {
            if (!_isOccupied || _pedestal == null) 
                return;

            if (float.IsNaN(speedOrDistanceDelta) || float.IsInfinity(speedOrDistanceDelta) || speedOrDistanceDelta <= 0f)
                return;

            float generatedCharge = speedOrDistanceDelta * _chargePerUnit;
                
                
            _pedestal.AddCharge(generatedCharge);
        }

        [ContextMenu("add charge to player")]
        public void AddCharge()
        {
            if (isServer)
            {
                _pedestal.AddCharge(10);
                Debug.Log("Test charge added on Server.");
            }
        }

        [Command]
        public void CmdDismount()
        {
            if (!_isOccupied || _currentPlayer == null) return;

            SteamPlayer player = _currentPlayer;

            netIdentity.RemoveClientAuthority();
            
            _isOccupied = false;
            _currentPlayer = null;
            
            
            if (player.TryGetComponent(out PlayerMovement controller))
            {
                controller.TargetSetWheelState(false, null);
            }
        }
    }
}
