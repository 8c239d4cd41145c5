/*
 * A network player object tied to a Steam account. On the owning client it becomes the static
 * Instance, switches input to gameplay, raises LocalPlayerSpawned and sends its Steam id to the
 * server. The server accepts that id only when it matches the connection's Steam id, and only then
 * stores it and loads saves. Clients and server register the object with their player services on
 * start and remove it on stop. The server also owns the spectating SyncVar, whose hook hides
 * remote players' visuals and collision, and exposes host-only kicking and targeted reset and
 * lobby-leave RPCs.
 */
using System;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.Player.Camera;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Player.Triggers.Gravity;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using Game.Infrastructure.Steamworks;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Player
{
    public class SteamPlayer : NetworkBehaviour
    {
        /// <summary>
        /// Static events raised only for the local player's object; subscribers are not tied to any
        /// instance and must unsubscribe themselves.
        /// </summary>
        public static event Action<SteamPlayer> LocalPlayerSpawned;
        public static event Action<SteamPlayer> LocalPlayerDestroyed;
        public static SteamPlayer Instance { get; private set; }

        [SerializeField] private PlayerGravityStateTrigger _playerGravityStateTrigger;

        [SerializeField] private PlayerSettings _settings;

        [SerializeField] private GameObject _visuals;
        [SerializeField] private CharacterController _collider;

        /// <summary>
        /// Written only by CmdSetSteamId, after the id matches the Steam id the server associates
        /// with the sending connection.
        /// </summary>
        [SyncVar] private string _steamId;
        [SyncVar(hook = nameof(OnSpectatingChanged))] private bool _isSpectating;
        
        public string SteamId => _steamId;
        public bool IsSpectating => _isSpectating;

        public event Action<bool> SpectatingChanged;

        public event Action<string> SceneChanged;

        private UnityEngine.Camera _mainCamera;
        private PlayerSaves _saves;

        private void Awake()
        {
            _saves = GetComponent<PlayerSaves>();
        }

        [Server]
        public void SetSpectating(bool value)
        {
            if (_isSpectating == value) return;
            _isSpectating = value;
        }

        [Server]
        public void ChangeScene(string sceneName)
        {
            // Runs on the server only, so listeners receive the scene name there and not on
            // clients.
            SceneChanged?.Invoke(sceneName);
        }

        public override void OnStartClient()
        {
            ServiceLocator.G.Get<IGameLocalPlayersService>().Players.Add(this);
        }

        public override void OnStopClient()
        {
            // Any exception from the service lookup or removal is swallowed so client shutdown
            // continues.
            try
            {
                ServiceLocator.G.Get<IGameLocalPlayersService>().Players.Remove(this);
            }
            catch {}
        }

        public override void OnStartLocalPlayer()
        {
            Instance = this;
            // A lose panel or a pause left in the last game keeps input in UI mode; play starts in
            // gameplay mode.
            ServiceLocator.G.Get<IInputSystem>().SwitchToGameplay();
            // notify other listeners before the restored inventory arrives, so the views show it
            LocalPlayerSpawned?.Invoke(this);

            // Read from the local Steam client, then checked by the server in each of the two
            // commands below.
            var steamId = global::Steamworks.SteamUser.GetSteamID().ToString();
            // AddPlayer is sent before SetSteamId; both carry the same id and both are ignored
            // when it differs from the connection's Steam id.
            CmdAddPlayer(steamId);
            CmdSetSteamId(steamId);
        }

        public override void OnStopLocalPlayer()
        {
            LocalPlayerDestroyed?.Invoke(this);
        }

        public override void OnStartServer()
        {
            ServiceLocator.G.Get<IPlayersLiveController>().Register(this);
        }

        public override void OnStopServer()
        {
            ServiceLocator.G.Get<IPlayersLiveController>().Unregister(this);
            // Removes the player by the Steam id stored on this object.
            ServiceLocator.G.Get<IGamePlayersService>().RemovePlayer(_steamId);
        }

        [TargetRpc]
        public void TargetResetPlayerState()
        {
            // Each component is optional and is reset only if it is present on this object; the
            // mic reset always runs.
            if (gameObject.TryGetComponent<PlayerMovement>(out var movement))
            {
                movement.ResetMovement();
            }
            if (gameObject.TryGetComponent<PlayerCamera>(out var playerCamera))
            {
                playerCamera.ResetCamera();
            }
            _settings.ResetMic();
        }

        [Command]
        public void CmdKickPlayer(string steamId)
        {
            // Only the host's own player may kick.
            if (!NetworkServer.active || connectionToClient != NetworkServer.localConnection) return;
            // Only the target id is passed on, because the check above already limits callers to
            // the host.
            ServiceLocator.G.Get<IGamePlayersService>().KickPlayer(steamId);
        }

        [TargetRpc]
        public void TargetLeaveLobby()
        {
            // Runs only on the client that owns this player.
            ServiceLocator.G.Get<ILobby>().LeaveLobby();
        }

        [Command]
        private void CmdSetSteamId(string steamId)
        {
            if (steamId != GameNetworkManager.SteamIdOf(connectionToClient)) return;
            _steamId = steamId;
            // Saves load on the server right after the verified id is stored.
            _saves.Load();
        }

        [Command]
        private void CmdAddPlayer(string steamId)
        {
            if (steamId != GameNetworkManager.SteamIdOf(connectionToClient)) return;
            ServiceLocator.G.Get<IGamePlayersService>().AddPlayer(steamId);
        }

        private void OnSpectatingChanged(bool oldValue, bool newValue)
        {
            // The local player keeps its own visuals and collider; only other players' copies are
            // hidden and stop colliding.
            if (!isLocalPlayer)
            {
                if (_visuals != null)
                {
                    _visuals.SetActive(!newValue);
                }
                if (_collider != null)
                {
                    _collider.enabled = !newValue;
                }
            }
            // Raised on every client where the hook runs, for local and remote players alike.
            SpectatingChanged?.Invoke(newValue);
        }
    }
}
