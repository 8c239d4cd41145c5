/*
 * Keeps one PlayerListElementView per SteamID in the game players service's list, parented under
 * the content transform. Start hooks add and remove events, then adds rows for players already
 * present. The add and remove handlers create and destroy rows. Rows are tracked in a dictionary
 * keyed by SteamID, which keeps out duplicates.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Injection;
using Steamworks;
using UnityEngine;

namespace Game.Infrastructure.Core.UI.PlayerList
{
    public class PlayerListView : MonoBehaviour
    {
        [SerializeField] private PlayerListElementView _playerListElementViewPrefab;
        [SerializeField] private RectTransform _content;

        private readonly Dictionary<string, PlayerListElementView> _playerList = new();

        private IGamePlayersService _gamePlayersService;

        private void Start()
        {
            _gamePlayersService = ServiceLocator.G.Get<IGamePlayersService>();

            _gamePlayersService.Players.OnAdd += AddPlayer;
            _gamePlayersService.Players.OnRemove += RemovePlayer;

            for (var i = 0; i < _gamePlayersService.Players.Count; i++)
            {
                AddPlayer(i);
            }
        }

        private void AddPlayer(int index)
        {
            // OnAdd passes the new entry's index, which is read back from the list here.
            var steamId = _gamePlayersService.Players[index];
            var element = Instantiate(_playerListElementViewPrefab, _content);
            element.Initialize(steamId);
            // A duplicate SteamID keeps the existing row. The new, already initialized one is
            // destroyed.
            if (!_playerList.TryAdd(steamId, element))
            {
                Destroy(element.gameObject);
            }
        }

        /// <summary>
        /// The row is found by SteamID, so the index is not used.
        /// </summary>
        private void RemovePlayer(int index, string steamId)
        {
            if (_playerList.TryGetValue(steamId, out var element))
            {
                Destroy(element.gameObject);
                _playerList.Remove(steamId);
            }
        }

        private void OnDestroy()
        {
            // Skips cleanup when Start never ran, because nothing was subscribed.
            if (_gamePlayersService == null) return;
            _gamePlayersService.Players.OnAdd -= AddPlayer;
            _gamePlayersService.Players.OnRemove -= RemovePlayer;
        }
    }
}
