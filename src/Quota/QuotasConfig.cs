/*
 * A designer-editable asset that holds the quota rules. GetQuota adds FirstQuota to the curve
 * values at 0 through number-1, with each value truncated to an int. For example, FirstQuota 100
 * with a curve that is flat at 50.7 and number 2 gives 100+50+50=200. A number of 0 or less
 * returns FirstQuota.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Quota
{
    [CreateAssetMenu(fileName = "QuotaConfig", menuName = "Configs/Quota/QuotasConfig")]
    public class QuotasConfig : ScriptableObject
    {
        [field: SerializeField] public int FirstQuota { get; private set; }
        [field: SerializeField] public int Days { get; private set; }
        [field: SerializeField] public float DepositLoseDelay { get; private set; }
        [field: SerializeField] public float AfterDeathDelay { get; private set; }
        [field: SerializeField] public AnimationCurve MultiplierProgression { get; private set; }

        [field: SerializeField] public int DollarsPerTicket { get; private set; } = 50;

        public int GetQuota(int number)
        {
            var quota = FirstQuota;
            for (var i = 0; i < number; i++)
            {
                quota += (int)MultiplierProgression.Evaluate(i);
            }

            return quota;
        }
    }
}
