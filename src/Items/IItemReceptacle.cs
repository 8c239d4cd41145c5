/*
 * Contract for slots that check an item id and state bytes before inserting an instance.
 */
using UnityEngine;

namespace Game.Infrastructure.Core.Items
{
    public interface IItemReceptacle
    {
        bool CanAcceptItem(int itemId, byte[] state);
        bool TryInsertItem(GameObject itemInstance, byte[] state);
    }
}
