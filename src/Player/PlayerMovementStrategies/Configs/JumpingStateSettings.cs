/*
 * Defines a creatable asset that adds seven jump-related floats to the inherited movement and
 * gravity values. Each value has an inspector-editable default and a private setter.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs
{
    [CreateAssetMenu(fileName = "JumpingStateSettings", menuName = "Configs/Player States/Jumping State")]
    public class JumpingStateSettings : MovementStateSettings
    {
        [Header("Jump Specific")]
        [field: SerializeField] public float JumpDuration { get; private set; } = 0.3f;
        [field: SerializeField] public float AirControlMultiplier { get; private set; } = 0.8f;
        [field: SerializeField] public float AirAccelerationMultiplier { get; private set; } = 0.5f;
        [field: SerializeField] public float JumpForce { get; private set; } = 8f;
        [field: SerializeField] public float CoyoteTime { get; private set; } = 0.1f;
        [field: SerializeField] public float JumpBufferTime { get; private set; } = 0.1f;
        [field: SerializeField] public float SpeedMultiplier { get; private set; } = 1.4f;
    }
}
