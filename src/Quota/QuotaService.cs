/*
 * Runs the quota cycle on the server. Each time the network manager reports the game state turning
 * false, one day passes. When no days are left, Deposit takes money from the money service and
 * checks it against the current quota. On success, the surplus becomes tickets, the quota number
 * goes up and the days reset. On failure, expiry events fire on the server and clients, all
 * players are killed after a delay, saves are deleted, and the lose events follow. Quota number
 * and remaining days are synced to clients and stored as JSON of this component, written when the
 * server stops unless a loss cleared the save.
 */
using System;
using System.IO;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Core.Services.Money;
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Networks;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Quota
{
    [Serializable]
    public class QuotaService : NetworkBehaviour, IQuotaService
    {
        [SerializeField] private QuotasConfig _config;

        /// <summary>
        /// SerializeField lets JsonUtility write and read these private fields in Save and Load.
        /// </summary>
        [SyncVar] [SerializeField] [HideInInspector]
        private int _quotaNumber;

        [SyncVar] [SerializeField] [HideInInspector]
        private int _remainingDays;

        private const string FileName = "quota_save.json";
        private const string SavePath = "Saves";

        public int QuotaNumber => _quotaNumber;
        public int CurrentQuota => _config.GetQuota(_quotaNumber);
        public int RemainingDays => _remainingDays;

        /// <summary>
        /// Stays true until ClearSave runs, so a lost run is not written back to disk when the
        /// server stops.
        /// </summary>
        private bool _needSave = true;

        public event Action NewQuota;
        public event Action Expired;
        public event Action ClientExpired;
        public event Action Lose;
        public event Action ClientLose;
        public event Action<int> DayPassed;
        public event Action Done;

        [Server]
        public void Initialize()
        {
            if (!NetworkServer.active) return;

            // Defaults are set before Load, so when no save file exists the run starts at quota 0
            // with the full day count.
            _quotaNumber = 0;
            _remainingDays = _config.Days;

            // FromJsonOverwrite replaces every serialized field of this component, _config
            // included, so the config reference is put back right after loading.
            var configCache = _config;
            Load();
            _config = configCache;

            this.Log($"Quota initialized, current: {{ number: {_quotaNumber}, " +
                     $"quota: {CurrentQuota}, remaining: {_remainingDays} }}");
            NewQuota?.Invoke();
        }

        [Server]
        public void Save()
        {
            if (!NetworkServer.active) return;

            var path = Path.Combine(Application.persistentDataPath, SavePath, FileName);
            var directoryPath = Path.GetDirectoryName(path);
            if (directoryPath != null && !Directory.Exists(directoryPath)) Directory.CreateDirectory(directoryPath);

            var json = JsonUtility.ToJson(this);
            File.WriteAllText(path, json);
        }

        [Server]
        private void Load()
        {
            if (!NetworkServer.active) return;

            var path = Path.Combine(Application.persistentDataPath, SavePath, FileName);
            if (File.Exists(path))
            {
                var json = File.ReadAllText(path);
                JsonUtility.FromJsonOverwrite(json, this);
            }
        }

        [Server]
        private void ClearSave()
        {
            if (!NetworkServer.active)
                return;

            _needSave = false;
            
            var path = Path.Combine(Application.persistentDataPath, SavePath, FileName);
            if (File.Exists(path)) 
                File.Delete(path);

            var saveDir = Path.Combine(Application.persistentDataPath, SavePath);
            if (!Directory.Exists(saveDir))
                return;

            // Per-player save files, whose names start with "player_", are deleted along with the
            // quota save.
            var playerFiles = Directory.GetFiles(saveDir, "player_*");
            foreach (var file in playerFiles)
            {
                File.Delete(file);
            }
        }

        public override void OnStartServer()
        {
            ((GameNetworkManager)NetworkManager.singleton).ServerGameStateChanged += OnGameStateChanged;
        }

        public override void OnStopServer()
        {
            if (_needSave)
            {
                Save();
            }

            ((GameNetworkManager)NetworkManager.singleton).ServerGameStateChanged -= OnGameStateChanged;
        }

        [Server]
        public async void Deposit()
        {
            if (!NetworkServer.active) return;

            try
            {
                var moneyService = G.Get<IMoneyService>();

                var money = moneyService.RemoveMoney();
                // Money below the quota loses the run. Money equal to the quota passes with no
                // surplus.
                if (money < CurrentQuota)
                {
                    Expired?.Invoke();
                    RpcClientExpired();
                    await UniTask.Delay(TimeSpan.FromSeconds(_config.DepositLoseDelay));
                    G.Get<IPlayersLiveController>().KillAll();
                    ClearSave();
                    await UniTask.Delay(TimeSpan.FromSeconds(_config.AfterDeathDelay));
                    Lose?.Invoke();
                    RpcClientLose();

                    this.Log($"Quota expired, current: {{ number: {_quotaNumber}, quota: {CurrentQuota}, remaining: {_remainingDays} }}");
                    return;
                }

                Done?.Invoke();

                var surplus = money - CurrentQuota;
                // Example: money 230, quota 100, 50 dollars per ticket gives surplus 130, which
                // makes 2 tickets and returns 30 to the balance. If DollarsPerTicket is zero or
                // less, this whole step is skipped.
                if (surplus > 0 && _config.DollarsPerTicket > 0)
                {
                    var tickets = surplus / _config.DollarsPerTicket;
                    var remainder = surplus % _config.DollarsPerTicket;

                    if (tickets > 0)
                    {
                        moneyService.AddTickets(tickets);
                        this.Log($"Generated {tickets} tickets from surplus of {surplus}");
                    }

                    if (remainder > 0)
                    {
                        moneyService.AddMoney(remainder);
                        this.Log($"Returned {remainder} money back to balance.");
                    }
                }

                // CurrentQuota is recomputed from the config for the new number, so the events and
                // log below already show the next target.
                _quotaNumber = _quotaNumber + 1;
                _remainingDays = _config.Days;

                NewQuota?.Invoke();

                this.Log($"Quota updated, current: {{ number: {_quotaNumber}, quota: {CurrentQuota}, remaining: {_remainingDays} }}");
            }
            catch (Exception e)
            {
                this.LogError($"Error with quota deposit: ", e);
            }
        }

        [Server]
        public void PassDay()
        {
            if (!NetworkServer.active) return;

            // DayPassed receives the new count. On a lost run the count is not reset, so it stays
            // at or below zero.
            _remainingDays = _remainingDays - 1;

            DayPassed?.Invoke(_remainingDays);
            
            this.Log($"Day passed, current: {{ number: {_quotaNumber}, quota: {CurrentQuota}, remaining: {_remainingDays} }}");
            
            if (_remainingDays <= 0)
            {
                Deposit();
            }

        }

        [Server]
        private void OnGameStateChanged(bool state)
        {
            if (!NetworkServer.active) return;

            // Only a transition to false counts as a day; true is ignored.
            if (state == false)
            {
                PassDay();
            }
        }

        /// <summary>
        /// Runs on each client so that client-side listeners can react to the loss.
        /// </summary>
        [ClientRpc]
        private void RpcClientLose()
        {
            ClientLose?.Invoke();
        }

        [ClientRpc]
        private void RpcClientExpired()
        {
            ClientExpired?.Invoke();
        }
    }
}
