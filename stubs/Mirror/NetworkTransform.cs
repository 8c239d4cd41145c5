// Stand-in for Mirror's NetworkTransformBase and NetworkTransformUnreliable: here the host's transform is the synced one.
using UnityEngine;

namespace Mirror
{
    public abstract class NetworkTransformBase : NetworkBehaviour
    {
        /// <summary>Moves the object at once (no interpolation from the old place).</summary>
        public virtual void ServerTeleport(Vector3 destination, Quaternion rotation)
        {
            transform.position = destination;
            transform.rotation = rotation;
        }
    }

    public class NetworkTransformUnreliable : NetworkTransformBase
    {
    }
}
