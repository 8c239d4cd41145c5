/*
 * Runs spectator mode for the local player, switched on and off by the SteamPlayer spectating
 * flag. Enter shows an orbit camera, hooks the next and previous inputs, disables the player's own
 * control components and, after a delay, asks the server for a target. The server command walks
 * the local players list in a cycle and moves the spectator into the chosen player's scene, or
 * into the "Game" scene when no one qualifies. A TargetRpc then points the camera at that player
 * or at the ship. The client follows the target's death to move on by itself, and Exit undoes all
 * of this.
 */
using System;
using Game.Infrastructure.Core.Input;
using Game.Infrastructure.Core.Player.Camera;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Core.Player.Client;
using Game.Infrastructure.Core.Player.Interactions;
using Game.Infrastructure.Core.Player.Inventory;
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Core.Views;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using Game.Infrastructure.Utils;
using Cysharp.Threading.Tasks;
using Mirror;
using Unity.Cinemachine;
using UnityEngine;

namespace Game.Infrastructure.Core.Player.SpectatorMode
{
    public class PlayerSpectator : NetworkBehaviour
    {
        [SerializeField] private CinemachineCamera _camera;
        [SerializeField] private CinemachineOrbitalFollow _follow;
        [SerializeField] private CinemachineInputAxisController _axisController;

        [SerializeField] private GameObject _defaultCamera;
        /// <summary>
        /// Orbit radius used when a player is followed; _shipLength is the radius for the ship
        /// fallback view.
        /// </summary>
        [SerializeField] private float _playerLength;
        [SerializeField] private float _shipLength;
        /// <summary>
        /// Seconds waited both before the first target request after entering and before moving on
        /// from a dead target.
        /// </summary>
        [SerializeField] private float _afterDeathDelay;

        public bool IsActive => _active;

        private IGameLocalPlayersService _localPlayersService;
        private SteamPlayer _steamPlayer;
        private PlayerCharge _currentTarget;
        private bool _active;
        /// <summary>
        /// Set to false while a switch away from a dead target is pending, so next and previous
        /// presses are ignored until it completes.
        /// </summary>
        private bool _canChange = true;

        private void Awake()
        {
            // The orbit camera stays hidden until Enter, and Exit hides it again.
            _camera.gameObject.SetActive(false);
            _localPlayersService = ServiceLocator.G.Get<IGameLocalPlayersService>();
            _steamPlayer = GetComponent<SteamPlayer>();
        }

        public override void OnStartLocalPlayer()
        {
            // Only the local player reacts to spectating changes; OnStopLocalPlayer removes the
            // handler and leaves spectator mode.
            _steamPlayer.SpectatingChanged += OnSpectatingChanged;
        }

        public override void OnStopLocalPlayer()
        {
            _steamPlayer.SpectatingChanged -= OnSpectatingChanged;
            Exit();
        }

        private void OnSpectatingChanged(bool isSpectating)
        {
            if (isSpectating)
                Enter();
            else
                Exit();
        }

        public async void Enter()
        {
            // The guard makes a repeated Enter a no-op, so input handlers are never subscribed
            // twice.
            if (_active)
                return;
            _active = true;
            _camera.gameObject.SetActive(true);
            ServiceLocator.G.Get<IInputSystem>().PlayerSpecNextPlayerPerformed += OnNextPlayerPerformed;
            ServiceLocator.G.Get<IInputSystem>().PlayerSpecPrevPlayerPerformed += OnPreviousPlayerPerformed;
            
            DisablePlayerComponents();
            // Until the server answers, the camera orbits the spectator's own body.
            SetCameraTarget(transform);
            
            await UniTask.Delay(TimeSpan.FromSeconds(_afterDeathDelay));
            // Exit may have run during the delay, so this is checked again. Passing the player's
            // own PlayerCharge as exclude with no current target starts the search at index 0.
            if (_active)
                CmdRequestTarget(1,GetComponent<PlayerCharge>(), null);
        }

        public void Exit()
        {
            if (!_active)
                return;
            _active = false;
            _camera.gameObject.SetActive(false);
            ServiceLocator.G.Get<IInputSystem>().PlayerSpecNextPlayerPerformed -= OnNextPlayerPerformed;
            ServiceLocator.G.Get<IInputSystem>().PlayerSpecPrevPlayerPerformed -= OnPreviousPlayerPerformed;
            
            // The ClientDead handler is removed before the reference is dropped, so a former
            // target's death cannot trigger a switch.
            if (_currentTarget != null)
            {
                _currentTarget.ClientDead -= OnCurrentTargetDead;
                // On a host the server cleanup runs directly. A pure client has to send it as a
                // command.
                if (isServer)
                    ClearTargetServer(_currentTarget);
                else
                    CmdClearTarget(_currentTarget);
                _currentTarget = null;
            }
            
            // Control comes back only after the target and scene are released, in the reverse
            // order of Enter.
            EnablePlayerComponents();
        }

