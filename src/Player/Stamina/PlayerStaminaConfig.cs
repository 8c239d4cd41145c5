/*
 * Editable asset holding the stamina limits, rates and costs that PlayerStamina reads.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Player.Stamina
{
    [CreateAssetMenu(fileName = "PlayerStaminaConfig", menuName = "Configs/Player/Stamina Config")]
    public class PlayerStaminaConfig : ScriptableObject
    {
        [field: SerializeField] public float MaxStamina { get; private set; } = 100f;
        /// <summary>
        /// Drain and regen rates are per second; PlayerStamina multiplies them by Time.deltaTime.
        /// </summary>
        [field: SerializeField] public float DrainRate { get; private set; } = 25f;
        [field: SerializeField] public float RegenRate { get; private set; } = 15f;
        [field: SerializeField] public float RegenDelay { get; private set; } = 1f;
        [field: SerializeField] public float MinStaminaToRun { get; private set; } = 15f;

        [field: SerializeField] public float JumpCost { get; private set; } = 20f;
    }
}
