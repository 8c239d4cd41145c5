// Stand-in for Mirror's NetworkClient: the host's own client, or a pure client that never connects.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public static class NetworkClient
    {
        private static readonly Dictionary<Type, Delegate> _handlers = new Dictionary<Type, Delegate>();

        public static bool active { get; internal set; }

        /// <summary>True while the host's client is connected to its own server; a pure client never connects.</summary>
        public static bool isConnected { get; internal set; }

        public static bool ready { get; internal set; }

        public static NetworkIdentity localPlayer { get; internal set; }

        public static NetworkConnectionToServer connection { get; internal set; }

        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        /// <summary>One handler a message type; registering again replaces the earlier one.</summary>
        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage =>
            _handlers[typeof(T)] = handler;

        public static bool UnregisterHandler<T>() where T : struct, NetworkMessage => _handlers.Remove(typeof(T));

        /// <summary>The host's client tells its server it is ready: objects it observes start on it.</summary>
        public static bool Ready()
        {
            if (ready)
                return false;

            if (!isConnected || NetworkServer.localConnection == null)
            {
                Debug.LogError("NetworkClient.Ready: not connected.");
                return false;
            }

            ready = true;
            connection.isReady = true;

            if (NetworkManager.singleton != null)
                NetworkManager.singleton.OnServerReady(NetworkServer.localConnection);
            else
                NetworkServer.SetClientReady(NetworkServer.localConnection);

            NetworkServer.StartPendingOnHostClient();
            return true;
        }

        /// <summary>The host's client asks its server for a player object.</summary>
        public static bool AddPlayer()
        {
            if (!ready)
            {
                Debug.LogError("NetworkClient.AddPlayer: the client is not ready.");
                return false;
            }

            if (localPlayer != null)
            {
                Debug.LogError("NetworkClient.AddPlayer: the client already has a player.");
                return false;
            }

            if (NetworkManager.singleton != null)
                NetworkManager.singleton.ServerAddPlayerRequested(NetworkServer.localConnection);

            return true;
        }

        internal static void Deliver<T>(T message) where T : struct, NetworkMessage
        {
            if (_handlers.TryGetValue(typeof(T), out Delegate handler))
            {
                try
                {
                    ((Action<T>)handler)(message);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else if (typeof(T) != typeof(SceneMessage))
            {
                Debug.LogWarning($"NetworkClient: no handler registered for {typeof(T).Name}.");
            }
        }

        internal static void Reset()
        {
            active = false;
            isConnected = false;
            ready = false;
            localPlayer = null;
            connection = null;
            spawned.Clear();
        }
    }
}