        private void OnNextPlayerPerformed()
        {
            if (!_canChange)
                return;
            CmdRequestTarget(1, null, _currentTarget);
        }

        private void OnPreviousPlayerPerformed()
        {
            if (!_canChange)
                return;
            CmdRequestTarget(-1, null, _currentTarget);
        }
        
        [Command]
        private void CmdRequestTarget(int sign, PlayerCharge exclude, PlayerCharge currentTarget)
        {
            // The server ignores requests from a player that is not flagged as spectating.
            if (!GetComponent<SteamPlayer>().IsSpectating) return;

            var list = _localPlayersService.Players;

            // Находим текущий индекс, либо 0 если currentTarget == null
            int idx = 0;
            if (currentTarget != null)
            {
                idx = list.FindIndex(p => p.GetComponent<PlayerCharge>() == currentTarget);
                // A current target that is no longer in the list restarts the search from index 0.
                // Because step then begins at 1, index 0 itself is checked last.
                if (idx == -1) idx = 0;
            }

            PlayerCharge next = null;
            // With a current target the search starts at the next index and ends back on it, so the
            // current target is kept only when no other candidate is valid.
            for (int step = currentTarget != null ? 1 : 0; step <= list.Count; step++)
            {
                // Определяем кандидата со смещением sign*step с учетом циклического перехода
                int candidateIdx = ((idx + sign * step) % list.Count + list.Count) % list.Count;
                var candidate = list[candidateIdx];

                // Пропускаем спектатора и отключившихся/неподходящих
                if (candidate.netIdentity == netIdentity) continue;
                // A candidate qualifies only if it has a PlayerCharge with Charge above zero and
                // is not the excluded one, so players at zero charge are passed over.
                if (candidate.TryGetComponent(out PlayerCharge pc) && pc.Charge > 0f && pc != exclude)
                {
                    next = pc;
                    break;
                }
            }

            // The old target's scene handler is dropped before a new one is chosen, so the
            // spectator stops following the previous player's scene moves.
            if (currentTarget != null && currentTarget.TryGetComponent(out SteamPlayer player))
            {
                player.SceneChanged -= ChangeScene;
            }
            GameNetworkManager manager = NetworkManager.singleton as GameNetworkManager;
            if (next == null)
            {
                // With no valid target, the spectator goes back to the "Game" scene and the client
                // falls back to the ship view.
                manager.MovePlayerToScene(GetComponent<SteamPlayer>(), "Game");
                TargetSetCamera(null);
            }
            else
            {
                manager.MovePlayerToScene(GetComponent<SteamPlayer>(), next.gameObject.scene.name);
                
                if (next.TryGetComponent(out SteamPlayer nextPlayer))
                {
                    // Removing before adding keeps exactly one ChangeScene handler when the same
                    // player is picked again.
                    nextPlayer.SceneChanged -= ChangeScene;
                    nextPlayer.SceneChanged += ChangeScene;
                }
                
                TargetSetCamera(next);
            }
        }

        [Command]
        private void CmdClearTarget(PlayerCharge currentTarget)
        {
            ClearTargetServer(currentTarget);
        }

        [Server]
        private void ClearTargetServer(PlayerCharge currentTarget)
        {
            if (currentTarget != null && currentTarget.TryGetComponent(out SteamPlayer player))
            {
                player.SceneChanged -= ChangeScene;
            }

            (NetworkManager.singleton as GameNetworkManager).MovePlayerToScene(GetComponent<SteamPlayer>(), "Game");
        }

        /// <summary>
        /// Runs on the server when the followed player changes scene, moving the spectator along
        /// with them.
        /// </summary>
        [Server]
        private void ChangeScene(string sceneName)
        {
            var player = GetComponent<SteamPlayer>();
            // A spectator that has already stopped spectating is not moved.
            if (player == null || !player.IsSpectating) 
                return;

            ((GameNetworkManager)NetworkManager.singleton).MovePlayerToScene(player, sceneName);
            // The camera target is sent again only when _currentTarget is set on this instance.
            if (_currentTarget != null)
            {
                TargetSetCamera(_currentTarget);
            }
        }

