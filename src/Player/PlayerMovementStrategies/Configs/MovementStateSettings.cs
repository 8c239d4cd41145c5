/*
 * Abstract ScriptableObject base class for every player state settings asset. It holds speed,
 * acceleration, two rotation speeds and gravity, and the subclasses extend these values.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs
{
    public abstract class MovementStateSettings : ScriptableObject
    {
        [Header("Movement")]
        [field: SerializeField] public float Speed { get; private set; } = 5f;
        [field: SerializeField] public float Acceleration { get; private set; } = 10f;
        [field: SerializeField] public float RotationSpeed { get; private set; } = 100f;
        [field: SerializeField] public float JumpRotationSpeed { get; private set; } = 100f;

        [Header("Gravity")]
        [field: SerializeField] public float Gravity { get; private set; } = -9.81f;
    }
}
