/*
 * Keeps local, non-networked references to the players' SteamPlayer components and to the ship
 * object and its transform, for other services to read and assign.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Ship;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;

namespace Game.Infrastructure.Core.Services.GamePlayers
{
    public class GameLocalPlayersService : IGameLocalPlayersService
    {
        /// <summary>
        /// Only the getter is exposed, but the list can still be changed by any holder of the
        /// service.
        /// </summary>
        public List<SteamPlayer> Players { get; } = new List<SteamPlayer>();

        public Transform ShipView { get; set; }
        public Ship.Ship Ship { get; set; }
    }
}
