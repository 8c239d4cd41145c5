/*
 * Builds the item assets lazily: seven ItemData assets, a shared sound config and the database
 * that lists them. The first read of Database creates everything, and the item properties and Item
 * look entries up by asset name. Data sets up what every item shares: icon, hand controllers, FPP,
 * TPP and world prefabs, and the pick-up sound. Each item's model delegate then builds its
 * visuals, and WorldPrefab wraps one into a networked physics object. CreateDatabase must create
 * the sound config before any Data call, since Data stores it on each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Interactions.World.Actions;
using Game.Infrastructure.Core.Interactions.World.Actions.Base;
using Game.Infrastructure.Core.Interactions.World.Actions.Base.UseActions;
using Game.Infrastructure.Core.Interactions.World.Actions.Battery;
using Game.Infrastructure.Core.Interactions.World.Actions.GravityGun;
using Game.Infrastructure.Core.Interactions.World.Actions.Gum;
using Game.Infrastructure.Core.Interactions.World.Actions.Kefir;
using Game.Infrastructure.Core.Interactions.World.Actions.Scanner;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>The item assets: the database every part reads, and each item's data and prefabs.</summary>
    public static class ItemAssets
    {
        private static ItemsDatabase _database;
        /// <summary>
        /// Null until CreateDatabase runs. Data reads it, so it has to be set first.
        /// </summary>
        private static ItemAudioConfig _sounds;

        /// <summary>
        /// The first access builds all items. Later accesses return the cached database.
        /// </summary>
        public static ItemsDatabase Database => _database ??= CreateDatabase();

        /// <summary>
        /// Each read searches the database again. Nothing per item is cached.
        /// </summary>
        public static ItemData Battery => Item("Battery");
        public static ItemData Kefir => Item("Kefir");
        public static ItemData Scanner => Item("Scanner");
        public static ItemData Gum => Item("Gum");
        public static ItemData Patch => Item("Patch");
        public static ItemData Screwdriver => Item("Screwdriver");
        public static ItemData GravityGun => Item("GravityGun");

        /// <summary>
        /// Matches the asset name set in Data. First throws InvalidOperationException when no item
        /// has the name.
        /// </summary>
        public static ItemData Item(string name) => Database.Items.First(i => i.name == name);

        /// <summary>An instance of the item's world prefab in the scene being built, resting on the ground at the given point.</summary>
        public static WorldItem Place(ItemData data, Vector3 ground, Transform parent = null)
        {
            // Raises the spawn point by half the model's collider height so its bottom sits on the
            // ground. For the battery (height 0.2) that is 0.1 above ground.
            Vector3 position = ground + Vector3.up * data.WorldItemPrefab.Visuals.GetComponent<BoxCollider>().size.y / 2f;
            WorldItem item = UnityEngine.Object.Instantiate(data.WorldItemPrefab, position, Quaternion.identity, parent);
            // Renaming drops the "(Clone)" suffix Unity adds to instantiated objects.
            item.name = data.name;
            return item;
        }

        public static Material NewMaterial() => new Material(Shader.Find("Standard"));

        /// <summary>
        /// A mono clip of 22050 samples at 44100 Hz, half a second long, not streamed.
        /// </summary>
        public static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);

        /// <summary>An object with a renderer, and optionally a box collider of the given size.</summary>
        public static GameObject Box(string name, Transform parent, Vector3 size, bool collider = true)
        {
            GameObject box = Host.Build.Object(name, parent);
            // Each box gets a new material of its own, not a shared one.
            Host.Build.Add<MeshRenderer>(box).sharedMaterial = NewMaterial();

            // Inner parts such as liquid, beam or gum states pass false, so only the outer model
            // box has a collider.
            if (collider)
                Host.Build.Add<BoxCollider>(box).size = size;

            return box;
        }

        /// <summary>
        /// Sets each named field on target in order through Host.Build.Set, then returns target so
        /// it can be built inline.
        /// </summary>
        private static T With<T>(T target, params (string field, object value)[] fields)
        {
            foreach ((string field, object value) in fields)
                Host.Build.Set(target, field, value);

            return target;
        }

        private static ItemsDatabase CreateDatabase()
        {
            // Created before any item because Data puts this config on each item's AudioConfig.
            _sounds = ScriptableObject.CreateInstance<ItemAudioConfig>();
            _sounds.name = "ItemSounds";
            Host.Build.Set(_sounds, "_sounds", new[] { "pickup", "impact", "discharge", "stick" }
                .Select(s => new ItemAudioConfig.SoundEntry { Name = s, Clip = Clip(s) }).ToArray());

            // A local function, so each item gets its own collision sound action and not one
            // shared instance.
            ItemCollideAction Impact() => With(new PlaySoundOnCollisionAction(), ("_soundName", "impact"));

            // The arguments give the initial state, use hint, use hold time, whether a target is
            // needed, and the model builder.
            ItemData battery = Data("Battery", new BatteryData(), "Insert battery", 1f, false, BatteryModel);
            // Refers to the battery's own world prefab, which Data has already built, so inserting
            // a battery places that prefab.
            battery.UseActions.Add(With(new InsertItemUseAction(), ("_worldPrefab", battery.WorldItemPrefab.gameObject)));
            battery.CollideActions.AddRange(new[] { new DamageBatteryOnCollisionAction(), Impact() });

            ItemData kefir = Data("Kefir", new ConsumableData(), "Drink", 1.5f, false, KefirModel);
            kefir.UseActions.Add(new ConsumeItemUseAction());
            // Both the splash and the self-destroy need a collision speed of at least 8, and the
            // splash is listed first.
            kefir.CollideActions.AddRange(new[]
            {
                Impact(),
                With(new SpawnPrefabOnCollisionAction(), ("_minCollisionVelocity", 8f), ("_prefab", SplashPrefab())),
                With(new DestroySelfOnCollisionAction(), ("_minCollisionVelocity", 8f))
            });

            ItemData scanner = Data("Scanner", new ScannerData(), "Scan", 1f, false, ScannerModel);
            scanner.UseActions.Add(new ScanTargetUseAction());
            scanner.CollideActions.Add(Impact());

            // No use action and no hold time. The stick sound stands in for the impact sound.
            ItemData gum = Data("Gum", new GumData(), "", 0f, false, GumModel);
            gum.CollideActions.Add(new GumStickOnCollisionAction());
            gum.CollideActions.Add(With(new PlaySoundOnCollisionAction(), ("_soundName", "stick")));
            // Before the pick-up sound, which hands the gum's reset state on to the inventory.
            gum.InteractActions.Insert(0, new GumInteractAction());

            // No initial state, and a target is required. The model is a flat plain box of 0.3 by
            // 0.02 by 0.3.
            ItemData patch = Data("Patch", null, "", 0f, true, PlainModel(new Vector3(0.3f, 0.02f, 0.3f)));
            patch.UseActions.Add(new RepairTargetUseAction());
            patch.CollideActions.Add(Impact());

            ItemData screwdriver = Data("Screwdriver", null, "", 0f, true, PlainModel(new Vector3(0.04f, 0.04f, 0.2f)));
            screwdriver.UseActions.Add(new ToolRepairUseAction());
            screwdriver.CollideActions.Add(Impact());

            // A hold time of -1, unlike every other item.
            ItemData gravityGun = Data("GravityGun", new GravityGunData(), "Lift", -1f, false, GravityGunModel);
            // Physics.DefaultRaycastLayers covers every layer except Ignore Raycast, and both
            // masks use it.
            gravityGun.UseActions.Add(With(new GravityGunUseAction(),
                ("_affectableLayers", (LayerMask)Physics.DefaultRaycastLayers), ("_obstacleLayers", (LayerMask)Physics.DefaultRaycastLayers)));
            gravityGun.CollideActions.Add(Impact());

            var database = ScriptableObject.CreateInstance<ItemsDatabase>();
            database.name = "ItemsDatabase";
            // This list is the database's order. Item and the properties take the first name
            // match, so names must stay distinct.
            Host.Build.Set(database, "_items", new List<ItemData> { battery, kefir, scanner, gum, patch, screwdriver, gravityGun });
            return database;
        }

        /// <summary>An item's data with its icon, hands controllers and prefabs; every item plays its pick-up sound.</summary>
        private static ItemData Data(string name, ItemStateData state, string hint, float holdTime, bool requiresTarget,
            Func<string, Transform, bool, ItemVisuals> model)
        {
            // The asset name is the key that Item and the properties search for.
            var data = ScriptableObject.CreateInstance<ItemData>();
            data.name = name;
            // The id is Animator.StringToHash of the name, so the same name always gives the same
            // id. FPP and TPP models get no collider. WorldPrefab reads only data.name and keeps
            // the reference, so it does not need data's other fields set yet.
            With(data, ("_id", Animator.StringToHash(name)), ("Icon", new Sprite { name = name + "Icon" }),
                ("RequiresTarget", requiresTarget), ("UseHoldTime", holdTime), ("UseHint", hint), ("AudioConfig", _sounds),
                ("FppAnimatorController", new AnimatorOverrideController { name = name + "FppHands" }),
                ("TppAnimatorController", new AnimatorOverrideController { name = name + "TppHands" }),
                ("FppPrefab", Engine.BuildAsset(() => model(name + "Fpp", null, false))),
                ("TppPrefab", Engine.BuildAsset(() => model(name + "Tpp", null, false))),
                ("WorldItemPrefab", Engine.BuildAsset(() => WorldPrefab(data, model))));
            // Null for the patch and the screwdriver.
            data.InitialState = state;
            // Added first to every item. Gum later inserts its own action ahead of it.
            data.InteractActions.Add(With(new PlaySoundOnInteractAction(), ("_pickupSoundName", "pickup")));
            return data;
        }

        /// <summary>
        /// The world prefab: synced body and transform, the model (whose collider is the item's), its
        /// sounds and the effect shown while a gravity gun holds it (a hum).
        /// </summary>
        private static WorldItem WorldPrefab(ItemData data, Func<string, Transform, bool, ItemVisuals> model)
        {
            // The root is named after the item.
            GameObject root = Host.Build.Object(data.name);
            Host.Build.Add<NetworkIdentity>(root);
            // The item's movement is synced with NetworkTransformUnreliable and driven by a
            // Rigidbody.
            Host.Build.Add<NetworkTransformUnreliable>(root);
            Host.Build.Add<Rigidbody>(root);
            // The grabbed effect is a looping hum on a child object.
            GameObject grabbed = Host.Build.Object(data.name + "GrabbedVfx", root.transform, false);
            Host.Build.Add<AudioSource>(grabbed, ("_clip", Clip("grabbed")), ("_loop", true));
            // The model goes under the root with its collider, and the hull trigger below copies
            // its size.
            ItemVisuals visuals = model(data.name + "Model", root.transform, true);
            // The ship's hull trigger finds an item by a collider on the item's own object.
            var hull = Host.Build.Add<BoxCollider>(root);
            (hull.isTrigger, hull.size, root.layer) = (true, visuals.GetComponent<BoxCollider>().size, GameScene.IgnoreRaycastLayer);
            // The WorldItem gets a second AudioSource that does not play on awake, separate from
            // the grabbed hum.
            return Host.Build.Add<WorldItem>(root, ("_visuals", visuals),
                ("_audioSource", Host.Build.Add<AudioSource>(root, ("_playOnAwake", false))), ("ItemData", data), ("_grabbedVfx", grabbed));
        }

        /// <summary>
        /// Returns a builder for a plain box model of the given size, with ItemVisuals and no extra
        /// parts.
        /// </summary>
        private static Func<string, Transform, bool, ItemVisuals> PlainModel(Vector3 size) =>
            (name, parent, collider) => Host.Build.Add<ItemVisuals>(Box(name, parent, size, collider));

        private static ItemVisuals BatteryModel(string name, Transform parent, bool collider)
        {
            GameObject model = Box(name, parent, new Vector3(0.1f, 0.2f, 0.1f), collider);
            // Two new materials on the battery's renderer.
            model.GetComponent<MeshRenderer>().sharedMaterials = new[] { NewMaterial(), NewMaterial() };
            HDRColor Hdr(Color color) => new HDRColor { Color = color };
            // The list pairs 20, 60 and 100 with red, yellow and green.
            return Host.Build.Add<BatteryVisuals>(model, ("_meshRenderer", model.GetComponent<MeshRenderer>()),
                ("_colorByLessCharge", new List<SerializedPair<int, HDRColor>>
                {
                    new(20, Hdr(Color.red)), new(60, Hdr(new Color(1f, 0.9f, 0f))), new(100, Hdr(Color.green))
                }));
        }

        private static ItemVisuals KefirModel(string name, Transform parent, bool collider)
        {
            GameObject model = Box(name, parent, new Vector3(0.1f, 0.25f, 0.1f), collider);
            // The liquid is a unit box with no collider, inside the bottle.
            return Host.Build.Add<KefirVisuals>(model, ("_liquid", Box(name + "Liquid", model.transform, Vector3.one, false)));
        }

        private static ItemVisuals ScannerModel(string name, Transform parent, bool collider)
        {
            GameObject model = Box(name, parent, new Vector3(0.1f, 0.05f, 0.2f), collider);
            // The scanner's screen is a text and a background image under the model.
            return Host.Build.Add<ScannerVisuals>(model, ("_screenText", Host.Build.Text(name + "Screen", model.transform)),
                ("_screenBackground", Host.Build.Add<Image>(name + "ScreenBackground", model.transform)));
        }

        private static ItemVisuals GumModel(string name, Transform parent, bool collider)
        {
            GameObject model = Box(name, parent, new Vector3(0.08f, 0.08f, 0.08f), collider);
            // Both gum states are unit boxes without colliders, so the gum's own 0.08 box alone
            // handles collisions.
            return Host.Build.Add<GumVisuals>(model, ("_defaultModel", Box(name + "Default", model.transform, Vector3.one, false)),
                ("_stuckModel", Box(name + "Stuck", model.transform, Vector3.one, false)));
        }

        /// <summary>The gun's use effect is a beam with its hum, shown while it is used.</summary>
        private static ItemVisuals GravityGunModel(string name, Transform parent, bool collider)
        {
            GameObject model = Box(name, parent, new Vector3(0.15f, 0.2f, 0.4f), collider);
            // The beam is a child that holds the beam's looping AudioSource.
            GameObject beam = Host.Build.Object(name + "Beam", model.transform, false);
            Host.Build.Add<AudioSource>(beam, ("_clip", Clip("beam")), ("_loop", true));
            return Host.Build.Add<ItemVisuals>(model, ("_useEffects", beam));
        }

        /// <summary>What a kefir bottle leaves where it breaks: a networked splash with its sound.</summary>
        private static GameObject SplashPrefab() => Engine.BuildAsset(() =>
        {
            // The splash has a NetworkIdentity and plays the splash clip from its AudioSource.
            GameObject splash = Host.Build.Object("KefirSplash");
            Host.Build.Add<NetworkIdentity>(splash);
            Host.Build.Add<AudioSource>(splash, ("_clip", Clip("splash")));
            return splash;
        });
    }
}
