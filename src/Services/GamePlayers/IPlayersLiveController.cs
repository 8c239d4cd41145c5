/*
 * Service tracking registered SteamPlayers, with kill and respawn calls and an AllDead event.
 * StopGame calls RespawnAll after moving every player back.
 */
using System;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Core.Services.GamePlayers
{
    public interface IPlayersLiveController : IService
    {
        event Action AllDead;
        void Register(SteamPlayer steamPlayer);
        void Unregister(SteamPlayer steamPlayer);
        void KillAll();
        void KillPlayer(SteamPlayer steamPlayer);
        void RespawnAll();
    }
}
