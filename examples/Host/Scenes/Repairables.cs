/*
 * Defines the station's three repairable machines as lazily built prefabs, together with room
 * lighting and the start room's fixed repairables and junk. Each machine is a networked root with
 * placeholder meshes, audio and a repairable component. Its fields list the items it accepts, each
 * with a hint and a hold time, and the world items it brings into the station. The generator gets
 * the machines through All. FurnishStartRoom places them at fixed anchors through guaranteed
 * groups and scatters items through single-entry loot tables. Shared helpers make roots, colliding
 * meshes, anchor points, speakers and the item lists.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Items.RepairableItems;
using Game.Infrastructure.Core.Items.RepairableItems.FuseBox;
using Game.Infrastructure.Core.Items.RepairableItems.Hole;
using Game.Infrastructure.Core.Items.RepairableItems.Ventilation;
using Game.Infrastructure.Core.Space.SpaceStation.Data;
using Game.Infrastructure.Core.Space.SpaceStation.Generation;
using Game.Infrastructure.Core.Space.SpaceStation.Rooms;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;
using FuseBoxItem = Game.Infrastructure.Core.Items.RepairableItems.FuseBox.FuseBox;
using HoleItem = Game.Infrastructure.Core.Items.RepairableItems.Hole.Hole;
using VentilationItem = Game.Infrastructure.Core.Items.RepairableItems.Ventilation.Ventilation;

namespace Host.Scenes
{
    /// <summary>
    /// The station's repairable machines with the items they bring along, the room lights they
    /// power, and the start room's repair corner (two fuse boxes and a ventilation on the exit's
    /// wall, a hole in the floor, batteries and tools on the floor before them).
    /// </summary>
    public static class Repairables
    {
        /// <summary>
        /// Each machine is built once, on first access to its property.
        /// </summary>
        private static BaseRepairableItem _fuseBox, _hole, _ventilation;

        public static BaseRepairableItem FuseBox => _fuseBox ??= Engine.BuildAsset(CreateFuseBox);
        public static BaseRepairableItem Hole => _hole ??= Engine.BuildAsset(CreateHole);
        public static BaseRepairableItem Ventilation => _ventilation ??= Engine.BuildAsset(CreateVentilation);
        /// <summary>
        /// Returns a new list on each read, in the order fuse box, hole, ventilation, holding the
        /// cached prefabs.
        /// </summary>
        public static List<BaseRepairableItem> All => new() { FuseBox, Hole, Ventilation };

        /// <summary>The room's lights: red emergency lights until a repair powers the room, then white ones.</summary>
        public static SpaceStationRoom Lit(SpaceStationRoom room, float height)
        {
            // Both light plates are 2 x 2 and 0.02 thick, centred 0.02 below the ceiling. In a 4 m
            // room they span y = 3.97 to 3.99.
            Vector3 at = Vector3.up * (height - 0.02f), size = new Vector3(2f, 0.02f, 2f);
            GameObject white = StationScene.Mesh("WhiteLights", room.transform, at, size);
            // The white lights start hidden, so a room shows only its red lights until the
            // lighting controller switches them.
            white.SetActive(false);
            Build.Add<RoomLightingController>(room.gameObject, ("_room", room),
                ("_emergencyRedLights", StationScene.Mesh("RedLights", room.transform, at, size)), ("_standardWhiteLights", white));
            return room;
        }

        /// <summary>
        /// The start room's repairables (guaranteed groups) and junk: four batteries on the floor,
        /// four dropped from overhead (landing costs them charge), a screwdriver and a patch.
        /// </summary>
        public static void FurnishStartRoom(SpaceStationRoom room)
        {
            Transform t = room.transform;

            // SpawnCount equals the number of anchors, so the group asks for one machine per
            // anchor.
            GuaranteedSpawnGroup Group(BaseRepairableItem prefab, params Transform[] anchors) =>
                new GuaranteedSpawnGroup { Prefab = prefab, SpawnCount = anchors.Length, Anchors = anchors.ToList() };

            // A loot table with a single entry, and each anchor at a spawn chance of 1. Every
            // listed x gets that item, at the given height and at z = -0.8.
            JunkSpawnGroup Junk(ItemData item, float height, params float[] xs)
            {
                var table = ScriptableObject.CreateInstance<RoomLootTable>();
                Build.Set(table, "LootEntries", new List<LootEntry> { new LootEntry { Item = item } });
                return new JunkSpawnGroup { LootTable = table, Anchors = xs.Select(x =>
                    new JunkAnchorData { Anchor = Point(item.name + "Spot", t, new Vector3(x, height, -0.8f)), SpawnChance = 1f }).ToList() };
            }

            // In the 8 m start room the walls are at z = ±4. The fuse boxes sit at x = ±1.5 and
            // the ventilation 3 m up on the z = -4 wall, which is also where the exit stands. The
            // hole's anchor is turned -90 degrees about x, which points its local forward up, so
            // the thin hole lies flat on the floor.
            Build.Set(room, "_guaranteedGroups", new List<GuaranteedSpawnGroup>
            {
                Group(FuseBox, Point("FuseBoxAnchor0", t, new Vector3(-1.5f, 1.4f, -3.85f)), Point("FuseBoxAnchor1", t, new Vector3(1.5f, 1.4f, -3.85f))),
                Group(Ventilation, Point("VentilationAnchor", t, new Vector3(0f, 3f, -3.9f))),
                Group(Hole, Point("HoleAnchor", t, new Vector3(0f, 0f, 0.2f), new Vector3(-90f, 0f, 0f)))
            });
            // Floor batteries sit at height 0.15 from x = -1.8 to -0.6 in 0.4 steps. The second
            // four start at 1.2 from x = 0.6 to 1.8. The screwdriver and the patch sit at x = -0.2
            // and 0.2.
            Build.Set(room, "_junkGroups", new List<JunkSpawnGroup>
            {
                Junk(ItemAssets.Battery, 0.15f, -1.8f, -1.4f, -1f, -0.6f),
                Junk(ItemAssets.Battery, 1.2f, 0.6f, 1f, 1.4f, 1.8f),
                Junk(ItemAssets.Screwdriver, 0.15f, -0.2f),
                Junk(ItemAssets.Patch, 0.15f, 0.2f)
            });
        }

        /// <summary>A box taking four batteries behind its panel (the box's collider, which the panel's interaction shares), with five charge lights.</summary>
        private static BaseRepairableItem CreateFuseBox()
        {
            GameObject root = Root("FuseBox");
            Transform t = root.transform;
            // The box is 0.2 deep, so its front face is at z = 0.1. The panel, which has no
            // collider, covers z = 0.10 to 0.12, and the lights sit at z = 0.12.
            Solid("FuseBoxMesh", t, Vector3.zero, new Vector3(0.5f, 0.7f, 0.2f));
            StationScene.Mesh("FuseBoxPanel", t, new Vector3(0f, 0f, 0.11f), new Vector3(0.5f, 0.7f, 0.02f));
            AudioSource audio = Speaker("FuseBoxAudio", t);
            // Accepts a battery with a 1 s hold, brings two batteries into the station and pays
            // 50. The battery points go from x = -0.18 in 0.12 steps: -0.18, -0.06, 0.06 and 0.18.
            var fuseBox = Build.Add<FuseBoxItem>(root, ("Type", RepairableItemType.FuseBox), ("_reward", 50),
                ("_acceptedItems", Accepts(ItemAssets.Battery, "Insert battery", 1f)),
                ("_generationItems", Brings(ItemAssets.Battery, ItemAssets.Battery)), ("_acceptedBatteryData", ItemAssets.Battery),
                ("_batteryPoints", Enumerable.Range(0, 4).Select(i => Point("BatteryPoint" + i, t, new Vector3(-0.18f + 0.12f * i, -0.1f, 0f))).ToList()),
                ("_audioSource", audio), ("_jingleAudioClips", new[] { 1, 2, 3 }.Select(i => ItemAssets.Clip("FuseJingle" + i)).ToList()),
                ("_loseAudioClip", ItemAssets.Clip("FuseLose")), ("_jingleAudioClip", ItemAssets.Clip("FuseWin")),
                ("_insertBatteryAudioClip", ItemAssets.Clip("FuseInsert")));
            // The door is created after the fuse box and assigned to it. Its NetworkAnimator wraps
            // an Animator on the same root.
            Build.Set(fuseBox, "_door", Build.Add<FuseBoxDoor>(root, ("_audioSource", audio),
                ("_animator", Build.Add<NetworkAnimator>(root, ("animator", Build.Add<Animator>(root)))),
                ("_openDoorAudioClip", ItemAssets.Clip("PanelOpen")), ("_closeDoorAudioClip", ItemAssets.Clip("PanelClose"))));

            HDRColor Hdr(Color color) => new HDRColor { Color = color };
            // Five charge lights from x = -0.2 to 0.2 in 0.1 steps. Thresholds of 30, 70 and 100
            // map to red, yellow and green.
            Build.Add<FuseBoxVisuals>(root, ("_fuseBox", fuseBox),
                ("_chargeMeshes", Enumerable.Range(0, 5).Select(i => StationScene.Mesh("FuseLight" + i, t,
                    new Vector3(-0.2f + 0.1f * i, 0.3f, 0.12f), Vector3.one * 0.06f).GetComponent<MeshRenderer>()).ToList()),
                ("_colorByLessCharge", new List<SerializedPair<int, HDRColor>> { new(30, Hdr(Color.red)), new(70, Hdr(new Color(1f, 0.9f, 0f))), new(100, Hdr(Color.green)) }));
            return fuseBox;
        }

        /// <summary>A hole hissing until patched, the patch shown while it is applied, and a repair point at its edge.</summary>
        private static BaseRepairableItem CreateHole()
        {
            GameObject root = Root("Hole");
            Transform t = root.transform;
            GameObject patch = StationScene.Mesh("PatchMesh", t, new Vector3(0f, 0f, 0.06f), new Vector3(1.1f, 0.7f, 0.02f));
            // The patch mesh sits 0.06 in front of the hole and starts hidden. It is the visual
            // listed for the Patch item.
            patch.SetActive(false);
            // Accepts a patch with a 1 s hold, brings one patch and pays 30. The hiss source
            // loops.
            var hole = Build.Add<HoleItem>(root, ("Type", RepairableItemType.Hole), ("_reward", 30),
                ("_acceptedItems", Accepts(ItemAssets.Patch, "Patch", 1f)), ("_generationItems", Brings(ItemAssets.Patch)),
                ("_holeVisual", Solid("HoleMesh", t, Vector3.zero, new Vector3(1f, 0.6f, 0.1f))),
                ("_audioSource", Build.Add<AudioSource>(root, ("_clip", ItemAssets.Clip("HoleHiss")), ("_loop", true))),
                ("_patchVisuals", new List<PatchVisual> { new PatchVisual { ItemData = ItemAssets.Patch, VisualPrefab = patch } }));
            // The edge is 0.4 wide at x = 0.75, so it spans 0.55 to 0.95, just past the hole's
            // edge at 0.5. It names the hole as its main repairable and accepts the same patch.
            Build.Add<RepairPoint>(Solid("HoleEdge", t, new Vector3(0.75f, 0f, 0f), new Vector3(0.4f, 0.4f, 0.1f)),
                ("_mainRepairable", hole), ("_acceptedItems", Accepts(ItemAssets.Patch, "Patch", 1f)));
            return hole;
        }

        /// <summary>A ventilation grille held by two screws (spawned at its anchors) and a progress screen.</summary>
        private static BaseRepairableItem CreateVentilation()
        {
            GameObject root = Root("Ventilation");
            Transform t = root.transform;
            StationScene.Mesh("VentilationMesh", t, Vector3.zero, new Vector3(1f, 0.6f, 0.1f));
            GameObject screen = StationScene.Mesh("VentilationScreen", t, new Vector3(0f, 0.22f, 0.06f), new Vector3(0.3f, 0.08f, 0.02f));
            // Accepts nothing directly, brings a screwdriver and pays 70. The screw anchors at x =
            // ±0.35 are turned 90 degrees about x, which points a screw's local y out of the
            // grille's front, towards +z.
            var ventilation = Build.Add<VentilationItem>(root, ("Type", RepairableItemType.Ventilation), ("_reward", 70),
                ("_acceptedItems", new AcceptedItemConfig[0]), ("_generationItems", Brings(ItemAssets.Screwdriver)),
                ("_screwPrefab", Engine.BuildAsset(CreateScrew)), ("_screwAnchors", new List<Transform>
                {
                    Point("ScrewAnchor0", t, new Vector3(-0.35f, 0f, 0.05f), new Vector3(90f, 0f, 0f)),
                    Point("ScrewAnchor1", t, new Vector3(0.35f, 0f, 0.05f), new Vector3(90f, 0f, 0f))
                }));
            // Progress is written to the screen's material property named _Progress.
            Build.Add<VentilationVisuals>(root, ("_ventilation", ventilation), ("_mainScreenRenderer", screen.GetComponent<MeshRenderer>()),
                ("_progressPropertyName", "_Progress"), ("_animator", Build.Add<Animator>(root)));
            return ventilation;
        }

        /// <summary>A screw along its local y: its head sinks in as it turns, its screen goes off a second after it is tight.</summary>
        private static VentilationScrew CreateScrew()
        {
            GameObject root = Root("VentilationScrew");
            // A 0.12 cube collider of the screw's own.
            Build.Add<BoxCollider>(root).size = Vector3.one * 0.12f;
            // The head starts 0.06 along y, and its end position given to the visuals is zero.
            Transform head = StationScene.Mesh("ScrewHead", root.transform, new Vector3(0f, 0.06f, 0f), new Vector3(0.08f, 0.04f, 0.08f)).transform;
            GameObject screen = StationScene.Mesh("ScrewScreen", root.transform, new Vector3(0f, 0f, 0.09f), new Vector3(0.1f, 0.01f, 0.02f));
            // Tightening uses the screwdriver with a hold time of 0, and the screw brings no
            // items.
            var screw = Build.Add<VentilationScrew>(root, ("Type", RepairableItemType.Ventilation),
                ("_acceptedItems", Accepts(ItemAssets.Screwdriver, "Tighten", 0f)), ("_generationItems", new List<NetworkIdentity>()));
            Build.Add<VentilationScrewVisuals>(root, ("_screw", screw), ("_meshTransform", head), ("_startLocalPos", head.localPosition),
                ("_endLocalPos", Vector3.zero), ("_screenRenderer", screen.GetComponent<MeshRenderer>()),
                ("_progressPropertyName", "_Progress"), ("_objectToDisable", screen));
            return screw;
        }

        private static GameObject Root(string name)
        {
            GameObject root = Build.Object(name);
            // Every machine root, the screw included, gets a NetworkIdentity.
            Build.Add<NetworkIdentity>(root);
            return root;
        }

        private static GameObject Solid(string name, Transform parent, Vector3 position, Vector3 size)
        {
            GameObject mesh = StationScene.Mesh(name, parent, position, size);
            // Adds a box collider to the placeholder mesh. Plain StationScene.Mesh objects, such
            // as the fuse box panel and its lights, have none.
            Build.Add<BoxCollider>(mesh);
            return mesh;
        }

        private static Transform Point(string name, Transform parent, Vector3 position, Vector3 euler = default)
        {
            Transform point = Build.Object(name, parent).transform;
            point.localPosition = position;
            // The Euler angles default to zero, so a point made without them keeps its parent's
            // orientation.
            point.localRotation = Quaternion.Euler(euler);
            return point;
        }

        /// <summary>
        /// Not played on awake, so the speaker stays silent until a clip is played on it.
        /// </summary>
        private static AudioSource Speaker(string name, Transform parent) => Build.Add<AudioSource>(name, parent, ("_playOnAwake", false));

        private static AcceptedItemConfig[] Accepts(ItemData item, string hint, float holdTime) =>
            new[] { new AcceptedItemConfig { AcceptedItem = item, UseHint = hint, HoldTime = holdTime } };

        private static List<NetworkIdentity> Brings(params ItemData[] items) =>
            items.Select(i => i.WorldItemPrefab.GetComponent<NetworkIdentity>()).ToList();
    }
}
