/*
 * Item state that records whether the item has been consumed, stored with the other item state
 * data.
 */
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using System;

namespace Game.Infrastructure.Core.Interactions.World
{
    [Serializable]
    public class ConsumableData : ItemStateData
    {
        public bool IsConsumed;
    }
}
