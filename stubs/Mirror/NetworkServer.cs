// Stand-in for Mirror's NetworkServer: the host's server; remote connections are simulated friends.

// Not Mirror's (the example simulates friends with them):
//   NetworkServer.ConnectRemote(address)    a friend connects; address is its SteamID string, as a
//                                           Steam transport gives. The server accepts it
//                                           (OnServerConnect), it becomes ready (OnServerReady)
//                                           and, with autoCreatePlayer, gets a player object
//                                           (OnServerAddPlayer; needs playerPrefab set), not local.
//   NetworkServer.DisconnectRemote(address) that friend drops (same as conn.Disconnect()):
//                                           OnServerDisconnect, then it leaves `connections`.
// The friend's machine is not run: what the server sends it is printed as
// "[Net] to <address>: <MessageType> <json>".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Mirror
{
    public static class NetworkServer
    {
        private static bool _hooksInstalled;
        private static uint _nextNetId;
        private static ulong _nextSceneId;
        private static int _nextConnectionId;
        private static InterestManagement _aoi;

        public static bool active { get; private set; }

        public static NetworkConnectionToClient localConnection { get; private set; }

        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();

        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        /// <summary>The scene's InterestManagement (found when not set), or null: then every ready connection observes everything.</summary>
        public static InterestManagement aoi
        {
            get
            {
                if (_aoi == null)
                    _aoi = Object.FindObjectOfType<InterestManagement>();

                return _aoi;
            }
        }

        private static bool HostClientReady => localConnection != null && NetworkClient.active && NetworkClient.ready;

        // ---- lifecycle (driven by NetworkManager) ----

        internal static void InstallHooks()
        {
            if (_hooksInstalled)
                return;

            _hooksInstalled = true;
            SceneManager.sceneLoaded += OnSceneLoaded;
            Engine.FrameEnded += OnFrameEnded;
        }

        internal static void Listen()
        {
            InstallHooks();
            connections.Clear();
            spawned.Clear();
            _nextConnectionId = 0;
            active = true;
        }

        internal static NetworkConnectionToClient AddLocalConnection()
        {
            localConnection = new NetworkConnectionToClient(0, "localhost", true) { isAuthenticated = true };
            connections[0] = localConnection;
            return localConnection;
        }

        /// <summary>The host's client goes: its objects stop on the client side, the server drops its connection.</summary>
        internal static void StopHostClient()
        {
            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                if (identity.isClient)
                    StopOnHostClient(identity);
            }

            NetworkConnectionToClient local = localConnection;

            if (local == null)
                return;

            local.Connected = false;
            local.isReady = false;

            if (NetworkManager.singleton != null)
                NetworkManager.singleton.OnServerDisconnect(local);
            else
                DestroyPlayerForConnection(local);

            connections.Remove(local.connectionId);
            RemoveObserver(local);
            localConnection = null;
        }

        /// <summary>Remote connections are dropped (OnServerDisconnect each), every spawned object stops; scene objects stay, the rest are destroyed.</summary>
        internal static void Shutdown()
        {
            foreach (NetworkConnectionToClient conn in connections.Values.Where(c => !c.IsLocal).ToArray())
                DisconnectConnection(conn);

            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                bool sceneObject = identity.sceneId != 0;
                StopIdentity(identity);

                if (!sceneObject && identity != null)
                    Object.Destroy(identity.gameObject);
            }

            spawned.Clear();
            connections.Clear();
            localConnection = null;
            active = false;
        }

        // ---- spawning ----

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            if (!active)
            {
                Debug.LogError("NetworkServer.Spawn: the server is not active; objects can't be spawned without it.");
                return;
            }

            if (obj == null)
            {
                Debug.LogError("NetworkServer.Spawn: the object is null.");
                return;
            }

            if (!obj.TryGetComponent(out NetworkIdentity identity))
            {
                Debug.LogError($"NetworkServer.Spawn: {obj.name} has no NetworkIdentity.");
                return;
            }

            if (IsSpawned(identity))
                return;

            identity.netId = ++_nextNetId;
            identity.isServer = true;
            identity.CollectBehaviours();

            if (ownerConnection != null)
                identity.SetOwner(ownerConnection);

            spawned[identity.netId] = identity;

            foreach (NetworkBehaviour behaviour in identity.NetworkBehaviours)
                behaviour.SnapshotSyncVars();

            identity.Invoke(b => b.OnStartServer());

            if (!IsSpawned(identity))
                return;

            aoi?.OnSpawned(identity);
            RebuildObservers(identity, true);

            if (HostClientReady && IsSpawned(identity))
                StartOnHostClient(identity);

            if (IsSpawned(identity))
                identity.CheckSyncVars();
        }

        /// <summary>Stops the object on server and host client (OnStopClient, OnStopServer...), then destroys it.</summary>
        public static void Destroy(GameObject obj)
        {
            if (obj == null)
                return;

            if (obj.TryGetComponent(out NetworkIdentity identity) && IsSpawned(identity))
                StopIdentity(identity);

            Object.Destroy(obj);
        }

        /// <summary>Spawns every not yet spawned scene object (one placed in a scene, loaded scenes and DontDestroyOnLoad).</summary>
        public static bool SpawnObjects()
        {
            if (!active)
                return false;

            foreach (NetworkIdentity identity in Object.FindObjectsByType<NetworkIdentity>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                if (identity.sceneId != 0 && !IsSpawned(identity))
                    Spawn(identity.gameObject);
            }

            return true;
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            if (conn == null || player == null)
            {
                Debug.LogError("NetworkServer.AddPlayerForConnection: connection or player is null.");
                return false;
            }

            if (!player.TryGetComponent(out NetworkIdentity identity))
            {
                Debug.LogError($"NetworkServer.AddPlayerForConnection: {player.name} has no NetworkIdentity.");
                return false;
            }

            if (conn.identity != null)
            {
                Debug.Log($"NetworkServer.AddPlayerForConnection: {conn} already has a player object.");
                return false;
            }

            conn.identity = identity;

            if (conn.IsLocal)
            {
                NetworkClient.localPlayer = identity;

                if (NetworkClient.connection != null)
                    NetworkClient.connection.identity = identity;
            }

            if (!conn.isReady)
            {
                if (conn.IsLocal && NetworkClient.active)
                {
                    NetworkClient.ready = true;

                    if (NetworkClient.connection != null)
                        NetworkClient.connection.isReady = true;
                }

                SetClientReady(conn);
            }

            if (IsSpawned(identity))
            {
                identity.SetOwner(conn);

                if (identity.isClient && conn.IsLocal)
                {
                    identity.Invoke(b => b.OnStartAuthority());
                    identity.Invoke(b => b.OnStartLocalPlayer());
                }

                RebuildObservers(identity, false);
            }
            else
            {
                Spawn(player, conn);
            }

            ObserveAll(conn);

            if (conn.IsLocal)
                StartPendingOnHostClient();

            return true;
        }

        /// <summary>Destroys what the connection owns (its player too); scene objects only lose that owner.</summary>
        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in conn.owned.ToArray())
            {
                if (identity == null)
                    continue;

                if (identity.sceneId != 0 && identity != conn.identity)
                    identity.ClearOwner();
                else
                    Destroy(identity.gameObject);
            }

            conn.owned.Clear();
            conn.identity = null;
        }

        // ---- readiness and observers ----

        public static void SetClientReady(NetworkConnectionToClient conn)
        {
            conn.isReady = true;
            ObserveAll(conn);
        }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnectionToClient conn in connections.Values)
            {
                conn.isReady = false;
                RemoveObserver(conn);
            }

            if (localConnection != null)
            {
                NetworkClient.ready = false;

                if (NetworkClient.connection != null)
                    NetworkClient.connection.isReady = false;
            }
        }

        /// <summary>Asks the InterestManagement which connections observe the object; the host's visibility follows.</summary>
        public static void RebuildObservers(NetworkIdentity identity, bool initialize)
        {
            if (!active || identity == null || !IsSpawned(identity))
                return;

            InterestManagement interest = aoi;
            var newObservers = new HashSet<NetworkConnectionToClient>();

            if (interest != null)
                interest.OnRebuildObservers(identity, newObservers);
            else
                newObservers.UnionWith(connections.Values);

            if (identity.connectionToClient != null)
                newObservers.Add(identity.connectionToClient);

            identity.observers.Clear();

            foreach (NetworkConnectionToClient conn in newObservers)
            {
                if (conn != null && conn.isReady && connections.ContainsKey(conn.connectionId))
                    identity.observers[conn.connectionId] = conn;
            }

            bool hostSees = localConnection != null && identity.observers.ContainsKey(localConnection.connectionId);

            if (interest != null && localConnection != null && (initialize || identity.HostVisible != hostSees))
            {
                identity.HostVisible = hostSees;
                interest.SetHostVisibility(identity, hostSees);
            }
        }

        /// <summary>
        /// A connection that is ready or just got its player observes every object the InterestManagement
        /// lets it see (OnCheckObserver); for the host's connection the visibility of each object follows.
        /// </summary>
        private static void ObserveAll(NetworkConnectionToClient conn)
        {
            if (!conn.isReady)
                return;

            InterestManagement interest = aoi;

            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                if (identity == null)
                    continue;

                bool sees = identity.observers.ContainsKey(conn.connectionId) || interest == null
                    || identity.connectionToClient == conn || interest.OnCheckObserver(identity, conn);

                if (sees)
                    identity.observers[conn.connectionId] = conn;

                // Objects spawned before the host's client existed get their first visibility here.
                if (conn.IsLocal && interest != null && identity.HostVisible != sees)
                {
                    identity.HostVisible = sees;
                    interest.SetHostVisibility(identity, sees);
                }
            }
        }

        private static void RemoveObserver(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in spawned.Values)
                identity.observers.Remove(conn.connectionId);
        }

        // ---- messages ----

        public static void SendToAll<T>(T message, int channelId = 0, bool sendToReadyOnly = false) where T : struct, NetworkMessage
        {
            foreach (NetworkConnectionToClient conn in connections.Values.ToArray())
            {
                if (!sendToReadyOnly || conn.isReady)
                    conn.Send(message, channelId);
            }
        }

        // ---- simulated friends (not Mirror's) ----

        /// <summary>Not Mirror's: a friend connects from the given address (its SteamID string). Null when refused.</summary>
        public static NetworkConnectionToClient ConnectRemote(string address)
        {
            if (!active)
            {
                Debug.LogError("NetworkServer.ConnectRemote: the server is not active.");
                return null;
            }

            NetworkManager manager = NetworkManager.singleton;

            if (manager != null && connections.Count >= manager.maxConnections)
            {
                Console.WriteLine($"[Net] {address} refused: server full ({manager.maxConnections})");
                return null;
            }

            var conn = new NetworkConnectionToClient(++_nextConnectionId, address, false) { isAuthenticated = true };
            connections[conn.connectionId] = conn;
            Console.WriteLine($"[Net] {address} connected (connection {conn.connectionId})");

            if (manager == null)
            {
                SetClientReady(conn);
                return conn;
            }

            manager.OnServerConnect(conn);

            if (conn.Connected && !string.IsNullOrEmpty(NetworkManager.networkSceneName))
                conn.Send(new SceneMessage { sceneName = NetworkManager.networkSceneName });

            if (conn.Connected && !manager.IsChangingScene)
                manager.ReadyRemote(conn);

            return conn.Connected ? conn : null;
        }

        /// <summary>Not Mirror's: the friend at that address disconnects. False when there is none.</summary>
        public static bool DisconnectRemote(string address)
        {
            NetworkConnectionToClient conn = connections.Values.FirstOrDefault(c => !c.IsLocal && c.address == address);

            if (conn == null)
                return false;

            conn.Disconnect();
            return true;
        }

        internal static void DisconnectConnection(NetworkConnectionToClient conn)
        {
            if (!conn.Connected)
                return;

            if (conn.IsLocal)
            {
                if (NetworkManager.singleton != null)
                    NetworkManager.singleton.StopClient();

                return;
            }

            conn.Connected = false;
            conn.isReady = false;
            Console.WriteLine($"[Net] {conn.address} disconnected");

            if (NetworkManager.singleton != null)
                NetworkManager.singleton.OnServerDisconnect(conn);
            else
                DestroyPlayerForConnection(conn);

            connections.Remove(conn.connectionId);
            RemoveObserver(conn);
        }

        // ---- host client side ----

        /// <summary>Objects spawned while the host's client was not ready start on it once it is.</summary>
        internal static void StartPendingOnHostClient()
        {
            if (!HostClientReady)
                return;

            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                if (identity != null && !identity.isClient && IsSpawned(identity))
                    StartOnHostClient(identity);
            }
        }

        private static void StartOnHostClient(NetworkIdentity identity)
        {
            identity.isClient = true;
            NetworkClient.spawned[identity.netId] = identity;
            identity.Invoke(b => b.OnStartClient());

            if (identity.isOwned)
                identity.Invoke(b => b.OnStartAuthority());

            if (identity.isLocalPlayer)
                identity.Invoke(b => b.OnStartLocalPlayer());
        }

        private static void StopOnHostClient(NetworkIdentity identity)
        {
            if (identity.isOwned)
                identity.Invoke(b => b.OnStopAuthority());

            if (identity.isLocalPlayer)
                identity.Invoke(b => b.OnStopLocalPlayer());

            identity.Invoke(b => b.OnStopClient());
            identity.isClient = false;
            NetworkClient.spawned.Remove(identity.netId);

            if (ReferenceEquals(NetworkClient.localPlayer, identity))
                NetworkClient.localPlayer = null;
        }

        /// <summary>Client then server stop callbacks, and the object leaves every table.</summary>
        internal static void StopIdentity(NetworkIdentity identity)
        {
            if (!IsSpawned(identity))
                return;

            if (identity.isClient)
                StopOnHostClient(identity);

            identity.Invoke(b => b.OnStopServer());

            if (active)
                aoi?.OnDestroyed(identity);

            spawned.Remove(identity.netId);
            identity.ClearOwner();

            foreach (NetworkConnectionToClient conn in connections.Values)
            {
                if (ReferenceEquals(conn.identity, identity))
                    conn.identity = null;
            }

            identity.observers.Clear();
            identity.HostVisible = null;
            // The net id is kept, as a destroyed object keeps it until it is gone (the game dedups
            // repeated trigger hits of one object by it).
            identity.isServer = false;
        }

        internal static bool IsSpawned(NetworkIdentity identity) =>
            identity is not null && identity.netId != 0 && spawned.TryGetValue(identity.netId, out NetworkIdentity found)
            && ReferenceEquals(found, identity);

        // ---- engine hooks ----

        /// <summary>
        /// Objects placed in a scene get a scene id when it loads (not yet spawned ones in DontDestroyOnLoad
        /// too); if the server runs, every scene object not yet spawned is spawned then.
        /// </summary>
        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Objects a scene moves to DontDestroyOnLoad while loading (say in Awake) are its objects too.
            foreach (NetworkIdentity identity in Object.FindObjectsByType<NetworkIdentity>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                Scene objectScene = identity.gameObject.scene;
                bool placed = objectScene == scene || objectScene.name == "DontDestroyOnLoad";

                if (placed && identity.sceneId == 0 && !IsSpawned(identity))
                    identity.sceneId = ++_nextSceneId;
            }

            if (active)
                SpawnObjects();
        }

        /// <summary>SyncVar hooks run on the host for every server-side change seen by the end of the frame.</summary>
        private static void OnFrameEnded()
        {
            if (!active)
                return;

            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                if (identity != null && IsSpawned(identity))
                    identity.CheckSyncVars();
            }
        }
    }
}
