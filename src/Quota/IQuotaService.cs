/*
 * Service tracking the current quota and remaining days. GameNetworkManager calls Initialize each
 * time the server loads the game scene.
 */
using System;
using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Core.Quota
{
    public interface IQuotaService : IService
    {
        int CurrentQuota { get; }
        int RemainingDays { get; }
        event Action NewQuota;
        event Action Expired;
        event Action ClientExpired;
        event Action ClientLose;
        void Initialize();
    }
}
