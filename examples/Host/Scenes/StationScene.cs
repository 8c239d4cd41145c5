/*
 * Builds the generation scene. First it builds the room prefabs, once. Then it creates the
 * generator that receives them with the repairables, an installer and scene context around the
 * generator, a physics scene and the exit. Rooms come from one builder that makes a mesh, a
 * trigger bounds box on layer 2 carrying the gravity zone, a floor and a doorway anchor for each
 * listed yaw. Furnishing helpers then fill the start, plain and special rooms. Repairables also
 * uses Mesh, the shared placeholder helper.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Core.Items.RepairableItems;
using Game.Infrastructure.Core.Space;
using Game.Infrastructure.Core.Space.SpaceStation;
using Game.Infrastructure.Core.Space.SpaceStation.Data;
using Game.Infrastructure.Core.Space.SpaceStation.Generation;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Installers;
using Mirror;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// The GenerationTest scene: the station's generator with its room prefabs, the physics stepper
    /// and the exit. Rooms are boxes with the floor at y = 0 and a doorway anchor in the middle of
    /// each open side; each room's bounds are its overlap box (on the dungeon layer) and its gravity zone.
    /// </summary>
    public static class StationScene
    {
        /// <summary>Where the entrance puts a player: in the start room, in front of the exit.</summary>
        public static readonly Vector3 ArrivalPoint = new Vector3(0f, 0f, -2f);

        /// <summary>Ignore Raycast: room bounds never stop the players' interaction and use rays.</summary>
        private const int DungeonLayer = 2;
        /// <summary>
        /// The plain room may hold any of the three machine types.
        /// </summary>
        private static readonly RepairableItemType[] AllTypes = { RepairableItemType.FuseBox, RepairableItemType.Hole, RepairableItemType.Ventilation };
        /// <summary>
        /// One shared cube mesh, made on the first Mesh call.
        /// </summary>
        private static Mesh _cube;
        private static SpaceStationRoom _startRoom, _room, _hallway, _corner, _specialRoom;

        public static void Build()
        {
            // The prefabs must exist before the generator's fields refer to them.
            BuildPrefabs();
            GameObject generatorObject = Networked("Generator", null, Vector3.zero);
            // The dungeon mask is 1 << 2 = 4, which covers only the bounds' layer. The generator
            // has a loop chance of 0.5 and a repairable-room multiplier of 3.
            var generator = Host.Build.Add<SpaceStationGenerator>(generatorObject,
                ("_roomPrefabs", new List<SpaceStationRoom> { _room, _hallway, _corner }),
                ("_repairableItems", Repairables.All),
                ("_loopChance", 0.5f),
                ("_repairableRoomMultiplier", 3),
                ("_startSpaceStationRoomPrefab", _startRoom),
                ("_dungeonCollisionLayer", (LayerMask)(1 << DungeonLayer)),
                ("_specialRoomPrefab", _specialRoom));
            // The installer gets the generator, and the scene context, added on the installer's
            // object named SceneContext, lists that installer.
            var installer = Host.Build.Add<GenerationInstaller>("SceneContext", null, ("_generator", generator));
            Host.Build.Add<SceneContext>(installer.gameObject, ("_installers", new List<MonoInstaller> { installer }));
            Host.Build.Add<Game.Infrastructure.Core.Space.SpaceStation.PhysicsScene>(Networked("PhysicsScene", null, Vector3.zero));

            // The exit is 1.2 wide and 2 tall, centred at y = 1 so it stands on the floor, 0.5 in
            // front of the start room's z = -4 wall. The arrival point at z = -2 is 1.5 in front
            // of it.
            GameObject exit = Mesh("Exit", null, new Vector3(0f, 1f, -3.5f), new Vector3(1.2f, 2f, 0.2f));
            Host.Build.Add<NetworkIdentity>(exit);
            Host.Build.Add<BoxCollider>(exit);
            Transform target = Host.Build.Object("ExitTeleportPoint", exit.transform).transform;
            // Set in world space after parenting, so the point lands on the return point wherever
            // the exit stands.
            target.position = GameScene.StationReturnPoint;
            Host.Build.Add<SpaceStationExit>(exit, ("_teleportPoint", target));
        }

        /// <summary>A placeholder mesh: a unit cube scaled to the size, so its bounds are the box.</summary>
        public static GameObject Mesh(string name, Transform parent, Vector3 position, Vector3 size, bool active = true)
        {
            GameObject mesh = Host.Build.Object(name, parent, active);
            mesh.transform.localPosition = position;
            mesh.transform.localScale = size;
            // The mesh carries only unit bounds centred on zero, so once scaled by size its bounds
            // are the requested box.
            Host.Build.Add<MeshFilter>(mesh).sharedMesh = _cube ??= new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
            Host.Build.Add<MeshRenderer>(mesh).sharedMaterial = ItemAssets.NewMaterial();
            return mesh;
        }

        private static GameObject Networked(string name, Transform parent, Vector3 position)
        {
            GameObject go = Host.Build.Object(name, parent);
            go.transform.localPosition = position;
            Host.Build.Add<NetworkIdentity>(go);
            return go;
        }

        private static Transform Point(string name, Transform parent, Vector3 position)
        {
            Transform point = Host.Build.Object(name, parent).transform;
            point.localPosition = position;
            return point;
        }

        private static void BuildPrefabs()
        {
            // Only the first call builds the rooms; the start room stands in for the whole set.
            if (_startRoom != null)
                return;

            // All five rooms are built in one BuildAsset call, and the true it returns is
            // discarded.
            Engine.BuildAsset(() =>
            {
                // An 8 x 4 x 8 room with doorways at yaw 0, 90 and -90, that is +z, +x and -x. The
                // exit wall at -z has none.
                _startRoom = Room("StartRoom", new Vector3(8f, 4f, 8f), false, 0f, 90f, -90f);
                Repairables.FurnishStartRoom(_startRoom);
                // The hallway is 2 x 3 x 6 with anchors at z = ±3. The corner is 2 x 3 x 2 with
                // anchors at -z and +x.
                _hallway = Room("Hallway", new Vector3(2f, 3f, 6f), true, 0f, 180f);
                _corner = Room("Corner", new Vector3(2f, 3f, 2f), true, 180f, 90f);
                // The plain room is open on all four sides. Its yaw-90 anchor is the one
                // FurnishRoom looks up by name.
                _room = Room("Room", new Vector3(8f, 4f, 8f), false, 0f, 90f, 180f, -90f);
                FurnishRoom(_room);
                // The special room is 6 x 4 x 6 with a single doorway at -z.
                _specialRoom = Room("SpecialRoom", new Vector3(6f, 4f, 6f), false, 180f);
                FurnishSpecialRoom(_specialRoom);
                return true;
            });
        }

        /// <summary>A room: its mesh, bounds, floor and a doorway anchor (a wall until connected) on each given side.</summary>
        private static SpaceStationRoom Room(string name, Vector3 size, bool hallway, params float[] anchorYaws)
        {
            GameObject root = Networked(name, null, Vector3.zero);
            // Half the height up, so the box stands on y = 0.
            Vector3 middle = Vector3.up * size.y / 2f;
            Mesh(name + "Mesh", root.transform, middle, size);

            GameObject bounds = Host.Build.Object("Bounds", root.transform);
            // Layer 2 matches the generator's dungeon mask. As Ignore Raycast, the bounds also
            // stay out of default rays.
            bounds.layer = DungeonLayer;
            var box = Host.Build.Add<BoxCollider>(bounds);
            box.isTrigger = true;
            box.center = middle;
            box.size = size;
            Host.Build.Add<GravityZone>(bounds);
            var floor = Host.Build.Add<BoxCollider>("Floor", root.transform);
            // A floor slab 0.2 thick, lying just below y = 0.
            floor.center = Vector3.down * 0.1f;
            floor.size = new Vector3(size.x, 0.2f, size.z);

            var anchors = new List<SpaceStationRoomAnchor>();

            foreach (float yaw in anchorYaws)
            {
                Quaternion rotation = Quaternion.Euler(0f, yaw, 0f);
                // The anchor goes at the side's midpoint: yaw 90 turns forward to +x and scales it
                // by half the size, giving (4, 0, 0) in an 8 m room. The name keeps the yaw as
                // written, for example Anchor90 or Anchor-90.
                Transform anchor = Point($"Anchor{yaw}", root.transform, Vector3.Scale(rotation * Vector3.forward, size / 2f));
                // Rounding removes floating error from the rotation (a -90 yaw leaves a tiny
                // non-zero z) and y is set to zero. Half sizes here are whole numbers, so rounding
                // moves nothing else.
                anchor.localPosition = new Vector3(Mathf.Round(anchor.localPosition.x), 0f, Mathf.Round(anchor.localPosition.z));
                anchor.localRotation = rotation;
                // The wall object starts active and the door object inactive.
                anchors.Add(Host.Build.Add<SpaceStationRoomAnchor>(anchor.gameObject,
                    ("_wall", Host.Build.Object("Wall", anchor)), ("_door", Host.Build.Object("Door", anchor, false))));
            }

            // The overlap box is the bounds trigger. _randomEnable starts empty, and FurnishRoom
            // replaces it. The room height decides where Lit hangs the lights.
            return Repairables.Lit(Host.Build.Add<SpaceStationRoom>(root, ("IsHallway", hallway), ("_anchors", anchors),
                ("_overlapColliders", new List<BoxCollider> { box }), ("_randomEnable", new List<GameObject>())), size.y);
        }

        /// <summary>
        /// A plain room: repairable and item anchors, two layouts (junk in the crates layout), junk by
        /// the east door while it stays closed, and a decoration with two variants.
        /// </summary>
        private static void FurnishRoom(SpaceStationRoom room)
        {
            Transform t = room.transform;
            GameObject crates = Host.Build.Object("CratesLayout", t);
            // Crates go in the -x/-z corner and barrels at +x/-z, each inside its own layout
            // object, and those layout objects are what _randomEnable lists.
            Mesh("Crates", crates.transform, new Vector3(-3f, 0.5f, -3f), Vector3.one);
            GameObject barrels = Host.Build.Object("BarrelsLayout", t);
            Mesh("Barrels", barrels.transform, new Vector3(3f, 0.5f, -3f), Vector3.one);
            var lootTable = ScriptableObject.CreateInstance<RoomLootTable>();
            // Weights of 30, 20 and 10 for battery, kefir and gum.
            Host.Build.Set(lootTable, "LootEntries", new[] { (item: ItemAssets.Battery, weight: 30), (item: ItemAssets.Kefir, weight: 20), (item: ItemAssets.Gum, weight: 10) }
                .Select(e => new LootEntry { Item = e.item, Weight = e.weight }).ToList());

            JunkAnchorData Junk(string name, Vector3 position, float chance) =>
                new JunkAnchorData { Anchor = Point(name, t, position), SpawnChance = chance };

            Host.Build.Set(room, "_randomEnable", new List<GameObject> { crates, barrels });
            // The crates group is tied to the crates layout, with one anchor on top of the crate
            // at chance 1 and one beside it at 0.5. The door group is tied to the +x anchor, and
            // First throws if no anchor is named Anchor90.
            Host.Build.Set(room, "_junkGroups", new List<JunkSpawnGroup>
            {
                new JunkSpawnGroup { LootTable = lootTable, TiedToDecoration = crates,
                    Anchors = { Junk("CratesJunk0", new Vector3(-3f, 1.5f, -3f), 1f), Junk("CratesJunk1", new Vector3(-2f, 0.5f, -3f), 0.5f) } },
                new JunkSpawnGroup { LootTable = lootTable, TiedToClosedDoor = room.Anchors.First(a => a.name == "Anchor90"),
                    Anchors = { Junk("DoorJunk", new Vector3(3f, 0.5f, 1f), 1f) } }
            });
            Host.Build.Set(room, "_repairableItemTypes", AllTypes.ToList());
            // Repairable anchors sit by the -x wall (x = -3.8) and the +z wall (z = 3.8). Item
            // anchors sit near the centre at a height of 0.5.
            Host.Build.Set(room, "_repairableAnchors", new List<Transform>
                { Point("RepairableAnchor0", t, new Vector3(-3.8f, 1f, 2f)), Point("RepairableAnchor1", t, new Vector3(2f, 1f, 3.8f)) });
            Host.Build.Set(room, "_itemsAnchors", new List<Transform>
                { Point("ItemAnchor0", t, new Vector3(0f, 0.5f, 1f)), Point("ItemAnchor1", t, new Vector3(1f, 0.5f, 0f)) });

            GameObject decoration = Host.Build.Object("Decoration", t);
            // Two lamp variants hang at y = 3.8, under the 4 m ceiling.
            Host.Build.Add<RandomMeshActivator>(decoration, ("_variants", new List<GameObject>
            {
                Mesh("LampA", decoration.transform, new Vector3(0f, 3.8f, 0f), new Vector3(1f, 0.2f, 1f)),
                Mesh("LampB", decoration.transform, new Vector3(0f, 3.8f, 0f), new Vector3(2f, 0.2f, 0.5f))
            }));
        }

        /// <summary>The special room: a shelf that spawns crates (each spawning a canister on top) and a guaranteed hole.</summary>
        private static void FurnishSpecialRoom(SpaceStationRoom room)
        {
            Transform t = room.transform;
            // The canister and the crate are built as their own networked root objects, not under
            // the room, and serve as spawn prefabs.
            GameObject canister = Networked("Canister", null, Vector3.zero);
            Mesh("CanisterMesh", canister.transform, Vector3.zero, new Vector3(0.3f, 0.5f, 0.3f));
            GameObject crate = Networked("Crate", null, Vector3.zero);
            Mesh("CrateMesh", crate.transform, Vector3.up * 0.4f, new Vector3(0.8f, 0.8f, 0.8f));
            // The canister point is at 1.05 because the crate spans 0 to 0.8 and the 0.5 tall
            // canister is centred on its origin, so its bottom rests at 0.8.
            Host.Build.Add<NetworkObjectSpawner>(crate, ("_objectsToSpawn", new List<NetworkSpawnData>
                { new NetworkSpawnData { Prefab = canister, SpawnPoints = { Point("CanisterPoint", crate.transform, new Vector3(0f, 1.05f, 0f)) } } }));

            GameObject shelf = Host.Build.Object("Shelf", t);
            // The shelf has no mesh and spawns a crate at each of two points, at x = ±2 and z = 2.
            Host.Build.Add<NetworkObjectSpawner>(shelf, ("_objectsToSpawn", new List<NetworkSpawnData>
            {
                new NetworkSpawnData { Prefab = crate, SpawnPoints = { Point("CratePoint0", t, new Vector3(-2f, 0f, 2f)), Point("CratePoint1", t, new Vector3(2f, 0f, 2f)) } }
            }));
            // One hole over two anchors at x = ±2.8, near the side walls of this 6 m room.
            Host.Build.Set(room, "_guaranteedGroups", new List<GuaranteedSpawnGroup>
            {
                new GuaranteedSpawnGroup { Prefab = Repairables.Hole, SpawnCount = 1,
                    Anchors = { Point("HoleAnchor0", t, new Vector3(-2.8f, 1f, 0f)), Point("HoleAnchor1", t, new Vector3(2.8f, 1f, 0f)) } }
            });
        }
    }
}
