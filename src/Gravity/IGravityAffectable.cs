/*
 * Contract that ItemGravityStateTrigger implements: forced zero gravity, grabbed effects and a
 * liveness check.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Gravity
{
    public interface IGravityAffectable
    {
        GameObject gameObject { get; }
        void SetForcedZeroGravity(bool enable);
        void SetGrabbedVFX(bool enable);
        bool IsAlive();
    }
}
