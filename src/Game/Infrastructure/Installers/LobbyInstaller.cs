/*
 * Registers the serialized lobby players component as ILobbyPlayersService in G, and removes it
 * again when the installer is disposed.
 */
using Game.Infrastructure.Core.Services.LobbyPlayers;
using Game.Infrastructure.Injection;
using UnityEngine;

namespace Game.Infrastructure.Installers
{
    public class LobbyInstaller : MonoInstaller
    {
        [SerializeField] private LobbyPlayersService _playersService;

        public override void InstallBindings()
        {
            Container.Register<ILobbyPlayersService>(_playersService);
        }
    }
}
