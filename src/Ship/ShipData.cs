/*
 * Serializable JSON root holding the ship's saved cargo items.
 */
using System;
using System.Collections.Generic;

namespace Game.Infrastructure.Core.Ship
{
    [Serializable]
    public class ShipData
    {
        public List<SaveItemData> Items = new();
    }
}
