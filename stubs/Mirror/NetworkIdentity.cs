// Stand-in for Mirror's NetworkIdentity: net id, server/client/owner state and observers of a spawned object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    [DisallowMultipleComponent]
    public sealed class NetworkIdentity : MonoBehaviour
    {
        static NetworkIdentity()
        {
            NetworkServer.InstallHooks();
        }

        internal NetworkBehaviour[] NetworkBehaviours = Array.Empty<NetworkBehaviour>();

        /// <summary>What SetHostVisibility last told the InterestManagement (null: not yet).</summary>
        internal bool? HostVisible;

        public uint netId { get; internal set; }

        /// <summary>Non-zero for an object placed in a scene (given when the scene loads).</summary>
        public ulong sceneId { get; internal set; }

        public bool isServer { get; internal set; }

        public bool isClient { get; internal set; }

        public bool isLocalPlayer => NetworkClient.localPlayer is not null && ReferenceEquals(NetworkClient.localPlayer, this);

        /// <summary>On the host: owned by the host's own connection.</summary>
        public bool isOwned => connectionToClient is { IsLocal: true } && NetworkClient.active;

        public NetworkConnectionToClient connectionToClient { get; private set; }

        public readonly Dictionary<int, NetworkConnectionToClient> observers = new Dictionary<int, NetworkConnectionToClient>();

        public bool AssignClientAuthority(NetworkConnectionToClient conn)
        {
            if (!isServer)
            {
                Debug.LogError($"AssignClientAuthority on {name}: only a spawned object on the server can be given authority.");
                return false;
            }

            if (conn == null)
            {
                Debug.LogError($"AssignClientAuthority on {name}: the connection is null.");
                return false;
            }

            if (connectionToClient != null && connectionToClient != conn)
            {
                Debug.LogError($"AssignClientAuthority on {name}: already owned by {connectionToClient}.");
                return false;
            }

            if (connectionToClient == conn)
                return true;

            SetOwner(conn);

            // Only an owner that is the host's own client gets OnStartAuthority here. In Mirror
            // the owning remote client gets it too, but remote machines are not run.
            if (isClient && isOwned)
                Invoke(b => b.OnStartAuthority());

            NetworkServer.RebuildObservers(this, false);
            return true;
        }

        public void RemoveClientAuthority()
        {
            if (!isServer)
            {
                Debug.LogError($"RemoveClientAuthority on {name}: only a spawned object on the server has authority to remove.");
                return;
            }

            if (connectionToClient == null)
                return;

            if (ReferenceEquals(connectionToClient.identity, this))
            {
                Debug.LogError($"RemoveClientAuthority on {name}: a player object keeps its connection's authority.");
                return;
            }

            bool wasOwned = isClient && isOwned;

            if (wasOwned)
                Invoke(b => b.OnStopAuthority());

            ClearOwner();
        }

        internal void SetOwner(NetworkConnectionToClient conn)
        {
            connectionToClient?.owned.Remove(this);
            connectionToClient = conn;
            conn?.owned.Add(this);
        }

        internal void ClearOwner() => SetOwner(null);

        /// <summary>The NetworkBehaviours of this object and its children that no nearer NetworkIdentity claims.</summary>
        internal void CollectBehaviours()
        {
            NetworkBehaviours = GetComponentsInChildren<NetworkBehaviour>(true)
                .Where(b => ReferenceEquals(b.GetComponentInParent<NetworkIdentity>(true), this))
                .ToArray();

            foreach (NetworkBehaviour behaviour in NetworkBehaviours)
                behaviour.netIdentity = this;
        }

        /// <summary>Calls a callback on each NetworkBehaviour; an exception is logged and the others still run.</summary>
        internal void Invoke(Action<NetworkBehaviour> callback)
        {
            foreach (NetworkBehaviour behaviour in NetworkBehaviours)
            {
                if (behaviour is null)
                    continue;

                try
                {
                    callback(behaviour);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void CheckSyncVars()
        {
            foreach (NetworkBehaviour behaviour in NetworkBehaviours)
            {
                if (behaviour != null)
                    behaviour.CheckSyncVars();
            }
        }

        /// <summary>A spawned object destroyed without NetworkServer.Destroy (say with its scene) stops first.</summary>
        private void OnDestroy()
        {
            if (NetworkServer.IsSpawned(this))
                NetworkServer.StopIdentity(this);
        }
    }
}
