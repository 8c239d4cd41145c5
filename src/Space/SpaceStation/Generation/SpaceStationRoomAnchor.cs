/*
 * Doorway point of a station room that shows a wall when unconnected and a door when connected.
 * The server sets the state, and clients apply the synced value when they start.
 */
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    public class SpaceStationRoomAnchor : NetworkBehaviour
    {
        [SyncVar] public bool IsConnected;
        
        [SerializeField] private GameObject _wall;
        [SerializeField] private GameObject _door;

        [Server]
        public void SetConnected(bool isConnected)
        {
            if (!NetworkServer.active)
            {
                return;
            }
            
            IsConnected = isConnected;
                
            _wall.SetActive(!isConnected);
            _door.SetActive(isConnected);
        }

        public override void OnStartClient()
        {
            _wall.SetActive(!IsConnected);
            _door.SetActive(IsConnected);
        }

        /// <summary>
        /// Editor marker that is green when connected and red otherwise, with a ray along the
        /// anchor's forward direction.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = IsConnected ? Color.green : Color.red;
            Gizmos.DrawSphere(transform.position, 0.3f);
            Gizmos.DrawRay(transform.position, transform.forward * 1.5f);
        }
    }
}
