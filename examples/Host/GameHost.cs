/*
 * Drives the game from text commands. Start registers each scene name with its builder, loads the
 * main menu and runs two frames. Execute turns one line at a time into key presses, UI clicks and
 * value changes, network and Steam actions, camera aiming, generated microphone audio, context
 * menu calls or a text dump of the screen. Time passes only through RunFrames, which steps the
 * engine and Steam callbacks together, so start-up, wait and hold all go through it. Objects are
 * looked up by name among active ones on every command, and failures surface as exceptions for the
 * caller to report.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Game.Infrastructure.Core.Interactions.World;
using Game.Infrastructure.Core.Player;
using Game.Infrastructure.Core.Player.Charge;
using Game.Infrastructure.Core.Player.Inventory;
using Game.Infrastructure.Core.Player.Movement;
using Game.Infrastructure.Core.Player.Stamina;
using MetaVoiceChat.Input.Mic;
using Mirror;
using Steamworks;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Input = UnityEngine.InputSystem.InputSystem;

namespace Host
{
    /// <summary>
    /// Registers the scenes and assets, loads the first scene and carries out the typed commands.
    /// </summary>
    public class GameHost
    {
        public void Start()
        {
            Scenes.ProjectContextPrefab.Register();
            // Each name registered here is what a scene load asks for. "GenerationTest" is built
            // by the station scene, and Screen lists every mesh of that scene.
            SceneManager.RegisterScene("MainMenu", Scenes.MainMenuScene.Build);
            SceneManager.RegisterScene("Lobby", Scenes.LobbyScene.Build);
            SceneManager.RegisterScene("Game", Scenes.GameScene.Build);
            SceneManager.RegisterScene("GenerationTest", Scenes.StationScene.Build);
            SceneManager.LoadScene("MainMenu");
            // Two frames run before the first command, so the menu has been stepped and Steam
            // callbacks handled before anything is clicked.
            RunFrames(2);
        }

        public void Execute(string line)
        {
            // Words are split on spaces with empty entries dropped, so "wait   1" still gives two
            // words. A missing argument makes the index throw, and the exception goes to the
            // caller.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            // Blank lines, and lines whose first word starts with #, are comments and do nothing.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return;

            switch (words[0])
            {
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "press":
                    Input.Press(words[1]);
                    break;
                case "release":
                    Input.Release(words[1]);
                    break;
                // hold presses the key, runs the given seconds of frames, then releases it. For
                // example, "hold w 0.5" keeps w down for half a second of fixed steps.
                case "hold":
                    Input.Press(words[1]);
                    Wait(Number(words[2]));
                    Input.Release(words[1]);
                    break;
                case "click":
                    Click(words[1]);
                    break;
                case "set":
                    SetValue(words[1], words[2]);
                    break;
                case "join":
                    // join and drop connect or disconnect a remote peer by the string form of the
                    // id that Friend returns for the name.
                    NetworkServer.ConnectRemote(Friend(words[1]).ToString());
                    break;
                case "drop":
                    NetworkServer.DisconnectRemote(Friend(words[1]).ToString());
                    break;
                case "kick":
                    SteamPlayer.Instance.CmdKickPlayer(Friend(words[1]).ToString());
                    break;
                case "invite":
                    // The one id from Friend is used both to create the friend lobby and to send
                    // the invite, so it is kept in a local.
                    CSteamID friend = Friend(words[1]);
                    SteamFriends.InviteLocalUser(friend, SteamMatchmaking.CreateFriendLobby(friend));
                    break;
                case "mouse":
                    // mouse adds a raw (x, y) delta, with both numbers parsed in the invariant
                    // culture like every number here.
                    Input.AddMouseDelta(new Vector2(Number(words[1]), Number(words[2])));
                    break;
                case "look":
                    Look(words);
                    break;
                case "speak":
                    Speak(Number(words[1]));
                    break;
                case "menu":
                    // Everything after the object name is the menu item, rejoined with single
                    // spaces. So "menu Box Reset All" runs the item "Reset All", and runs of
                    // spaces inside the item collapse to one.
                    RunContextMenu(words[1], string.Join(' ', words.Skip(2)));
                    break;
                case "screen":
                    Screen();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    // Unknown commands are reported and skipped rather than thrown.
                    Console.WriteLine($"> unknown command: {words[0]}");
                    break;
            }
        }

        private static CSteamID Friend(string name) => SteamFriends.AddFriend(name);

        /// <summary>
        /// The invariant culture keeps "0.5" meaning a half whatever the machine's locale. Text
        /// that is not a number throws FormatException.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Seconds become fixed-step frames, rounded to the nearest. With fixedDeltaTime 0.02, wait
        /// 1 runs 50 frames. A negative or tiny value rounds to zero or below and runs none.
        /// </summary>
        private static void Wait(float seconds) => RunFrames((int)Math.Round(seconds / Time.fixedDeltaTime));

        private static void RunFrames(int count)
        {
            // Stops early once the game has asked to quit, so a quit cuts any remaining wait
            // short.
            for (int i = 0; i < count && !Application.QuitRequested; i++)
            {
                // Steam callbacks are pumped once per engine frame, right after it.
                Engine.RunFrame();
                SteamAPI.RunCallbacks();
            }
        }

        /// <summary>
        /// Searches only active objects, by exact GameObject name. With several matches, the one
        /// returned is whichever comes first in the unsorted search. No match throws instead of
        /// returning null.
        /// </summary>
        private static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault(c => c.name == name)
            ?? throw new ArgumentException($"no active {typeof(T).Name} named {name}");

        /// <summary>
        /// The local player is the networked client's own player object, and it must carry
        /// SteamPlayer; otherwise every command that needs it throws.
        /// </summary>
        private static Transform LocalPlayer() =>
            NetworkClient.localPlayer != null && NetworkClient.localPlayer.TryGetComponent(out SteamPlayer player)
                ? player.transform
                : throw new InvalidOperationException("no local player in the game");

        /// <summary>Aims the local player's camera: pan and tilt toward the object's position, or to the given angles.</summary>
        private static void Look(string[] words)
        {
            // With two arguments, the words are yaw and tilt in degrees ("look 90 -10"). With one
            // argument, it is an object name, and the angles come from the vector from the camera
            // to that object. No object is looked up in the angle case.
            var panTilt = LocalPlayer().GetComponentInChildren<CinemachinePanTilt>();
            Vector3 to = words.Length > 2 ? Vector3.zero : Find<Transform>(words[1]).position - panTilt.transform.position;
            // Yaw is atan2(x, z), measured from +z toward +x. A target one unit along x and one
            // along z gives 45 degrees.
            panTilt.PanAxis.Value = words.Length > 2 ? Number(words[1]) : Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg;
            // Tilt is the negated elevation over the horizontal distance, so a target 1 up and 1
            // away gives -45. Looking up is negative tilt.
            panTilt.TiltAxis.Value = words.Length > 2 ? Number(words[2]) : -Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude) * Mathf.Rad2Deg;
        }

        /// <summary>One 20 ms microphone frame at 48 kHz (a 200 Hz square wave of this level) for the local player's voice input.</summary>
        private static void Speak(float level)
        {
            // Each block of 120 samples has one sign, so one period is 240 samples and the 960
            // samples hold four periods. The level is the amplitude of both halves.
            float[] samples = Enumerable.Range(0, 960).Select(i => i / 120 % 2 == 0 ? level : -level).ToArray();
            LocalPlayer().GetComponentInChildren<VcMicAudioInput>().Capture(samples);
        }

        /// <summary>The editor's context menu: runs the object's component methods marked with that menu item.</summary>
        private static void RunContextMenu(string name, string item)
        {
            // Every component on the named object is searched, including public and non-public
            // instance methods. Every method whose ContextMenu attribute has exactly that item
            // text is invoked with no arguments, so several matches all run.
            foreach (Component component in Find<Transform>(name).GetComponents<Component>())
                foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.GetCustomAttributes(typeof(ContextMenu), true).Any(a => ((ContextMenu)a).menuItem == item)))
                    method.Invoke(component, null);
        }

        private static void Click(string name)
        {
            var button = Find<Button>(name);

            // A disabled, inactive or non-interactable button is reported and left unclicked, with
            // no exception thrown.
            if (!button.interactable || !button.isActiveAndEnabled)
            {
                Console.WriteLine($"> {name} is not interactable");
                return;
            }

            // Invoking onClick directly runs its listeners without any pointer events.
            button.onClick.Invoke();
        }

        private static void SetValue(string name, string value)
        {
            GameObject target = Find<Transform>(name).gameObject;

            // Components are tried in the order slider, toggle, dropdown, and the first one
            // present takes the value. Toggles take "true" or "false"; dropdowns take an option
            // index.
            if (target.TryGetComponent(out Slider slider))
                slider.value = Number(value);
            else if (target.TryGetComponent(out Toggle toggle))
                toggle.isOn = bool.Parse(value);
            else if (target.TryGetComponent(out TMP_Dropdown dropdown))
                dropdown.value = int.Parse(value);
            else
                throw new ArgumentException($"{name} is no slider, toggle or dropdown");
        }

        /// <summary>The renderer's part: every active text, image fill, toggle and button.</summary>
        private static void Screen()
        {
            // The header lists every loaded scene and the network role. It shows host when the
            // server is active, otherwise a client with the server address, otherwise offline.
            string scenes = string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            string network = NetworkServer.active ? "host" : NetworkClient.active ? "client of " + NetworkManager.singleton.networkAddress : "offline";
            Console.WriteLine($"== screen: {scenes} ({network})");
            Console.WriteLine($"cursor: {(Cursor.visible ? "visible" : "hidden")}, {(Cursor.lockState == CursorLockMode.Locked ? "locked" : "unlocked")}");

            // Each local-player section checks localPlayer itself, so before a player exists they
            // are all skipped.
            if (NetworkClient.localPlayer != null && NetworkClient.localPlayer.TryGetComponent(out PlayerMovement movement))
                PrintPlayer(movement);

            // The local player's inventory: each taken slot's item and state.
            if (NetworkClient.localPlayer != null && NetworkClient.localPlayer.TryGetComponent(out PlayerInventory inventory))
                foreach ((ItemSlot slot, int i) in inventory.Slots.Select((s, i) => (s, i)).Where(x => !x.s.IsEmpty))
                    Console.WriteLine($"slot {i + 1}: {Scenes.ItemAssets.Database.Items.First(d => d.Id == slot.Id).name} "
                        + Encoding.UTF8.GetString(slot.State ?? Array.Empty<byte>()));

            // The local player's animators and the controllers they play (the hands follow the held item).
            if (NetworkClient.localPlayer != null)
                foreach (Animator animator in NetworkClient.localPlayer.GetComponentsInChildren<Animator>(true).Where(a => a.runtimeAnimatorController != null))
                    Console.WriteLine($"animator {animator.name}: {animator.runtimeAnimatorController.name}" + (animator.name != "Body" ? ""
                        : $" (Speed {animator.GetFloat("Speed").ToString("0.##", CultureInfo.InvariantCulture)}, IsGrounded {animator.GetBool("IsGrounded")}, "
                            + $"IsCrouching {animator.GetBool("IsCrouching")}, emotion weight {animator.GetLayerWeight(1).ToString("0.##", CultureInfo.InvariantCulture)})"));

            // Items in the world that hang on a networked object (gum stuck to it), and where they are.
            foreach (WorldItem item in UnityEngine.Object.FindObjectsByType<WorldItem>(FindObjectsSortMode.None)
                .Where(i => i.transform.parent != null && i.transform.parent.GetComponent<NetworkIdentity>() != null))
                Console.WriteLine($"item {item.name} at {item.transform.position} on {item.transform.parent.name}");

            // Every active Transform is checked for four kinds of UI, and one object can print
            // several lines. A button that also has an Image gives an image line and a button
            // line. Only active and enabled parts are shown.
            foreach (Transform t in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None))
            {
                if (t.TryGetComponent(out TMP_Text text) && text.isActiveAndEnabled)
                    Console.WriteLine($"text {t.name}: {text.text}" + Alpha(t, text.color.a));

                // Fill is printed with two decimals, and the sprite name is added only when the
                // image's sprite has a non-empty name.
                if (t.TryGetComponent(out Image image) && image.isActiveAndEnabled)
                    Console.WriteLine($"image {t.name}: fill {image.fillAmount.ToString("F2", CultureInfo.InvariantCulture)}"
                        + (string.IsNullOrEmpty(image.sprite?.name) ? "" : " " + image.sprite.name) + Alpha(t, image.color.a));

                if (t.TryGetComponent(out Toggle toggle) && toggle.isActiveAndEnabled)
                    Console.WriteLine($"toggle {t.name}: " + (toggle.isOn ? "on" : "off"));

                if (t.TryGetComponent(out Button button) && button.isActiveAndEnabled)
                    Console.WriteLine($"button {t.name}" + (button.interactable ? "" : " (not interactable)"));
            }

            // Meshes: those of the station, and those the host hides.
            var block = new MaterialPropertyBlock();

            // Only disabled renderers, or renderers in the GenerationTest scene, are listed with
            // their bounds. The colour and swatch lines below are checked for every renderer.
            foreach (Renderer mesh in UnityEngine.Object.FindObjectsByType<Renderer>(FindObjectsSortMode.None))
            {
                if (!mesh.enabled || mesh.gameObject.scene.name == "GenerationTest")
                    Console.WriteLine($"mesh {mesh.name} in {mesh.gameObject.scene.name} at {mesh.bounds.center} size {mesh.bounds.size}" + (mesh.enabled ? "" : " (hidden)"));

                // Colours given by property blocks (the charge indicator's segments) or materials (a battery's charge).
                mesh.GetPropertyBlock(block);
                // A colour in the renderer's property block wins. Otherwise the first material
                // whose _BaseColor is not all zero is used, so a colour of exactly (0, 0, 0, 0)
                // counts as unset and is never printed.
                Color colour = block.GetColor("_BaseColor") != default ? block.GetColor("_BaseColor")
                    : mesh.sharedMaterials.Select(m => m != null ? m.GetColor("_BaseColor") : default).FirstOrDefault(c => c != default);

                if (colour != default)
                    Console.WriteLine($"colour {mesh.name}: {colour}");

                // A skin's colour is the swatch its texture offset picks.
                if (block.GetVector("_BaseMap_ST") != Vector4.zero)
                    Console.WriteLine($"swatch {mesh.name}: {block.GetVector("_BaseMap_ST")}");
            }

            // What the spectator camera follows.
            foreach (CinemachineCamera camera in UnityEngine.Object.FindObjectsByType<CinemachineCamera>(FindObjectsSortMode.None).Where(c => c.Target.TrackingTarget != null))
                Console.WriteLine($"camera {camera.name} follows {camera.Target.TrackingTarget.name}"
                    + (camera.Target.TrackingTarget.TryGetComponent(out NetworkIdentity identity) ? $" (netId {identity.netId})" : ""));

            // The ship's views: warp effects playing, camera shake, the light direction given to shaders.
            foreach (UnityEngine.VFX.VisualEffect effect in UnityEngine.Object.FindObjectsByType<UnityEngine.VFX.VisualEffect>(FindObjectsSortMode.None).Where(e => e.IsPlaying))
                Console.WriteLine($"effect {effect.name}: playing");

            // Only Perlin noise components with a nonzero amplitude gain count as shaking.
            foreach (CinemachineBasicMultiChannelPerlin noise in UnityEngine.Object.FindObjectsByType<CinemachineBasicMultiChannelPerlin>(FindObjectsSortMode.None).Where(n => n.AmplitudeGain != 0f))
                Console.WriteLine($"shake {noise.name}: amplitude {noise.AmplitudeGain.ToString("F2", CultureInfo.InvariantCulture)}");

            // A global light direction of zero is treated as never set and is skipped.
            if (Shader.GetGlobalVector("_LightDirectionVec") != Vector4.zero)
                Console.WriteLine($"light direction {Shader.GetGlobalVector("_LightDirectionVec")}");
        }

        /// <summary>" (alpha A)" for a graphic faded by its colour or the canvas groups above it; empty when opaque.</summary>
        private static string Alpha(Transform graphic, float alpha)
        {
            // The graphic's own CanvasGroup counts too, and each group up to the root multiplies
            // in. Colour alpha 1 under two groups at 0.5 gives " (alpha 0.25)".
            for (Transform t = graphic; t != null; t = t.parent)
                if (t.TryGetComponent(out CanvasGroup group))
                    alpha *= group.alpha;

            // Any product of 1 or more is treated as opaque and adds nothing.
            return alpha < 1f ? $" (alpha {alpha.ToString("F2", CultureInfo.InvariantCulture)})" : "";
        }

        /// <summary>The local player's state: movement state, position, stamina, charge, ground, view and head.</summary>
        private static void PrintPlayer(PlayerMovement movement)
        {
            // Prints up to two decimals with trailing zeros dropped: 2 prints "2", 1.5 prints
            // "1.5" and 1.234 prints "1.23".
            string F(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
            Vector3 p = movement.transform.position;
            var panTilt = movement.GetComponentInChildren<CinemachinePanTilt>(true);
            // The head shown is the first active child of Visuals/Body/Head/Heads. If none is
            // active, the name is null and prints empty.
            string head = movement.transform.Find("Visuals/Body/Head/Heads").Cast<Transform>().FirstOrDefault(h => h.gameObject.activeSelf)?.name;
            // The state is the runtime type name of the movement context's current state object.
            Console.WriteLine($"player: {movement.Context.CurrentState.GetType().Name}, position ({F(p.x)}, {F(p.y)}, {F(p.z)}), "
                + $"stamina {F(movement.GetComponent<PlayerStamina>().CurrentStamina.CurrentValue)}, charge {F(movement.GetComponent<PlayerCharge>().Charge)}, "
                + (movement.GetComponent<CharacterController>().isGrounded ? "grounded" : "airborne")
                + $", view (yaw {F(panTilt.PanAxis.Value)}, pitch {F(panTilt.TiltAxis.Value)}, fov {F(panTilt.GetComponent<CinemachineCamera>().Lens.FieldOfView)}), head {head}");

            // The body's part of the view: head and body turns, the camera's bob offset, the holder's tilt and the hands.
            Transform body = movement.transform.Find("Visuals/Body");
            // eulerAngles are world angles in the range 0 to 360, so a pitch of -10 prints as 350.
            // bob is the camera's local position under its parent.
            Vector3 headAngles = body.Find("Head").eulerAngles, bob = panTilt.transform.localPosition;
            // The hands are a sibling of the camera named ClientHands, under the same parent whose
            // local x angle is printed as the tilt.
            Vector3 hands = panTilt.transform.parent.Find("ClientHands").eulerAngles;
            Console.WriteLine($"body: yaw {F(body.eulerAngles.y)}, head (yaw {F(headAngles.y)}, pitch {F(headAngles.x)}), "
                + $"bob ({F(bob.x)}, {F(bob.y)}), tilt {F(panTilt.transform.parent.localEulerAngles.x)}, hands (yaw {F(hands.y)}, pitch {F(hands.x)})");
        }
    }
}
