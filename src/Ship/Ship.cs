/*
 * Runs the networked ship. The server drives the fly-out and return sequences, and client RPCs
 * pass timings, warp effects and door sounds to every client. Trigger callbacks keep two lists in
 * step with the hull: players who walked out go in _outPlayers, and items inside go in
 * _itemsToSave. On return, players still outside are killed, items outside are destroyed and the
 * items aboard are written to a JSON file. Load respawns those items at the ship when the server
 * next starts, and Toggle picks Fly or Return depending on whether the game has started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Quota;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Core.Services.Money;
using Game.Infrastructure.Core.Views;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Ship
{
    /// <summary>
    /// Server-side state lives only on the host. Clients only receive the static client events that
    /// the RPCs raise.
    /// </summary>
    public class Ship : NetworkBehaviour
    {
        [SerializeField] private ItemsDatabase _itemsDatabase;
        [SerializeField] private SpaceWarpView _warpEffect;
        [SerializeField] private Animator _animator;
        [SerializeField] private Animator _doorsAnimator;
        [SerializeField] private Transform _specsPoint;
        /// <summary>
        /// Seconds that the flight animation and warp run before the game starts or stops. The
        /// value is also sent to clients through ClientShipStarted.
        /// </summary>
        [SerializeField] private float _flyTime;
        [SerializeField] private ShipAudio _audio;

        /// <summary>
        /// Hashed once so that Animator.Play does not hash the state name on each call.
        /// </summary>
        private readonly int RunAnimation = Animator.StringToHash("Run");
        private readonly int IdleAnimation = Animator.StringToHash("Idle");
        private readonly int OpenAnimation = Animator.StringToHash("Open");
        private readonly int CloseAnimation = Animator.StringToHash("Close");

        /// <summary>
        /// Players the trigger last saw leave. Anyone still listed when the doors close is killed
        /// by Return, and a player who never crossed the trigger is not listed.
        /// </summary>
        private readonly List<SteamPlayer> _outPlayers = new();
        /// <summary>
        /// Items inside the hull trigger. They survive DestroyOutObjects and are the only items
        /// that Save writes.
        /// </summary>
        private readonly List<WorldItem> _itemsToSave = new();

        /// <summary>
        /// Seconds between the close warning and the doors shutting. For example, 10 gives clients
        /// a 10-second countdown through CloseRequired and ClientCloseRequired.
        /// </summary>
        [SerializeField] private float _deadDelay = 10f;

        private ShipData _data = new();
        /// <summary>
        /// Stays true for the whole Return sequence so that a second AllDead signal does not start
        /// another return.
        /// </summary>
        private bool _isReturning;
        
        /// <summary>
        /// Static, so client UI can subscribe without holding a reference to the ship instance.
        /// </summary>
        public static event Action<float> ClientCloseRequired;
        public static event Action<int> ClientArrived;
        public static event Action<int> ClientReturned;
        public static event Action<float> CloseRequired;
        public static event Action<float> ClientShipStarted;
        public event Action AllDead;
        public event Action OpenRequired;
        
        private const string FileName = "ship_save.json";
        private const string SavePath = "Saves";

        public override void OnStartClient()
        {
            // Registers this ship and its specs point with the local players service so that
            // client code can find them.
            var service = ServiceLocator.G.Get<IGameLocalPlayersService>();
            service.ShipView = _specsPoint;
            service.Ship = this;
        }

        public override void OnStartServer()
        {
            // Restores saved cargo, then saves whenever a client disconnects and returns the ship
            // once every player is dead.
            Load();
            (NetworkManager.singleton as GameNetworkManager).Disconnected += Save;
            ServiceLocator.G.Get<IPlayersLiveController>().AllDead += ReturnAutomatically;
        }

        public override void OnStopServer()
        {
            (NetworkManager.singleton as GameNetworkManager).Disconnected -= Save;
            // Any exception from the lookup or the unsubscribe is swallowed so that OnStopServer
            // still finishes.
            try
            {
                ServiceLocator.G.Get<IPlayersLiveController>().AllDead -= ReturnAutomatically;
            }
            catch
            {
            }
        }

        [Server]
        private async void ReturnAutomatically()
        {
            // The method is async void, so exceptions must be caught here because no caller awaits
            // them.
            try
            {
                // Ignores the signal while a return is already running, for example when players
                // die during the close countdown.
                if (_isReturning)
                {
                    return;
                }

                await Return();
            }
            catch (Exception ex)
            {
                this.LogError("Error in ReturnAutomatically: ", ex);
            }
        }

        [ServerCallback]
        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent(out SteamPlayer player))
            {
                this.Log("Player in the ship: " + player.SteamId);
                // A player who comes back inside is no longer outside, so they are dropped from
                // the kill list.
                _outPlayers.Remove(player);
            }
            
            if (other.TryGetComponent(out WorldItem item))
            {
                // The guard keeps each item subscribed to Destroyed only once.
                if (_itemsToSave.Contains(item))
                {
                    return;
                }
                
                item.Destroyed += OnItemDestroyed;
                _itemsToSave.Add(item);
            }
        }
        
        [ServerCallback]
        private void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out SteamPlayer player))
            {
                // A player is added only once, however often they cross the trigger.
                if (_outPlayers.Contains(player))
                {
                    return;
                }

                this.Log("Player out the ship: " + player.SteamId);
                _outPlayers.Add(player);
            }
            
            if (other.TryGetComponent(out WorldItem item))
            {
                // An item carried out is no longer saved and will be destroyed on return.
                _itemsToSave.Remove(item);
            }
            
            this.LogError("EXITED: " + other.gameObject.name);
        }

        /// <summary>
        /// Removes a destroyed item so Save never reads it, and unsubscribes the handler.
        /// </summary>
        private void OnItemDestroyed(WorldItem item)
        {
            _itemsToSave.Remove(item);
            item.Destroyed -= OnItemDestroyed;
        }

        [Server]
        public async UniTask Return()
        {
            var networkManager = NetworkManager.singleton as GameNetworkManager;
            
            if (!networkManager.GameStarted)
            {
                return;
            }

            _isReturning = true;
            // Layer 0 starts running now; layer 1 waits until the doors have closed.
            _animator.Play(RunAnimation, 0);

            CloseRequired?.Invoke(_deadDelay);
            RpcOnCloseRequired(_deadDelay);

            await UniTask.Delay(TimeSpan.FromSeconds(_deadDelay));

            _doorsAnimator.Play(CloseAnimation);
            RpcPlaySoundDoor(false);
            var players = ServiceLocator.G.Get<IPlayersLiveController>();

            // Only players listed as out at this moment die. Anyone who re-entered during the
            // countdown was already removed by OnTriggerEnter.
            foreach (var player in _outPlayers)
            {
                players.KillPlayer(player);
            }

            // Raised after the kills, whether or not anyone was outside.
            AllDead?.Invoke();
            
            RpcPlayEffect();
            _animator.Play(RunAnimation, 1);

            RpcStartShip();
            
            // Cargo outside the hull is destroyed here, so only items aboard carry over to the
            // next session.
            DestroyOutObjects();
            Save();
            
            await UniTask.Delay(TimeSpan.FromSeconds(_flyTime));
            
            _animator.Play(IdleAnimation, 1);
                
            await networkManager.StopGame();
                
            // Money is read after StopGame, so clients get the value as it stands once the game
            // has stopped.
            RpcOrderEnd(ServiceLocator.G.Get<IMoneyService>().Money.CurrentValue);
                
            _isReturning = false;
        }

        [Server]
        public async UniTask Fly()
        {
            var networkManager = NetworkManager.singleton as GameNetworkManager;

            _animator.Play(RunAnimation, 0);
            _animator.Play(RunAnimation, 1);

            RpcStartShip();
            RpcPlayEffect();

            await UniTask.Delay(TimeSpan.FromSeconds(_flyTime));

            _animator.Play(IdleAnimation, 1);
            
            await networkManager.StartGame();
            
            RpcStopEffect();
            
            RpcClientArrive(ServiceLocator.G.Get<IQuotaService>().RemainingDays);
            
            _doorsAnimator.Play(OpenAnimation);
            RpcPlaySoundDoor(true);
            
            OpenRequired?.Invoke();
        }

        [Server]
        private void DestroyOutObjects()
        {
            // Scans every active WorldItem; inactive ones are excluded and left untouched.
            var objects = FindObjectsByType<WorldItem>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
            foreach (var item in objects)
            {
                if (_itemsToSave.Contains(item))
                {
                    continue;
                }
                
                NetworkServer.Destroy(item.gameObject);
            }
        }
        
        [Server]
        private void Save()
        {
            // _data is reused, so entries from the last save or load are cleared before refilling.
            _data.Items.Clear();

            foreach (var item in _itemsToSave)
            {
                _data.Items.Add(new()
                {
                    Id = item.ItemData.Id,
                    Data = item.State
                });
            }

            // Resolves to the Saves folder under persistentDataPath, holding ship_save.json.
            var path = System.IO.Path.Combine(Application.persistentDataPath, SavePath, FileName);

            var dir = System.IO.Path.GetDirectoryName(path);
            // Needed on the first save because WriteAllText does not create missing folders.
            if (dir != null && !System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            
            var json = JsonUtility.ToJson(_data);
            System.IO.File.WriteAllText(path, json);
        }

        [Server]
        private void Load()
        {
            var path = System.IO.Path.Combine(Application.persistentDataPath, SavePath, FileName);

            if (!System.IO.File.Exists(path))
            {
                return;
            }

            // Replaces _data entirely. Without a file, the empty ShipData from the field
            // initializer stays.
            _data = JsonUtility.FromJson<ShipData>(System.IO.File.ReadAllText(path));

            // Each saved item comes back aboard with its saved state; ids no longer in the
            // database are skipped.
            foreach (var saved in _data.Items)
            {
                var itemData = _itemsDatabase.Items.FirstOrDefault(i => i.Id == saved.Id);

                if (itemData == null || itemData.WorldItemPrefab == null)
                {
                    continue;
                }

                // Every restored item spawns at the ship's own position and rotation.
                var item = Instantiate(itemData.WorldItemPrefab, transform.position, transform.rotation);
                // The saved state is applied before NetworkServer.Spawn, so the object is
                // initialized before it is spawned to clients.
                item.Initialize(saved.Data);
                NetworkServer.Spawn(item.gameObject);
            }
        }

        /// <summary>
        /// Each client re-raises these RPC payloads through the static client events.
        /// </summary>
        [ClientRpc]
        private void RpcOrderEnd(int cash) => ClientReturned?.Invoke(cash);
        
        [ClientRpc]
        private void RpcOnCloseRequired(float time) => ClientCloseRequired?.Invoke(time);

        [ClientRpc]
        private void RpcClientArrive(int daysRemaining) => ClientArrived?.Invoke(daysRemaining);

        [ClientRpc]
        private void RpcPlayEffect() => _warpEffect.Play();
        
        [ClientRpc]
        private void RpcStopEffect() => _warpEffect.Stop();
        
        [ClientRpc]
        private void RpcStartShip() => ClientShipStarted?.Invoke(_flyTime);

        [ClientRpc]
        private void RpcPlaySoundDoor(bool open) => _audio.DoorStateChanged(open);

        [Server]
        public void Toggle()
        {
            // While the game runs the ship is landed, so toggling starts the return; otherwise it
            // flies out. Forget discards the UniTask so the caller does not wait.
            if ((NetworkManager.singleton as GameNetworkManager).GameStarted)
            {
                Return().Forget();
                return;
            }

            Fly().Forget();
        }
    }
}
