/*
 * Service that builds the station asynchronously from a repairable count and a seed and returns
 * its rooms. StartGame passes it a random seed.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    public interface ISpaceStationGenerator : IService
    {
        UniTask<List<SpaceStationRoom>> GenerateAsync(int repairableCount, int seed, CancellationToken token);
    }
}
