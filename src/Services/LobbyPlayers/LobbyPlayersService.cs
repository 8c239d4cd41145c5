/*
 * Keeps a server-owned, network-synchronized list of lobby players keyed by Id and turns the
 * SyncList's callbacks into PlayerConnected, PlayerDisconnected and PlayerDataChanged events on
 * clients. Register, Unregister and Update run only on the server and find players by Id. The list
 * is then replicated, and each client's callbacks raise the events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Injection.ServiceLocator;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.LobbyPlayers
{
    public class LobbyPlayersService : NetworkBehaviour, ILobbyPlayersService
    {
        private readonly SyncList<LobbyPlayerData> _players = new SyncList<LobbyPlayerData>();

        public event Action<LobbyPlayerData> PlayerConnected;
        public event Action<LobbyPlayerData> PlayerDisconnected;
        public event Action<LobbyPlayerData> PlayerDataChanged;

        public override void OnStartClient()
        {
            _players.OnAdd += OnPlayerAdded;
            _players.OnRemove += OnPlayerRemoved;
            _players.OnSet += OnPlayerDataChanged;

            // Replays the entries already in the list as connections, so a client that starts
            // after players joined still gets PlayerConnected for each of them.
            for (var i = 0; i < _players.Count; i++)
            {
                OnPlayerAdded(i);
            }
        }

        /// <summary>
        /// Returns a copy, so changing the result does not touch the synchronized list.
        /// </summary>
        public List<LobbyPlayerData> GetConnectedPlayers() => _players.ToList();

        [Server]
        public void RegisterPlayer(LobbyPlayerData lobbyPlayer)
        {
            // A player with an Id already present is not added again. The first entry for that Id
            // stays.
            if (_players.Count(p => p.Id == lobbyPlayer.Id) > 0)
                return;

            _players.Add(lobbyPlayer);
        }

        [Server]
        public void UnregisterPlayer(LobbyPlayerData lobbyPlayer)
        {
            int index = _players.FindIndex((p) => p.Id == lobbyPlayer.Id);

            if (index == -1)
            {
                this.Log("No player with id " + lobbyPlayer.Id);
                return;
            }

            _players.RemoveAt(index);
        }

        [Server]
        public void UpdatePlayerData(LobbyPlayerData lobbyPlayer)
        {
            int index = _players.FindIndex((p) => p.Id == lobbyPlayer.Id);

            if (index == -1)
            {
                this.TargetLogWarning("No player with id " + lobbyPlayer.Id);
                return;
            }

            // Replaces the whole entry, matched by Id. On clients this raises OnSet and so
            // PlayerDataChanged.
            _players[index] = lobbyPlayer;
        }
        
        private void OnPlayerAdded(int index)
        {
            PlayerConnected?.Invoke(_players[index]);
        }

        /// <summary>
        /// The removed item is passed in because the index no longer points to it.
        /// </summary>
        private void OnPlayerRemoved(int index, LobbyPlayerData lobbyPlayer)
        {
            PlayerDisconnected?.Invoke(lobbyPlayer);
        }

        private void OnPlayerDataChanged(int index, LobbyPlayerData oldData)
        {
            // The callback gives the old data, but the event sends the new value read back from
            // the list.
            PlayerDataChanged?.Invoke(_players[index]);
        }

        private void OnDestroy()
        {
            // Only clients subscribed in OnStartClient, so only they unsubscribe.
            if (!isClient)
                return;
            
            _players.OnAdd -= OnPlayerAdded;
            _players.OnRemove -= OnPlayerRemoved;
            _players.OnSet -= OnPlayerDataChanged;
        }
    }
}
