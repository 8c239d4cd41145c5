using System;
using Game.Infrastructure.Injection.ServiceLocator;

namespace Game.Infrastructure.Core.Quota
{
    public interface IQuotaService : IService
    {
        int QuotaNumber { get; }
        int CurrentQuota { get; }
        int RemainingDays { get; }
        event Action NewQuota;
        event Action Expired;
        event Action ClientExpired;
        event Action Lose;
        event Action ClientLose;
        event Action<int> DayPassed;
        event Action Done;
        void Initialize();
        void Save();
        void Deposit();
        void PassDay();
    }
}
