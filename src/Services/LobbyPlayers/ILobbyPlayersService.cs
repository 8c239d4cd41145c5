/*
 * Service holding the lobby's connected players as LobbyPlayerData, with register, unregister and
 * update calls and matching events. On disconnect, GameNetworkManager passes only the Id, leaving
 * Name and IsReady at their defaults.
 */
using System;
using System.Collections.Generic;
using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Core.Services.LobbyPlayers
{
    public interface ILobbyPlayersService : IService
    {
        event Action<LobbyPlayerData> PlayerConnected;
        event Action<LobbyPlayerData> PlayerDisconnected;
        event Action<LobbyPlayerData> PlayerDataChanged;
        List<LobbyPlayerData> GetConnectedPlayers();
        void RegisterPlayer(LobbyPlayerData lobbyPlayer);
        void UnregisterPlayer(LobbyPlayerData lobbyPlayer);
        void UpdatePlayerData(LobbyPlayerData lobbyPlayer);
    }
}
