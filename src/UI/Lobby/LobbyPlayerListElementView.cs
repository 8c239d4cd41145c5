/*
 * One row of the lobby player list. It shows a player's name and ready state and keeps the data it
 * was given, so the list can find its row by player Id.
 */
using Game.Infrastructure.Core.Services.LobbyPlayers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Infrastructure.Core.UI.Lobby
{
    public class LobbyPlayerListElementView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _playerName;
        [SerializeField] private Toggle _toggle;
        
        private LobbyPlayerData _lobbyPlayerData;

        public LobbyPlayerData LobbyPlayerData => _lobbyPlayerData;

        public void SetPlayerData(LobbyPlayerData lobbyPlayerData)
        {
            _lobbyPlayerData = lobbyPlayerData;

            _playerName.text = lobbyPlayerData.Name;
            // Nothing here listens to the toggle, so it only mirrors the flag.
            _toggle.isOn = lobbyPlayerData.IsReady;
        }
    }
}
