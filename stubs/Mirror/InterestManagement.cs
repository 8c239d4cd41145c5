// Stand-in for Mirror's InterestManagement: who observes an object, and what the host shows.
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public abstract class InterestManagement : MonoBehaviour
    {
        /// <summary>Whether a connection that just became ready or got its player sees the object.</summary>
        public abstract bool OnCheckObserver(NetworkIdentity identity, NetworkConnectionToClient newObserver);

        /// <summary>Fills the connections that observe the object, on spawn and on NetworkServer.RebuildObservers.</summary>
        public abstract void OnRebuildObservers(NetworkIdentity identity, HashSet<NetworkConnectionToClient> newObservers);

        /// <summary>The host's client can't lose objects, so objects it doesn't observe are only hidden.</summary>
        public virtual void SetHostVisibility(NetworkIdentity identity, bool visible)
        {
        }

        public virtual void OnSpawned(NetworkIdentity identity)
        {
        }

        public virtual void OnDestroyed(NetworkIdentity identity)
        {
        }
    }
}
