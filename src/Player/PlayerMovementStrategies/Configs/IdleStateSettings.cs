/*
 * Defines a creatable asset with no extra values of its own, so it carries only the inherited
 * movement and gravity defaults.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs
{
    [CreateAssetMenu(fileName = "IdleStateSettings", menuName = "Configs/Player States/Idle State")]
    public class IdleStateSettings : MovementStateSettings
    {
    }
}
