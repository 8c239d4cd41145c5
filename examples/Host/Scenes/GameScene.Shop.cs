/*
 * Builds the ship's shop: a networked printer box, a visual showing the first catalogue entry, a
 * networked terminal with its UI, and three hold-to-press buttons. The printer box gets a spawn
 * point, a door Animator and a print sound. The terminal is handed that printer and the whole
 * catalogue. The terminal UI shows an entry's icon, name and cost. The catalogue is built once and
 * cached, so the printer visual and the terminal share one list and one first entry.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Items.ShipItems;
using Game.Infrastructure.Core.Items.ShipItems.Printer;
using Game.Infrastructure.Core.Shop;
using Game.Infrastructure.Core.Shop.Configs;
using Game.Infrastructure.Core.UI.Ship;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The shop, left of the lever: the terminal's screen, its three buttons in reach of the spawn,
    /// and the 3D printer under its tarpaulin, which prints in front of its door.
    /// </summary>
    public static partial class GameScene
    {
        /// <summary>
        /// Filled on the first ShopCatalog call and kept after that, so a second Build of the scene
        /// reuses the same list and its assets.
        /// </summary>
        private static List<ShopItemConfig> _catalog;

        static partial void BuildShop()
        {
            // A box of height 1.2 centred at y 0.6, so its base rests on y 0.
            GameObject printerObject = ShopPart("Printer", new Vector3(-3f, 0.6f, 1f), new Vector3(1f, 1.2f, 1f));
            Transform spawn = Host.Build.Object("PrinterSpawnPoint", printerObject.transform).transform;
            // Set in the printer's local space. With an unrotated, unscaled printer the spawn
            // lands at (-3 + 0.7, 0.6 - 0.4, 1) = (-2.3, 0.2, 1), just in front of the box.
            spawn.localPosition = new Vector3(0.7f, -0.4f, 0f);
            // The door Animator sits on its own child. The AudioSource does not play on awake and
            // holds the print clip.
            var printer = Host.Build.Add<Ship3DPrinter>(printerObject, ("_spawnPoint", spawn),
                ("_doorAnimator", Host.Build.Add<Animator>("PrinterDoor", printerObject.transform)),
                ("_audioSource", Host.Build.Add<AudioSource>(printerObject, ("_playOnAwake", false), ("_clip", Clip("Print")))));
            // Entry 0 of the catalogue is the printer unlock, so the visual is tied to the
            // printer's own unlock. The tarpaulin is a plain child object.
            Host.Build.Add<PrinterVisual>("PrinterModel", printerObject.transform, ("_unlockableItem", ShopCatalog()[0]),
                ("_tarpaulin", Host.Build.Object("PrinterTarpaulin", printerObject.transform)));

            GameObject terminal = Host.Build.Object("ShopTerminal");
            terminal.transform.position = new Vector3(-2.3f, 1.6f, 2.3f);
            Host.Build.Add<NetworkIdentity>(terminal);
            // The printer and the catalogue come from the same objects the visual above uses.
            var shop = Host.Build.Add<ShopTerminal>(terminal, ("_printer", printer), ("_catalog", ShopCatalog()));
            Host.Build.Add<ShopTerminalUI>(terminal, ("_terminal", shop),
                ("_itemIcon", Host.Build.Add<Image>("ShopItemIcon", terminal.transform)),
                ("_itemNameText", Host.Build.Text("ShopItemName", terminal.transform)),
                ("_itemCostText", Host.Build.Text("ShopItemCost", terminal.transform)));

            (string name, ShopButtonType type, Vector3 at)[] buttons =
            {
                ("ShopPrevious", ShopButtonType.Previous, new Vector3(-2.2f, 1.1f, 1.6f)),
                ("ShopBuy", ShopButtonType.Buy, new Vector3(-1.9f, 1.1f, 1.9f)),
                ("ShopNext", ShopButtonType.Next, new Vector3(-1.6f, 1.1f, 2.2f))
            };

            // Each button is a 0.2 cube with a collider and a NetworkIdentity, held for 0.3 to
            // press. The positions step 0.3 in x and z, from Previous through Buy to Next.
            foreach ((string name, ShopButtonType type, Vector3 at) in buttons)
                Host.Build.Add<ShopTerminalButton>(ShopPart(name, at, Vector3.one * 0.2f), ("HoldTime", 0.3f), ("_buttonType", type));
        }

        /// <summary>The catalogue: the printer and shredder unlocks, then what the printer makes.</summary>
        private static List<ShopItemConfig> ShopCatalog() => _catalog ??= new List<ShopItemConfig> { Unlock("Printer", 2), ShredderUnlock }
            .Concat(new[] { (data: ItemAssets.Battery, cost: 1), (data: ItemAssets.Kefir, cost: 1), (data: ItemAssets.Scanner, cost: 2) }.Select(e => WorldItem(e.data, e.cost)))
            .ToList();

        /// <summary>
        /// Builds one catalogue entry at runtime as a ShopWorldItem asset, named after its item,
        /// with the item data and cost written into its fields by name.
        /// </summary>
        private static ShopItemConfig WorldItem(ItemData data, int cost)
        {
            var item = ScriptableObject.CreateInstance<ShopWorldItem>();
            item.name = data.name;
            Host.Build.Set(item, "_itemData", data);
            Host.Build.Set(item, "Cost", cost);
            return item;
        }

        private static GameObject ShopPart(string name, Vector3 position, Vector3 size)
        {
            // ItemAssets.Box with no parent and its collider on, sized like the visible part.
            GameObject part = ItemAssets.Box(name, null, size);
            part.transform.position = position;
            // Every shop part, printer and buttons alike, gets a NetworkIdentity.
            Host.Build.Add<NetworkIdentity>(part);
            return part;
        }
    }
}
