/*
 * Registers the gameplay services, mostly serialized scene components, each under its interface,
 * so later G.Get calls with those interfaces find them.
 */
using Game.Infrastructure.Core.Quota;
using Game.Infrastructure.Core.Services.GamePlayers;
using Game.Infrastructure.Core.Services.Money;
using Game.Infrastructure.Core.Services.Unlock;
using Game.Infrastructure.Injection;
using UnityEngine;

namespace Game.Infrastructure.Installers
{
    public class GameInstaller : MonoInstaller
    {
        [SerializeField] private GamePlayersService _gamePlayersService;
        [SerializeField] private MoneyService _moneyService;
        [SerializeField] private PlayersLiveController _playersLiveController;
        [SerializeField] private QuotaService _quotaService;
        [SerializeField] private ShipUnlocksService _shipUnlocksService;

        public override void InstallBindings()
        {
            Container.Register<IGamePlayersService>(_gamePlayersService);
            // This is the only service here that is created in code rather than taken from the
            // inspector, so each install makes a new instance.
            Container.Register<IGameLocalPlayersService>(new GameLocalPlayersService());
            Container.Register<IMoneyService>(_moneyService);
            Container.Register<IPlayersLiveController>(_playersLiveController);
            Container.Register<IQuotaService>(_quotaService);
            // It is registered as IUnlocksService, so lookups must use that interface rather than
            // the concrete ship type.
            Container.Register<IUnlocksService>(_shipUnlocksService);
        }
    }
}
