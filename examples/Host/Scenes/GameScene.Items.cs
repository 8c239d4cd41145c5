/*
 * Lays out the game scene's interactive objects and the on-screen views that show item state.
 * BuildItems places the seven items in a row and builds the wall, locker, charging pedestal and
 * wheel. The locker, pedestal and wheel each get a NetworkIdentity before their behaviour. It then
 * calls BuildItemViews, which hangs the hotbar and the hint, progress and throw views on the
 * shared Canvas. The generic helpers build a view object with a container and its content, and
 * hand both to the view component by field name.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Interactions.InteractableItems;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Items.Charging;
using Game.Infrastructure.Core.UI.Player;
using Game.Infrastructure.Core.UI.Player.Inventory;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// What the players handle: the items lying north of the ship, out of its hull, a locker, the
    /// charging wheel with its pedestal, a wall to throw things at, and the item views.
    /// </summary>
    public static partial class GameScene
    {
        static partial void BuildItems()
        {
            Transform items = Host.Build.Object("Items").transform;
            ItemData[] placed = { ItemAssets.Battery, ItemAssets.Kefir, ItemAssets.Scanner, ItemAssets.Gum, ItemAssets.Patch,
                ItemAssets.Screwdriver, ItemAssets.GravityGun };

            // Items go half a metre apart along x at z 6.5, from the first at x 0 to the seventh
            // at x 3.
            for (int i = 0; i < placed.Length; i++)
                ItemAssets.Place(placed[i], new Vector3(i * 0.5f, 0f, 6.5f), items);

            ItemsBox("Wall", items, new Vector3(2.5f, 1.5f, 0f), new Vector3(0.2f, 3f, 4f));

            // The Animator and AudioSource are added to the locker inside the argument list, so
            // they exist before the Locker component that receives them is added.
            GameObject locker = ItemsBox("Locker", items, new Vector3(-3f, 1f, 0f), new Vector3(0.6f, 2f, 0.8f));
            Host.Build.Add<NetworkIdentity>(locker);
            Host.Build.Add<Locker>(locker, ("_holdTime", 0.5f), ("_animator", Host.Build.Add<Animator>(locker)),
                ("_audioSource", Host.Build.Add<AudioSource>(locker, ("_playOnAwake", false))),
                ("_openAudioClip", ItemAssets.Clip("locker_open")), ("_closeAudioClip", ItemAssets.Clip("locker_close")));

            GameObject pedestal = ItemsBox("ChargingPedestal", items, new Vector3(-0.5f, 0.5f, -2.5f), new Vector3(0.5f, 1f, 0.5f));
            Host.Build.Add<NetworkIdentity>(pedestal);
            // The battery slot point sits 0.6 above the pedestal's pivot. The accepted battery
            // data is the same Battery asset placed in the row.
            Transform slot = Host.Build.Object("BatterySlot", pedestal.transform).transform;
            slot.localPosition = new Vector3(0f, 0.6f, 0f);
            var charger = Host.Build.Add<ChargingPedestal>(pedestal, ("_batterySlotPoint", slot), ("_acceptedBatteryData", ItemAssets.Battery));

            GameObject wheel = ItemsBox("ChargingWheel", items, new Vector3(1.2f, 1f, -2.5f), new Vector3(0.3f, 2f, 1.6f));
            Host.Build.Add<NetworkIdentity>(wheel);
            Transform mount = Host.Build.Object("WheelMountPoint", wheel.transform).transform;
            mount.localPosition = new Vector3(-0.6f, -1f, 0f);
            // The wheel is tied to this pedestal through charger, so the pedestal must be built
            // first. The mount point sits 0.6 toward the wheel's -x side and 1 below its pivot.
            Host.Build.Add<ChargingWheel>(wheel, ("_pedestal", charger), ("_playerMountPoint", mount));

            BuildItemViews();
        }

        private static GameObject ItemsBox(string name, Transform parent, Vector3 position, Vector3 size)
        {
            GameObject box = ItemAssets.Box(name, parent, size);
            box.transform.localPosition = position;
            return box;
        }

        /// <summary>The hotbar, the interaction hint and hold bar, the use hint and progress, and the throw bar.</summary>
        private static void BuildItemViews()
        {
            Transform inventory = Host.Build.Object("Inventory", Canvas).transform;
            var slots = new List<InventorySlotView>();

            // Slots are numbered 1 to 4 in their names and added to the list in that order, which
            // is the order InventoryView receives them in.
            for (int i = 1; i <= 4; i++)
            {
                Transform slot = Host.Build.Object("Slot" + i, inventory).transform;
                slots.Add(Host.Build.Add<InventorySlotView>(slot.gameObject, ("_icon", Host.Build.Add<Image>($"Slot{i}Icon", slot)),
                    ("_selectHover", Host.Build.Add<Image>($"Slot{i}Selected", slot))));
            }

            // InventoryView gets the same item database that the screen dump uses to name each
            // slot's item.
            Host.Build.Add<InventoryView>(inventory.gameObject, ("_itemsDatabase", ItemAssets.Database), ("_slots", slots));

            ItemsHintView<InteractionHintView>("InteractionHint");
            ItemsBarView<InteractionView>("InteractionProgress");
            ItemsHintView<ItemUsageHintView>("UseHint");
            ItemsBarView<ItemUsageView>("UseProgress");

            Transform throwView = Host.Build.Object("ThrowView", Canvas).transform;
            Host.Build.Add<ThrowItemView>(throwView.gameObject, ("_throwBar", Host.Build.Add<Image>("ThrowBar", throwView)));
        }

        /// <summary>A hint text in its box, which the view shows only while there is a hint.</summary>
        private static void ItemsHintView<T>(string name) where T : Component
        {
            Transform view = Host.Build.Object(name + "View", Canvas).transform;
            // The hint box starts inactive and gets a RectTransform added explicitly, since it is
            // handed to the view as that type.
            var box = Host.Build.Object(name + "Box", view, false).AddComponent<RectTransform>();
            Host.Build.Add<T>(view.gameObject, ("_hintContainer", box), ("_hintText", Host.Build.Text(name, box)));
        }

        /// <summary>A progress bar, which the view shows only while there is progress.</summary>
        private static void ItemsBarView<T>(string name) where T : Component
        {
            Transform view = Host.Build.Object(name + "View", Canvas).transform;
            // The bar object itself is the view's container, and the fill Image is its child.
            GameObject bar = Host.Build.Object(name, view);
            Host.Build.Add<T>(view.gameObject, ("_progressContainer", bar), ("_progressFillImage", Host.Build.Add<Image>(name + "Fill", bar.transform)));
        }
    }
}
