/*
 * Serializable lobby entry: numeric id, display name and ready flag.
 */
using System;

namespace Game.Infrastructure.Core.Services.LobbyPlayers
{
    [Serializable]
    public struct LobbyPlayerData
    {
        public ulong Id;
        public string Name;
        public bool IsReady;
    }
}
