/*
 * Repairable station item kinds: fuse box, hole and ventilation.
 */
namespace Game.Infrastructure.Core.Items.RepairableItems
{
    public enum RepairableItemType
    {
        FuseBox,
        Hole,
        Ventilation
    }
}
