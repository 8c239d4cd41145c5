/*
 * Defines a creatable asset that adds a speed multiplier and a deceleration value to the inherited
 * settings. Both values are serialized with defaults and are read-only to other code.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs
{
    [CreateAssetMenu(fileName = "ZeroGravityStateSettings", menuName = "Configs/Player States/Zero Gravity State")]
    public class ZeroGravityStateSettings : MovementStateSettings
    {
        [Header("Zero Gravity Specific")]
        [field: SerializeField] public float ZeroGravitySpeedMultiplier { get; private set; } = 1.5f;
        [field: SerializeField] public float Deceleration { get; private set; } = 10f;
    }
}
