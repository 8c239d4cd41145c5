/*
 * Collision action that, on impacts at or above the speed threshold, removes a fixed amount of
 * battery charge without going below zero. It then plays a discharge sound and returns the new
 * serialized state instead of the old one.
 */
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using System;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Battery
{
    /// <summary>
    /// This action plays a sound and decreases the battery charge if the battery is not empty.
    /// </summary>
    [Serializable]
    public class DamageBatteryOnCollisionAction : ItemCollideAction
    {
        [SerializeField] private string _dischargeSoundName = "discharge";
        [SerializeField] private float _decreaseAmount = 15;
        [SerializeField] private float _minCollisionVelocity = 3f;
        
        public override byte[] OnCollisionEnterHandler(Collision collision, WorldItem item)
        {
            if (collision.relativeVelocity.magnitude < _minCollisionVelocity) 
                return item.State; 
            
            var data = ItemStateData.Deserialize<Battery.BatteryData>(item.State);
            
            // An empty battery stays silent and keeps its state unchanged.
            if (data.Charge <= 0f)
                return item.State;
            
            // Example: a charge of 10 with the default decrease of 15 becomes 0, not -5.
            data.Charge = Math.Max(data.Charge - _decreaseAmount, 0f);
            
            int soundId = Animator.StringToHash(_dischargeSoundName);
            item.RpcPlaySound(soundId, 1f);
            
            return data.Serialize();
        }
    }
}
