/*
 * Base type for actions that run when a world item collides, each returning new item state bytes.
 */
using System;
using UnityEngine;

namespace Game.Infrastructure.Core.Interactions.World.Actions
{
    [Serializable]
    public abstract class ItemCollideAction
    {
        public abstract byte[] OnCollisionEnterHandler(Collision collision, WorldItem item);
    }
}
