/*
 * One inventory slot: an item id plus state bytes; id zero means empty.
 */
namespace Game.Infrastructure.Core.Player.Inventory
{
    [System.Serializable]
    public struct ItemSlot
    {
        public int Id;
        public byte[] State;
        public bool IsEmpty => Id == 0;
    }
}
