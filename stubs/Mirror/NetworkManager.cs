// Stand-in for Mirror's NetworkManager: host/client start and stop, scene changes, overridable callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    /// <summary>
    /// StartHost runs server and host client in this process (callbacks OnStartServer, OnStartClient,
    /// OnServerConnect; the online scene if set, then ready and player).
    /// StartClient only records networkAddress: the host's machine is not run. Override Awake/OnDestroy
    /// with base calls: Awake makes the singleton.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        /// <summary>The scene the server runs (set by ServerChangeScene).</summary>
        public static string networkSceneName = "";

        public bool dontDestroyOnLoad = true;
        public string offlineScene = "";
        public string onlineScene = "";
        public GameObject playerPrefab;
        public bool autoCreatePlayer = true;
        public int maxConnections = 4;
        public string networkAddress = "localhost";

        private bool _changingScene;

        internal bool IsChangingScene => _changingScene;

        // ---- lifecycle ----

        /// <summary>Becomes the singleton (a second manager destroys itself) and survives scene loads.</summary>
        public virtual void Awake()
        {
            if (singleton != null && singleton != this)
            {
                Destroy(gameObject);
                return;
            }

            singleton = this;
            NetworkServer.InstallHooks();

            if (dontDestroyOnLoad)
                DontDestroyOnLoad(gameObject);

            Application.quitting += OnQuitting;
        }

        public virtual void Start()
        {
        }

        public virtual void OnDestroy()
        {
            if (singleton != this)
                return;

            Application.quitting -= OnQuitting;
            singleton = null;
        }

        private void OnQuitting()
        {
            if (NetworkClient.active)
                StopClient();

            if (NetworkServer.active)
                StopServer();
        }

        // ---- start and stop ----

        public virtual void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active)
            {
                Debug.LogWarning("NetworkManager.StartHost: server or client already running.");
                return;
            }

            bool changeScene = IsOnlineSceneChangeNeeded();

            NetworkServer.Listen();
            OnStartServer();

            if (!changeScene)
                NetworkServer.SpawnObjects();

            NetworkServer.AddLocalConnection();
            NetworkClient.active = true;
            NetworkClient.isConnected = true;
            NetworkClient.connection = new NetworkConnectionToServer();
            OnStartClient();

            if (changeScene)
                ServerChangeScene(onlineScene);

            OnServerConnect(NetworkServer.localConnection);

            if (!_changingScene)
                ReadyHostClientAndAddPlayer();
        }

        /// <summary>A pure client: records the address it aims at; the host's machine is not run, so it never connects.</summary>
        public virtual void StartClient()
        {
            if (NetworkClient.active)
            {
                Debug.LogWarning("NetworkManager.StartClient: client already running.");
                return;
            }

            NetworkClient.active = true;
            System.Console.WriteLine($"[Net] client connecting to {networkAddress}");
            OnStartClient();
        }

        public virtual void StopClient()
        {
            if (!NetworkClient.active)
                return;

            bool host = NetworkServer.active && NetworkServer.localConnection != null;

            OnStopClient();

            if (host)
                NetworkServer.StopHostClient();

            NetworkClient.Reset();

            if (!NetworkServer.active)
                LoadOfflineScene();
        }

        public virtual void StopServer()
        {
            if (!NetworkServer.active)
                return;

            if (NetworkClient.active && NetworkServer.localConnection != null)
                StopClient();

            OnStopServer();
            NetworkServer.Shutdown();
            _changingScene = false;
            networkSceneName = "";
            LoadOfflineScene();
        }

        // ---- start positions ----

        public static readonly List<Transform> startPositions = new List<Transform>();
        private static int _startPositionIndex;

        public static void RegisterStartPosition(Transform start) => startPositions.Add(start);

        public static void UnRegisterStartPosition(Transform start) => startPositions.Remove(start);

        /// <summary>The registered start positions in turn, or null when there is none.</summary>
        public Transform GetStartPosition()
        {
            startPositions.RemoveAll(t => t == null);

            if (startPositions.Count == 0)
                return null;

            return startPositions[_startPositionIndex++ % startPositions.Count];
        }

        // ---- scenes ----

        /// <summary>
        /// Loads the scene on the server (and so for the host); clients are told and are not ready until
        /// it is loaded. Then OnServerSceneChanged, and the host client and every remote connection
        /// become ready and get a player.
        /// </summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrWhiteSpace(newSceneName))
            {
                Debug.LogError("NetworkManager.ServerChangeScene: empty scene name.");
                return;
            }

            if (!NetworkServer.active)
            {
                Debug.LogError("NetworkManager.ServerChangeScene: the server is not active.");
                return;
            }

            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            _changingScene = true;

            foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values)
            {
                if (!conn.IsLocal)
                    conn.Send(new SceneMessage { sceneName = newSceneName });
            }

            AsyncOperation operation = SceneManager.LoadSceneAsync(newSceneName);
            // Clients report the loaded scene over the network, so the change finishes once the scene's
            // objects have started.
            operation.completed += _ => NextUpdate(() => FinishServerSceneChange(newSceneName));
        }

        private static void NextUpdate(Action action)
        {
            void Run()
            {
                Engine.Updating -= Run;
                action();
            }

            Engine.Updating += Run;
        }

        private void FinishServerSceneChange(string sceneName)
        {
            if (networkSceneName != sceneName)
                return;

            _changingScene = false;

            if (!NetworkServer.active)
                return;

            OnServerSceneChanged(sceneName);

            if (NetworkClient.active && NetworkClient.isConnected)
                ReadyHostClientAndAddPlayer();

            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(NetworkServer.connections.Values))
            {
                if (!conn.IsLocal && conn.Connected)
                    ReadyRemote(conn);
            }
        }

        /// <summary>What a remote client does once it has the server's scene: ready, then (autoCreatePlayer) asks for a player.</summary>
        internal void ReadyRemote(NetworkConnectionToClient conn)
        {
            OnServerReady(conn);

            if (autoCreatePlayer && conn.Connected && conn.identity == null)
                ServerAddPlayerRequested(conn);
        }

        /// <summary>A client asked for its player: refused (with an error) while autoCreatePlayer has no playerPrefab.</summary>
        internal void ServerAddPlayerRequested(NetworkConnectionToClient conn)
        {
            if (autoCreatePlayer && playerPrefab == null)
            {
                Debug.LogError("NetworkManager: autoCreatePlayer is on but playerPrefab is empty; no player is added.");
                return;
            }

            if (conn.identity != null)
            {
                Debug.LogError($"NetworkManager: {conn} already has a player.");
                return;
            }

            OnServerAddPlayer(conn);
        }

        private bool IsOnlineSceneChangeNeeded() =>
            !string.IsNullOrWhiteSpace(onlineScene) && onlineScene != offlineScene
            && SceneManager.GetActiveScene().name != onlineScene;

        private void LoadOfflineScene()
        {
            if (!string.IsNullOrWhiteSpace(offlineScene) && SceneManager.GetActiveScene().name != offlineScene)
                SceneManager.LoadSceneAsync(offlineScene);
        }

        private void ReadyHostClientAndAddPlayer()
        {
            if (!NetworkClient.ready)
                NetworkClient.Ready();

            if (autoCreatePlayer && NetworkClient.localPlayer == null)
                NetworkClient.AddPlayer();
        }

        // ---- server callbacks ----

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStopServer()
        {
        }

        public virtual void OnServerConnect(NetworkConnectionToClient conn)
        {
        }

        /// <summary>By default destroys the objects the connection owned (its player too).</summary>
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            NetworkServer.DestroyPlayerForConnection(conn);
        }

        public virtual void OnServerReady(NetworkConnectionToClient conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        /// <summary>By default instantiates playerPrefab and makes it the connection's player.</summary>
        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("NetworkManager.OnServerAddPlayer: playerPrefab is not set.");
                return;
            }

            GameObject player = Instantiate(playerPrefab);
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        public virtual void OnServerSceneChanged(string sceneName)
        {
        }

        // ---- client callbacks ----

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStopClient()
        {
        }
    }
}
