/*
 * Defines a creatable asset that adds four falling-related floats to the inherited movement and
 * gravity values. Each value has a default, can be edited in the inspector, and cannot be assigned
 * by other code.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs
{
    [CreateAssetMenu(fileName = "FallingStateSettings", menuName = "Configs/Player States/Falling State")]
    public class FallingStateSettings : MovementStateSettings
    {
        [Header("Falling Specific")]
        [field: SerializeField] public float AirControlMultiplier { get; private set; } = 0.6f;
        [field: SerializeField] public float AirAccelerationMultiplier { get; private set; } = 0.3f;
        [field: SerializeField] public float MaxFallSpeed { get; private set; } = 20f;
        [field: SerializeField] public float ExitVelocityMultiplier { get; private set; } = 0.3f;
    }
}
