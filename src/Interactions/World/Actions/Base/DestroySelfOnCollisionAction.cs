/*
 * Server-side collision action that destroys the item across the network when the impact speed
 * reaches the threshold, and otherwise leaves it alone.
 */
using System;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Mirror;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions.Base
{
    [Serializable]
    public class DestroySelfOnCollisionAction : ItemCollideAction
    {
        [SerializeField] private float _minCollisionVelocity = 3f;

        public override byte[] OnCollisionEnterHandler(Collision collision, WorldItem item)
        {
            // The comparison is >=, so a hit at exactly 3 units/s also destroys the item.
            if (collision.relativeVelocity.magnitude >= _minCollisionVelocity)
            {
                NetworkServer.Destroy(item.gameObject);
            }

            // The state is returned unchanged in both cases.
            return item.State;
        }
    }
}
