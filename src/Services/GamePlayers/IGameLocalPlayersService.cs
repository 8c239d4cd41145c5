/*
 * Service-locator contract for the locally held player list and ship references.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.GamePlayers
{
    public interface IGameLocalPlayersService : IService
    {
        List<SteamPlayer> Players { get; }
        
        Transform ShipView { get; set; }
        Ship.Ship Ship { get; set; }
    }
}
