/*
 * Assembles the networked player prefab in code and caches it. It holds a root with a character
 * controller and a trigger, a first-person camera rig with shake and client-side hands, and a body
 * with selectable heads and a jaw that others see. It also adds a floating name tag, a voice chain
 * and a spectator orbit camera. Components are added with their fields set by name, and later
 * components receive the objects made before them. Because of that order, the stamina component
 * and the player are created late and are assigned afterwards with Build.Set. Small helpers make
 * movement-state settings, keyframed curves, named animator controllers and silent clips.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Animations;
using Game.Infrastructure.Core.Player.Audio;
using Game.Infrastructure.Core.Player.Camera;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Core.Player.Client;
using Game.Infrastructure.Core.Player.Interactions;
using Game.Infrastructure.Core.Player.Inventory;
using Game.Infrastructure.Core.Player.Minigames;
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Player.PlayerMovementStrategies.Configs;
using Game.Infrastructure.Core.Player.PlayerName;
using Game.Infrastructure.Core.Player.Skin;
using Game.Infrastructure.Core.Player.SpectatorMode;
using Game.Infrastructure.Core.Player.Stamina;
using Game.Infrastructure.Core.Player.Triggers.Gravity;
using Game.Infrastructure.Core.Player.Voice;
using Game.Infrastructure.Utils;
using MetaVoiceChat;
using MetaVoiceChat.Input.Mic;
using Mirror;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Audio;

namespace Host.Scenes
{
    /// <summary>The SteamPlayer prefab: movement, camera rig, body, hands, name tag, voice and items.</summary>
    public static class PlayerPrefab
    {
        /// <summary>
        /// Unity's built-in Ignore Raycast layer. Putting the root on it keeps the root's own
        /// capsule and trigger out of the interaction and item-use rays below, whose mask,
        /// Physics.DefaultRaycastLayers, leaves that layer out.
        /// </summary>
        private const int IgnoreRaycastLayer = 2;
        private static SteamPlayer _prefab;

        /// <summary>
        /// Built on first access and kept in the static field, so every later read returns the same
        /// prefab.
        /// </summary>
        public static SteamPlayer Prefab => _prefab ??= Engine.BuildAsset(Create);

        private static SteamPlayer Create()
        {
            GameObject root = Build.Object("SteamPlayer");
            root.layer = IgnoreRaycastLayer;
            Transform t = root.transform;
            Build.Add<NetworkIdentity>(root);
            var controller = Build.Add<CharacterController>(root);
            // Height 2 with a centre at y = 1 puts the capsule between y = 0 and y = 2, so the
            // root's origin is at the feet.
            controller.height = 2f;
            controller.radius = 0.4f;
            controller.center = new Vector3(0f, 1f, 0f);
            // A trigger sphere of radius 0.5 around the root's origin, that is around the feet,
            // kept separate from the solid capsule.
            var trigger = Build.Add<SphereCollider>(root);
            trigger.isTrigger = true;
            trigger.radius = 0.5f;
            Build.Add<NetworkTransformUnreliable>(root);

            // Camera rig: the holder tilts with movement, the Cinemachine camera pans and tilts with the mouse.
            Transform holder = Build.Object("CameraHolder", t).transform;
            // Eye height is 1.6 on the 2 m capsule, and the body's head below sits at the same
            // height.
            holder.localPosition = new Vector3(0f, 1.6f, 0f);
            GameObject view = Build.Object("PlayerCamera", holder);
            view.tag = "MainCamera";
            var camera = Build.Add<CinemachineCamera>(view);
            var panTilt = Build.Add<CinemachinePanTilt>(view);
            var axes = Build.Add<CinemachineInputAxisController>(view);
            // Both noise gains start at zero, so the camera does not shake until
            // PlayerShipCameraShake, which receives this noise component, changes them.
            var noise = Build.Add<CinemachineBasicMultiChannelPerlin>(view, ("AmplitudeGain", 0f), ("FrequencyGain", 0f));
            Build.Add<Camera>(view);
            // The gain curves over time: amplitude rises from 0 to 1.5 at t = 1 and falls back to
            // 0 at t = 4, and frequency has the same shape with a peak of 2.
            Build.Add<PlayerShipCameraShake>(view, ("_channelPerlin", noise),
                ("_amplitudeGain", Curve(0f, 0f, 1f, 1.5f, 4f, 0f)), ("_frequencyGain", Curve(0f, 0f, 1f, 2f, 4f, 0f)));
            // A child of the camera, so thrown items leave 0.8 ahead of and 0.2 below the view and
            // follow its pitch.
            Transform throwPoint = Build.Object("ThrowPoint", view.transform).transform;
            throwPoint.localPosition = new Vector3(0f, -0.2f, 0.8f);

            // The first-person hands hang from the holder, not from the camera, offset to the
            // right, down and forward.
            Transform hands = Build.Object("ClientHands", holder).transform;
            hands.localPosition = new Vector3(0.25f, -0.35f, 0.3f);
            var handsAnimator = Build.Add<Animator>(hands.gameObject);
            Transform handsAnchor = Build.Object("ItemAnchor", hands).transform;
            var segments = new List<MeshRenderer>();
            // Three segments named ChargeSegment1 to ChargeSegment3, which PlayerChargeView
            // receives in this order.
            for (int i = 1; i <= 3; i++)
                segments.Add(Build.Add<MeshRenderer>("ChargeSegment" + i, hands));

            // The body others see: head, heads to choose from, jaw and the hands holding items.
            GameObject visuals = Build.Object("Visuals", t);
            Transform body = Build.Object("Body", visuals.transform).transform;
            var bodyAnimator = Build.Add<Animator>(body.gameObject, ("_controller", Controller("PlayerAnimator")));
            var bodyMesh = Build.Add<MeshRenderer>("BodyMesh", body);
            Transform head = Build.Object("Head", body).transform;
            head.localPosition = new Vector3(0f, 1.6f, 0f);
            Transform choices = Build.Object("Heads", head).transform;
            // Each entry pairs a head object with the renderers PlayerSkin gets for it. Here there
            // are three heads, each with a single mesh.
            var heads = new List<SerializedPair<GameObject, List<Renderer>>>();
            for (int i = 0; i < 3; i++)
            {
                GameObject choice = Build.Object("Head" + i, choices);
                heads.Add(new(choice, new List<Renderer> { Build.Add<MeshRenderer>("HeadMesh" + i, choice.transform) }));
            }

            Transform jaw = Build.Object("Jaw", head).transform;
            Transform visualHands = Build.Object("VisualHands", body).transform;
            visualHands.localPosition = new Vector3(0f, 1.2f, 0.3f);
            // The target field and the head field both receive the same head transform.
            Build.Add<PlayerVisualHands>(visualHands.gameObject, ("_targetTransform", head), ("_headTransform", head));
            var visualHandsAnimator = Build.Add<Animator>(visualHands.gameObject);
            Transform visualAnchor = Build.Object("VisualItemAnchor", visualHands).transform;

            GameObject nameRoot = Build.Object("NameDisplay", t);
            nameRoot.transform.localPosition = new Vector3(0f, 2.3f, 0f);
            GameObject nameCanvas = Build.Add<Canvas>("NameCanvas", nameRoot.transform).gameObject;
            var nameDisplay = Build.Add<PlayerNameDisplay>(nameRoot,
                ("_nameText", Build.Text("NameTag", nameCanvas.transform)), ("_canvas", nameCanvas));

            GameObject voice = Build.Object("Voice", t);
            var metaVc = Build.Add<MetaVc>(voice);
            var mic = Build.Add<VcMicAudioInput>(voice);
            var volumeFilter = Build.Add<PlayerVolumeInputFilter>(voice);
            var pushToTalk = Build.Add<PlayerVoicePushToTalk>(voice, ("_input", metaVc));
            // A spatial blend of 1 makes this voice source fully 3D, so the sound comes from this
            // object's position.
            var voiceSource = Build.Add<AudioSource>(voice, ("_playOnAwake", false), ("_spatialBlend", 1f));
            var lowPass = Build.Add<AudioLowPassFilter>(voice);
            // Created disabled. PlayerVoiceController receives it as its low-pass filter.
            lowPass.enabled = false;

            // A second camera with an orbital follow for PlayerSpectator, which also gets the
            // first-person view object as its default camera.
            GameObject spectatorView = Build.Object("SpectatorCamera", t);
            var spectatorCamera = Build.Add<CinemachineCamera>(spectatorView);
            var orbit = Build.Add<CinemachineOrbitalFollow>(spectatorView);
            var spectatorAxes = Build.Add<CinemachineInputAxisController>(spectatorView);
            Build.Add<Camera>(spectatorView);

            // Walking, running and crouching share RunningStateSettings and differ only in speed
            // (4, 7 and 2). Jumping and falling accelerate at 10, and zero gravity accelerates at
            // 8 with a deceleration of 3.
            var movement = Build.Add<PlayerMovement>(root,
                ("_cameraTransform", view.transform), ("_visuals", visuals.transform), ("_attachPoint", visualAnchor),
                ("_walkingSettings", States<RunningStateSettings>(4f, 20f)),
                ("_runningStateSettings", States<RunningStateSettings>(7f, 20f)),
                ("_crouchStateSettings", States<RunningStateSettings>(2f, 20f)),
                ("_idleSettings", States<IdleStateSettings>(4f, 20f)),
                ("_jumpingSettings", States<JumpingStateSettings>(4f, 10f, ("JumpForce", 5f))),
                ("_fallingSettings", States<FallingStateSettings>(4f, 10f)),
                ("_zeroGravitySettings", States<ZeroGravityStateSettings>(4f, 8f, ("Deceleration", 3f))));
            var staminaConfig = ScriptableObject.CreateInstance<PlayerStaminaConfig>();
            // Stamina is created after movement, so it is put into movement's field here rather
            // than in the Add call above.
            Build.Set(movement, "_playerStamina", Build.Add<PlayerStamina>(root, ("_config", staminaConfig)));
            // Charge has a maximum of 100. The voice controller and the charge view both receive
            // this component.
            var charge = Build.Add<PlayerCharge>(root, ("_maxCharge", 100f), ("_runOutSpeed", 0.5f));
            var gravity = Build.Add<PlayerGravityStateTrigger>(root, ("_playerMovement", movement));
            // Tilts per movement event: jump 3 degrees over 0.4 s, fall 2 degrees over 0.5 s,
            // landing -4 degrees over 0.3 s and idle 0.5 degrees over 4 s. The jump, landing and
            // idle curves rise to 1 (at 0.3 or 0.5) and return to 0 at 1, while the fall curve
            // rises to 1 and stays there.
            var playerCamera = Build.Add<PlayerCamera>(root,
                ("_cameraHolderTransform", holder), ("_cameraTransform", camera), ("_cinemachinePanTilt", panTilt),
                ("_inputAxisController", axes),
                ("_jumpAngle", 3f), ("_jumpDuration", 0.4f), ("_jumpCurve", Curve(0f, 0f, 0.3f, 1f, 1f, 0f)),
                ("_fallAngle", 2f), ("_fallDuration", 0.5f), ("_fallCurve", Curve(0f, 0f, 1f, 1f)),
                ("_landingAngle", -4f), ("_landingDuration", 0.3f), ("_landingCurve", Curve(0f, 0f, 0.3f, 1f, 1f, 0f)),
                ("_idleAngle", 0.5f), ("_idleDuration", 4f), ("_idleCurve", Curve(0f, 0f, 0.5f, 1f, 1f, 0f)),
                ("_landingSpeedThreshold", 2f), ("_bobNoise", 0.01f));
            var look = Build.Add<PlayerLookController>(root, ("_cameraTransform", view.transform), ("_head", head), ("_body", body));
            // Mirror's NetworkAnimator wraps the body animator. PlayerAnimator and
            // PlayerEmotionsAnimator both receive it.
            var networkAnimator = Build.Add<NetworkAnimator>(root, ("animator", bodyAnimator));

            // Room for four items.
            var inventory = Build.Add<PlayerInventory>(root, ("_capacity", 4));
            var interactions = Build.Add<PlayerInteractions>(root,
                ("_playerCamera", view.transform), ("_interactMask", (LayerMask)Physics.DefaultRaycastLayers));
            // Item use receives the interactions component and the shared item database. Both hand
            // views below are in turn given this item-usage component.
            var itemUsage = Build.Add<PlayerItemUsage>(root, ("_itemsDatabase", ItemAssets.Database),
                ("_playerCamera", view.transform), ("_useMask", (LayerMask)Physics.DefaultRaycastLayers),
                ("_playerInteractions", interactions));
            // The third-person hands: items attach at the visual anchor, and VisualHandsIdle is
            // the default controller.
            var visualHandsView = Build.Add<PlayerVisualHandsView>(root,
                ("_animator", visualHandsAnimator), ("_defaultAnimatorController", Controller("VisualHandsIdle")),
                ("_itemAnchor", visualAnchor), ("_itemsDatabase", ItemAssets.Database), ("_playerItemUsage", itemUsage));
            // The first-person hands view throws items from the throw point with a force of 12 and
            // a force time of 1, and it is also handed the visual hands view.
            Build.Add<PlayerInventoryView>(root,
                ("_clientHandsAnimator", handsAnimator), ("_defaultHandsAnimator", Controller("ClientHandsIdle")),
                ("_itemAnchor", handsAnchor), ("_throwItemPoint", throwPoint), ("_throwForce", 12f), ("_throwForceTime", 1f),
                ("_itemsDatabase", ItemAssets.Database), ("_playerItemUsage", itemUsage),
                ("_playerVisualHandsView", visualHandsView));

            Build.Add<PlayerAnimator>(root, ("_playerMovement", movement), ("_playerInteractions", interactions),
                ("_animator", bodyAnimator), ("_networkAnimator", networkAnimator));
            Build.Add<PlayerEmotionsAnimator>(root, ("_networkAnimator", networkAnimator));
            // One jaw, whose bone rotates between zero and 25 degrees about x. It is given the
            // voice audio source.
            Build.Add<PlayerMouthAnimator>(root, ("_audioSource", voiceSource), ("_fishJaws", new List<FishJawConfig>
            {
                new() { JawBone = jaw, ClosedRotation = Vector3.zero, OpenRotation = new Vector3(25f, 0f, 0f) }
            }));
            // Three sources placed at the root (left foot, right foot, suit), with four walking,
            // four running and three suit clips from Clips.
            Build.Add<PlayerAudio>(root,
                ("_audioSourceLeftFoot", Build.Add<AudioSource>("LeftFoot", t)),
                ("_audioSourceRightFoot", Build.Add<AudioSource>("RightFoot", t)),
                ("_audioSourceNoiseSuit", Build.Add<AudioSource>("SuitNoise", t)),
                ("_footStepsClips", Clips("Footstep", 4)), ("_footStepsRunClips", Clips("FootstepRun", 4)),
                ("_noiseSuitClips", Clips("SuitNoise", 3)), ("_playerMovement", movement));
            Build.Add<PlayerNameSync>(root, ("_nameDisplay", nameDisplay));
            Build.Add<PlayerSkin>(root, ("_heads", heads), ("_body", new List<Renderer> { bodyMesh }));
            // Two groups on the shared project mixer, one for living players and one for
            // spectators.
            Build.Add<PlayerVoiceController>(root, ("_playerCharge", charge), ("_audioSource", voiceSource),
                ("_aliveVoiceChat", new AudioMixerGroup(ProjectContextPrefab.Mixer, "VoiceChat")),
                ("_spectatorVoiceChat", new AudioMixerGroup(ProjectContextPrefab.Mixer, "SpectatorVoiceChat")),
                ("_lowPassFilter", lowPass));
            // Thresholds of 25, 60 and 100 with red, amber and green. Colour components above 1
            // are HDR intensities.
            Build.Add<PlayerChargeView>(root, ("_playerCharge", charge), ("_disabledColor", new Color(0.2f, 0.2f, 0.2f)),
                ("_meshRenderers", segments), ("_colorByLessCharge", new List<SerializedPair<int, HDRColor>>
                {
                    new(25, new HDRColor { Color = new Color(2f, 0.2f, 0.1f) }),
                    new(60, new HDRColor { Color = new Color(2f, 1.4f, 0.1f) }),
                    new(100, new HDRColor { Color = new Color(0.2f, 2f, 0.4f) })
                }));
            // Spectating gets the orbit camera, its follow and axes, and the first-person view as
            // its default. It also gets a player length of 4, a ship length of 25 and a 3 s delay
            // after death.
            Build.Add<PlayerSpectator>(root, ("_camera", spectatorCamera), ("_follow", orbit),
                ("_axisController", spectatorAxes), ("_defaultCamera", view),
                ("_playerLength", 4f), ("_shipLength", 25f), ("_afterDeathDelay", 3f));
            Build.Add<PlayerScrewMinigame>(root, ("_playerCamera", playerCamera), ("_playerLookController", look));
            // PlayerClientHands is added before SteamPlayer exists, so its _player field is filled
            // in at the end.
            Build.Add<PlayerClientHands>(hands.gameObject, ("_cameraTransform", view.transform),
                ("_playerCamera", playerCamera), ("_offsetMultiplier", 2f));

            var settings = Build.Add<PlayerSettings>(root, ("_playerCamera", playerCamera), ("_audioInput", mic),
                ("_playerVoicePushToTalk", pushToTalk), ("_playerVolumeInputFilter", volumeFilter));
            Build.Add<PlayerSaves>(root);
            Build.Add<PlayerSetup>(root, ("_playerCameraObject", view));
            // The player component comes last because it takes the gravity trigger, the settings,
            // the visuals and the character controller as its collider.
            var player = Build.Add<SteamPlayer>(root, ("_playerGravityStateTrigger", gravity), ("_settings", settings),
                ("_visuals", visuals), ("_collider", controller));
            // Closes the link between the hands and the player. GetComponent finds the
            // PlayerClientHands added above on the hands object.
            Build.Set(hands.GetComponent<PlayerClientHands>(), "_player", player);
            return player;
        }

        /// <summary>
        /// Every state gets a rotation speed of 10 and a jump rotation speed of 6. The extra pairs
        /// are set after these, so they add fields such as JumpForce and can also override the four
        /// defaults.
        /// </summary>
        private static T States<T>(float speed, float acceleration, params (string field, object value)[] extra)
            where T : MovementStateSettings
        {
            var settings = ScriptableObject.CreateInstance<T>();
            Build.Set(settings, "Speed", speed);
            Build.Set(settings, "Acceleration", acceleration);
            Build.Set(settings, "RotationSpeed", 10f);
            Build.Set(settings, "JumpRotationSpeed", 6f);

            foreach ((string field, object value) in extra)
                Build.Set(settings, field, value);

            return settings;
        }

        private static AnimationCurve Curve(params float[] timesAndValues)
        {
            // Values are read as time/value pairs, and integer division drops an odd last value.
            // For example, five floats give two keys.
            var keys = new Keyframe[timesAndValues.Length / 2];
            for (int i = 0; i < keys.Length; i++)
                keys[i] = new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1]);
            return new AnimationCurve(keys);
        }

        /// <summary>
        /// A bare controller that carries only the given name.
        /// </summary>
        private static RuntimeAnimatorController Controller(string name) => new RuntimeAnimatorController { name = name };

        private static List<AudioClip> Clips(string name, int count)
        {
            var clips = new List<AudioClip>();
            for (int i = 1; i <= count; i++)
                clips.Add(AudioClip.Create(name + i, 4410, 1, 44100, false));
            return clips;
        }
    }
}
