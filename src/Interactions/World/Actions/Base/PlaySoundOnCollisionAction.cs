/*
 * Two actions that trigger a sound RPC on the item and return its state unchanged. The collision
 * action scales volume with impact speed, and the interaction action plays its sound at full
 * volume.
 */
using System;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Base
{
    [Serializable]
    public class PlaySoundOnCollisionAction : ItemCollideAction
    {
        [SerializeField] private float _minCollisionVelocity = 1f;
        [SerializeField] private float _maxCollisionVelocity = 10f;
        [SerializeField, Range(0, 1)] private float _minVolume = 0.1f;
        [SerializeField] private string _soundName;

        public override byte[] OnCollisionEnterHandler(Collision collision, WorldItem item)
        {
            float magnitude = collision.relativeVelocity.magnitude;

            if (magnitude < _minCollisionVelocity) return item.State;

            // InverseLerp maps the speed onto 0..1 across the min–max range and clamps the result
            // itself; for example, speed 5.5 with the defaults 1 and 10 gives 0.5.
            float volumeScale = Mathf.InverseLerp(_minCollisionVelocity, _maxCollisionVelocity, magnitude);
            // Soft hits are raised to at least _minVolume; for example, speed 1.5 gives about
            // 0.056, which is lifted to 0.1.
            volumeScale = Mathf.Clamp(volumeScale, _minVolume, 1f);

            int soundHash = Animator.StringToHash(_soundName);
            item.RpcPlaySound(soundHash, volumeScale);

            return item.State;
        }
    }

    [Serializable]
    public class PlaySoundOnInteractAction : ItemInteractAction
    {
        [SerializeField] private string _pickupSoundName;

        public override byte[] OnInteractHandler(Game.Infrastructure.Core.Player.SteamPlayer player, WorldItem item)
        {
            int soundHash = Animator.StringToHash(_pickupSoundName);
            item.RpcPlaySound(soundHash, 1f);

            return item.State;
        }
    }
}
