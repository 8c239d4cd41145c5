/*
 * Extends Mirror's NetworkManager so that the server spawns a lobby player or a game player,
 * depending on the current network scene. It runs a round by loading the station scene additively,
 * telling clients to load it too, and generating the station from a random seed. StopGame undoes
 * this: players go back to the game scene, saves are written, everyone respawns, and the station
 * is unloaded on the server and on clients. Saves are JSON files named by Steam id. They are
 * written on disconnect and in StopGame, and read through GetSave.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Lobby;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Quota;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Core.Services.LobbyPlayers;
using Game.Infrastructure.Core.Space.SpaceStation.Generation;
using Game.Infrastructure.Networks.Messages;
using Mirror;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Infrastructure.Networks
{
    /// <summary>
    /// The game's NetworkManager: gives each connection the player of the current scene, changes
    /// scenes for everyone, starts and stops a game on the space station and keeps the players'
    /// saves.
    /// </summary>
    public class GameNetworkManager : NetworkManager
    {
        private const string GameScene = "Game";
        /// <summary>
        /// Loaded additively on top of GameScene for the length of a round, then unloaded by
        /// StopGame.
        /// </summary>
        private const string StationScene = "GenerationTest";
        private const string SavePath = "Saves";

        [SerializeField] private LobbyPlayer _lobbyPlayerPrefab;
        [SerializeField] private SteamPlayer _gamePlayerPrefab;
        /// <summary>
        /// Passed to the station generator as the number of repairables per round.
        /// </summary>
        [SerializeField] private int _repairableCount = 3;

        public event Action Disconnected;
        public event Action<bool> ServerGameStateChanged;

        public bool GameStarted { get; private set; }

        public override void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            // Any scene other than GameScene counts as the lobby, so a lobby player is spawned
            // there without a start position.
            if (networkSceneName != GameScene)
            {
                LobbyPlayer lobbyPlayer = Instantiate(_lobbyPlayerPrefab);
                NetworkServer.AddPlayerForConnection(conn, lobbyPlayer.gameObject);
                return;
            }

            // GetStartPosition can return null when no start positions exist; the prefab's own
            // pose is then used.
            Transform start = GetStartPosition();
            SteamPlayer player = start != null
                ? Instantiate(_gamePlayerPrefab, start.position, start.rotation)
                : Instantiate(_gamePlayerPrefab);
            NetworkServer.AddPlayerForConnection(conn, player.gameObject);
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            base.OnServerSceneChanged(sceneName);

            // Runs every time the server loads GameScene, so the quota service is re-initialized
            // on each load.
            if (sceneName == GameScene)
                ServiceLocator.G.Get<IQuotaService>().Initialize();
        }

        public override void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            // Only Id is filled in, so the lobby service receives default Name and IsReady values.
            if (conn.identity != null && conn.identity.TryGetComponent(out LobbyPlayer lobbyPlayer))
                ServiceLocator.G.Get<ILobbyPlayersService>().UnregisterPlayer(new LobbyPlayerData { Id = lobbyPlayer.Id });

            // Both lookups happen before base.OnServerDisconnect, because Mirror's base removes
            // the connection's player object.
            if (conn.identity != null && conn.identity.TryGetComponent(out PlayerSaves saves))
                WriteSave(saves);

            base.OnServerDisconnect(conn);
            // Also raised from OnStopServer, so listeners hear about both a single client leaving
            // and the whole server stopping.
            Disconnected?.Invoke();
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            Disconnected?.Invoke();
        }

        public void ServerLoadScene(string sceneName) => ServerChangeScene(sceneName);

        /// <summary>The player's saved JSON, or an empty string when it has none.</summary>
        public string GetSave(string steamId)
        {
            string path = SaveFile(steamId);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        /// <summary>The Steam id behind a connection: its address, or the local user's own for the host.</summary>
        public static string SteamIdOf(NetworkConnectionToClient conn) =>
            conn == NetworkServer.localConnection ? global::Steamworks.SteamUser.GetSteamID().ToString() : conn.address;

        [Server]
        public void KickPlayer(string steamId)
        {
            // Remote connections are matched by address, which SteamIdOf treats as the Steam id;
            // an unknown id does nothing.
            NetworkConnectionToClient conn = NetworkServer.connections.Values.FirstOrDefault(c => c.address == steamId);

            if (conn == null)
                return;

            // The reason is sent before Disconnect so the client has it when the connection drops.
            conn.Send(new GameConnectionRejectMessage { Reason = "You were kicked by the host." });
            conn.Disconnect();
        }

        [Server]
        public void MoveObjectToScene(NetworkIdentity identity, string sceneName, bool isServerBuild = false)
        {
            Scene scene = SceneManager.GetSceneByName(sceneName);

            // Does nothing when the target scene isn't loaded or the object is already in it.
            if (!scene.isLoaded || identity.gameObject.scene == scene)
                return;

            // Unity moves only root objects between scenes, so the object is detached from its
            // parent first.
            if (identity.transform.parent != null)
                identity.transform.SetParent(null);

            SceneManager.MoveGameObjectToScene(identity.gameObject, scene);
            // Recomputes which clients observe the object now that it sits in a different scene.
            NetworkServer.RebuildObservers(identity, false);
        }

        [Server]
        public void MovePlayerToScene(SteamPlayer player, string sceneName)
        {
            MoveObjectToScene(player.netIdentity, sceneName);
            player.ChangeScene(sceneName);
        }

        [Server]
        public void MoveToSpectator(NetworkIdentity identity)
        {
            if (identity.TryGetComponent(out SteamPlayer player))
                player.SetSpectating(true);
        }

        [Server]
        public void Respawn(NetworkIdentity identity, Vector3 position)
        {
            if (!identity.TryGetComponent(out SteamPlayer player))
                return;

            // Spectating is cleared and the player is returned to GameScene before being placed.
            player.SetSpectating(false);
            MovePlayerToScene(player, GameScene);

            // When a NetworkTransform is present, the position goes through Mirror's teleport;
            // otherwise only the server transform is set.
            if (identity.TryGetComponent(out NetworkTransformBase networkTransform))
                networkTransform.ServerTeleport(position, identity.transform.rotation);
            else
                identity.transform.position = position;

            player.TargetResetPlayerState();
        }

        [Server]
        public async UniTask StartGame()
        {
            // LocalPhysicsMode.Physics3D gives the station its own physics scene;
            // ItemGravityStateTrigger queries each object's scene physics for this reason.
            AsyncOperation loading = SceneManager.LoadSceneAsync(StationScene,
                new LoadSceneParameters(LoadSceneMode.Additive, LocalPhysicsMode.Physics3D));

            // Polls once per frame until the server has finished loading.
            while (!loading.isDone)
                await UniTask.Yield();

            // Clients are told to load the station only after the server has it loaded.
            NetworkServer.SendToAll(new SceneMessage { sceneName = StationScene, sceneOperation = SceneOperation.LoadAdditive });

            // Range excludes the maximum, so the seed falls within int.MinValue through
            // int.MaxValue - 1.
            int seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            // Cancelled if this manager is destroyed; in that case GameStarted stays false.
            await ServiceLocator.G.Get<ISpaceStationGenerator>().GenerateAsync(_repairableCount, seed, destroyCancellationToken);

            GameStarted = true;
            ServerGameStateChanged?.Invoke(true);
        }

        [Server]
        public async UniTask StopGame()
        {
            foreach (SteamPlayer player in FindObjectsByType<SteamPlayer>(FindObjectsSortMode.None))
            {
                // Players still in the station are pulled out first, so unloading the station
                // doesn't take them with it.
                if (player.gameObject.scene.name != GameScene)
                    MovePlayerToScene(player, GameScene);

                if (player.TryGetComponent(out PlayerSaves saves))
                    WriteSave(saves);
            }

            // Runs once every player is back in GameScene.
            ServiceLocator.G.Get<IPlayersLiveController>().RespawnAll();

            // UnloadSceneAsync returns null if the scene isn't loaded, which is why the loop below
            // checks for null.
            AsyncOperation unloading = SceneManager.UnloadSceneAsync(StationScene);
            NetworkServer.SendToAll(new UnloadSceneMessage { sceneName = StationScene });

            while (unloading != null && !unloading.isDone)
                await UniTask.Yield();

            GameStarted = false;
            ServerGameStateChanged?.Invoke(false);
        }

        /// <summary>
        /// Example: Steam id 123 gives persistentDataPath/Saves/player_123.json.
        /// </summary>
        private static string SaveFile(string steamId) =>
            Path.Combine(Application.persistentDataPath, SavePath, $"player_{steamId}.json");

        private static void WriteSave(PlayerSaves saves)
        {
            PlayerSaves.PlayerData data = saves.GetData();

            // Saves with no Steam id have no file name to use, so they are dropped.
            if (string.IsNullOrEmpty(data.SteamId))
                return;

            string path = SaveFile(data.SteamId);
            // Creates the Saves folder on first write; if it already exists, nothing changes.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(data));
        }
    }
}
