/*
 * Keeps a server-controlled on/off flag for a zone that must carry a collider. The flag is a
 * SyncVar, so values set by the server-only Enable and Disable reach clients.
 */
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Space
{
    [RequireComponent(typeof(Collider))]
    public class GravityZone : NetworkBehaviour
    {
        [SyncVar] public bool _enabled = true;
        public bool Enabled => _enabled;

        [ContextMenu("Enable")]
        [Server]
        public void Enable()
        {
            _enabled = true;
        }
        
        [ContextMenu("Disable")]
        [Server]
        public void Disable()
        {
            _enabled = false;
        }
    }
}
