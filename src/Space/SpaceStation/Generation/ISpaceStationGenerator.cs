using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;

namespace Game.Infrastructure.Core.Space.SpaceStation.Generation
{
    public interface ISpaceStationGenerator : IService
    {
        Transform PlayerSpawnPoint { get; }
        UniTask<List<SpaceStationRoom>> GenerateAsync(int repairableCount, int seed, CancellationToken token);
    }
}
