/*
 * Defines a creatable asset that adds no fields and exposes only the inherited movement and
 * gravity defaults.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs
{
    [CreateAssetMenu(fileName = "RunningStateSettings", menuName = "Configs/Player States/Running State")]
    public class RunningStateSettings : MovementStateSettings
    {
    }
}
