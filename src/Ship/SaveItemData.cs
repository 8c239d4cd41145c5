/*
 * Serializable record pairing an integer Id with a raw byte payload.
 */
using System;

namespace Game.Infrastructure.Core.Ship
{
    [Serializable]
    public class SaveItemData
    {
        public int Id;
        public byte[] Data;
    }
}