        [TargetRpc]
        private void TargetSetCamera(PlayerCharge target)
        {
            // The previous target's death handler is removed first, so only the current target can
            // trigger an automatic switch.
            if (_currentTarget != null)
                _currentTarget.ClientDead -= OnCurrentTargetDead;
            _axisController.enabled = true;
            _currentTarget = target;
            
            // A null target means the ship view, which uses the larger ship radius; otherwise the
            // player radius is used.
            _follow.Radius = target == null ? _shipLength : _playerLength;

            if (target == null)
            {
                // In the ship view, orbit input is off and the camera is held at a fixed angle of
                // -90 horizontal and 0 vertical.
                _axisController.enabled = false;
                SetCameraTarget(_localPlayersService.ShipView);
                _follow.HorizontalAxis.Value = -90;
                _follow.VerticalAxis.Value = 0;
                // Turns on the ship's warp view if the ship has one.
                if (_localPlayersService.Ship.TryGetComponent<ShipSpaceWarpView>(out var warpView))
                {
                    this.Log($"Warp view Enabled");
                    warpView.Enable();
                }

                return;
            }

            SetCameraTarget(target.transform);
            // The default camera is hidden only when a player is followed, not in the ship view.
            _defaultCamera.gameObject.SetActive(false);
            target.ClientDead += OnCurrentTargetDead;
        }

        private void SetCameraTarget(Transform target)
        {
            _camera.Target.LookAtTarget = target;
            _camera.Target.TrackingTarget = target;
        }

        private async void OnCurrentTargetDead()
        {
            try
            {
                // Blocks manual switching for the delay, so a key press cannot race the automatic
                // request.
                _canChange = false;
                await UniTask.Delay(TimeSpan.FromSeconds(_afterDeathDelay));
                if (_active)
                    CmdRequestTarget(1, _currentTarget, _currentTarget);
                _canChange = true;
            }
            catch (Exception e)
            {
                this.LogError($"Error in OnCurrentTargetDead: {e.Message}");
            }
        }

        /// <summary>
        /// Mirrors EnablePlayerComponents. Any component the object lacks is skipped.
        /// </summary>
        private void DisablePlayerComponents()
        {
            if (TryGetComponent<PlayerCamera>(out var playerCamera)) 
                playerCamera.SetCameraActive(false);
            
            if (TryGetComponent<PlayerLookController>(out var playerLookController)) 
                playerLookController.SetEnabled(false);
            
            if (TryGetComponent<PlayerMovement>(out var playerMovement))
                playerMovement.SetEnabled(false);
            
            if (TryGetComponent<PlayerInteractions>(out var playerInteractions)) 
                playerInteractions.SetEnabled(false);
            
            if (TryGetComponent<PlayerItemUsage>(out var playerItemUsage)) 
                playerItemUsage.SetEnabled(false);

            // The CharacterController is disabled too, so the spectator's body no longer collides
            // or moves.
            if (TryGetComponent(out CharacterController controller))
                controller.enabled = false;
        }

        private void EnablePlayerComponents()
        {
            if (TryGetComponent<PlayerCamera>(out var playerCamera)) 
                playerCamera.SetCameraActive(true);
            
            if (TryGetComponent<PlayerLookController>(out var playerLookController)) 
                playerLookController.SetEnabled(true);
            
            if (TryGetComponent<PlayerMovement>(out var playerMovement))
                playerMovement.SetEnabled(true);
            
            if (TryGetComponent<PlayerInteractions>(out var playerInteractions)) 
                playerInteractions.SetEnabled(true);
            
            if (TryGetComponent<PlayerItemUsage>(out var playerItemUsage)) 
                playerItemUsage.SetEnabled(true);
            
            if (TryGetComponent(out CharacterController controller))
                controller.enabled = true;
        }

        private void OnDestroy()
        {
            if (_steamPlayer != null)
                _steamPlayer.SpectatingChanged -= OnSpectatingChanged;

            // Covers destruction while still spectating. Only the handlers are removed; the player
            // components are not re-enabled here.
            if (_active)
            {
                var inputSystem = ServiceLocator.G.Get<IInputSystem>();
                if (inputSystem != null)
                {
                    inputSystem.PlayerSpecNextPlayerPerformed -= OnNextPlayerPerformed;
                    inputSystem.PlayerSpecPrevPlayerPerformed -= OnPreviousPlayerPerformed;
                }
                if (_currentTarget != null)
                    _currentTarget.ClientDead -= OnCurrentTargetDead;
            }
        }
    }
}
