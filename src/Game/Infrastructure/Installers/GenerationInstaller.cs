/*
 * Registers the station generator only while a Mirror server is active; elsewhere nothing is
 * registered, and G.Get<ISpaceStationGenerator>() throws.
 */
using Game.Infrastructure.Core.Space.SpaceStation.Generation;
using Game.Infrastructure.Injection;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Installers
{
    public class GenerationInstaller : MonoInstaller
    {
        [SerializeField] private SpaceStationGenerator _generator;

        public override void InstallBindings()
        {
            if (NetworkServer.active == false)
                return;

            Container.Register<ISpaceStationGenerator>(_generator);
        }
    }
}
