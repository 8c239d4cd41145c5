/*
 * Builds the ship and what stands on it: a networked hull with a trigger volume, door audio, the
 * warp views, the Ship component wired to them, the lever, the quota screen, the shredder and a
 * directional light. The shredder's shop unlock is created on first use and then shared, and
 * Unlock gives each unlock an id hashed from its name. Components that take others as fields are
 * added after those others, so each field gets an existing object.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Items.ShipItems.Shredder;
using Game.Infrastructure.Core.Ship;
using Game.Infrastructure.Core.Shop.Configs;
using Game.Infrastructure.Core.UI.Ship;
using Game.Infrastructure.Core.Views;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VFX;

namespace Host.Scenes
{
    /// <summary>The ship: its hull, doors, warp, lever, quota screen, shredder and the light.</summary>
    public static partial class GameScene
    {
        /// <summary>
        /// Unity's built-in Ignore Raycast layer index, given to the ship and the shredder.
        /// </summary>
        internal const int IgnoreRaycastLayer = 2;

        /// <summary>
        /// Backs ShredderUnlock. It is null until first read, then the same asset is returned every
        /// time.
        /// </summary>
        private static ShopUnlockableItem _shredderUnlock;

        /// <summary>The shredder's unlock in the shop's catalogue.</summary>
        internal static ShopUnlockableItem ShredderUnlock => _shredderUnlock ??= Unlock("Shredder", 3);

        internal static ShopUnlockableItem Unlock(string name, int cost)
        {
            var unlock = ScriptableObject.CreateInstance<ShopUnlockableItem>();
            unlock.name = name;
            // The id is the string hash of the name, so two unlocks with the same name get the
            // same id.
            Host.Build.Set(unlock, "_id", Animator.StringToHash(name));
            Host.Build.Set(unlock, "_displayName", name);
            Host.Build.Set(unlock, "_icon", new Sprite());
            Host.Build.Set(unlock, "Cost", cost);
            return unlock;
        }

        static partial void BuildShip()
        {
            // The ship's pivot, where saved items come back aboard, is a free spot of its floor.
            GameObject ship = Host.Build.Object("Ship");
            ship.transform.position = new Vector3(1.8f, 0.15f, -0.5f);
            ship.layer = IgnoreRaycastLayer;
            Host.Build.Add<NetworkIdentity>(ship);
            // With the pivot at (1.8, 0.15, -0.5), the center offset (-1.8, 1.85, 0.5) puts the
            // trigger's world center at (0, 2, 0). The 12 x 4 x 12 size spans x and z from -6 to 6
            // and y from 0 to 4, so items placed at z 6.5 lie just outside it.
            var hull = Host.Build.Add<BoxCollider>(ship);
            (hull.isTrigger, hull.center, hull.size) = (true, new Vector3(-1.8f, 1.85f, 0.5f), new Vector3(12f, 4f, 12f));
            Transform shipTransform = ship.transform;

            var doorAudio = Host.Build.Add<AudioSource>("DoorAudio", shipTransform, ("_playOnAwake", false));
            var audio = Host.Build.Add<ShipAudio>(ship, ("_doorAudioSource", doorAudio),
                ("_doorOpenClip", Clip("DoorOpen")), ("_doorCloseClip", Clip("DoorClose")));

            Transform warp = Host.Build.Object("Warp", shipTransform).transform;
            var warpView = Host.Build.Add<SpaceWarpView>(warp.gameObject,
                ("_warpEffect", Host.Build.Add<VisualEffect>("WarpEffect", warp)),
                ("_cylinderRenderers", new List<MeshRenderer> { ItemAssets.Box("WarpCylinder", warp, Vector3.one, false).GetComponent<MeshRenderer>() }),
                ("_rate", 0.5f), ("_effectMultiplier", 2f));
            // The tunnel inside starts inactive, and ShipSpaceWarpView on the ship holds it as
            // _warp.
            GameObject inside = Host.Build.Object("WarpInside", shipTransform, false);
            Host.Build.Add<Image>("WarpTunnel", inside.transform);
            Host.Build.Add<ShipSpaceWarpView>(ship, ("_warp", inside));

            // Ship is added after the warp view, audio, animators and specs point it takes, so
            // each of those already exists.
            var shipComponent = Host.Build.Add<Ship>(ship,
                ("_itemsDatabase", ItemAssets.Database),
                ("_warpEffect", warpView),
                ("_animator", Host.Build.Add<Animator>(ship)),
                ("_doorsAnimator", Host.Build.Add<Animator>("Doors", shipTransform)),
                ("_specsPoint", Host.Build.Object("SpecsPoint", shipTransform).transform),
                ("_flyTime", 5f),
                ("_audio", audio),
                ("_deadDelay", 10f));

            GameObject lever = Host.Build.Object("Lever");
            lever.transform.position = new Vector3(0f, 1.5f, 2.5f);
            Host.Build.Add<NetworkIdentity>(lever);
            Host.Build.Add<BoxCollider>(lever).size = new Vector3(0.3f, 0.6f, 0.3f);
            // The lever holds the Ship component itself, so it is built after it.
            Host.Build.Add<LoadLevelLever>(lever, ("_ship", shipComponent), ("_holdTime", 0.5f));

            GameObject quota = Host.Build.Object("QuotaScreen");
            Host.Build.Add<NetworkIdentity>(quota);
            Host.Build.Add<QuotaView>(quota, ("_quotaText", Host.Build.Text("QuotaText", quota.transform)));

            Shredder();

            GameObject sun = Host.Build.Object("DirectionalLight");
            // The light is pitched 50 degrees down and turned -30 degrees about the vertical axis.
            sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
            Host.Build.Add<Light>(sun);
            Host.Build.Add<DirectionalLightShader>(sun);
        }

        private static void Shredder()
        {
            GameObject shredder = Host.Build.Object("Shredder");
            shredder.transform.position = new Vector3(-1.8f, 0.5f, -1f);
            shredder.layer = IgnoreRaycastLayer;
            Host.Build.Add<NetworkIdentity>(shredder);
            Host.Build.Add<BoxCollider>(shredder).size = new Vector3(1.5f, 1f, 1.5f);

            // The jaw animator, fish and tarpaulin are children of ShredderModel. ShredderVisual
            // on the model is handed the shared ShredderUnlock.
            Transform model = Host.Build.Object("ShredderModel", shredder.transform).transform;
            // While the shredder is locked, its tarpaulin covers it, so nothing falls in.
            GameObject tarpaulin = Host.Build.Object("ShredderTarpaulin", model);
            Host.Build.Add<BoxCollider>(tarpaulin).size = new Vector3(1.6f, 1.2f, 1.6f);
            var visual = Host.Build.Add<ShredderVisual>(model.gameObject,
                ("_unlockableItem", ShredderUnlock),
                ("_animator", new List<Animator> { Host.Build.Add<Animator>("ShredderJaw", model) }),
                ("_fish", Host.Build.Object("ShredderFish", model)),
                ("_tarpaulin", tarpaulin));

            // The Shredder on the root is added last, once its visual exists, with _rewardPerItem
            // set to 15.
            Host.Build.Add<Shredder>(shredder,
                ("_audioSource", Host.Build.Add<AudioSource>("ShredderAudio", shredder.transform, ("_playOnAwake", false))),
                ("_shredSound", Clip("Shred")),
                ("_visual", visual),
                ("_rewardPerItem", 15));
        }

        /// <summary>
        /// One second of mono audio: 44100 samples at 44100 Hz, not streamed.
        /// </summary>
        private static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);
    }
}
