using System;
using System.Globalization;
using System.Linq;
using Mirror;
using Steamworks;
using TMPro;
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
            SceneManager.RegisterScene("MainMenu", Scenes.MainMenuScene.Build);
            SceneManager.RegisterScene("Lobby", Scenes.LobbyScene.Build);
            SceneManager.RegisterScene("Game", Scenes.GameScene.Build);
            SceneManager.LoadScene("MainMenu");
            RunFrames(2);
        }

        public void Execute(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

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
                    NetworkServer.ConnectRemote(Friend(words[1]).ToString());
                    break;
                case "drop":
                    NetworkServer.DisconnectRemote(Friend(words[1]).ToString());
                    break;
                case "invite":
                    CSteamID friend = Friend(words[1]);
                    SteamFriends.InviteLocalUser(friend, SteamMatchmaking.CreateFriendLobby(friend));
                    break;
                case "screen":
                    Screen();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine($"> unknown command: {words[0]}");
                    break;
            }
        }

        private static CSteamID Friend(string name) => SteamFriends.AddFriend(name);

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static void Wait(float seconds) => RunFrames((int)Math.Round(seconds / Time.fixedDeltaTime));

        private static void RunFrames(int count)
        {
            for (int i = 0; i < count && !Application.QuitRequested; i++)
            {
                Engine.RunFrame();
                SteamAPI.RunCallbacks();
            }
        }

        private static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault(c => c.name == name)
            ?? throw new ArgumentException($"no active {typeof(T).Name} named {name}");

        private static void Click(string name)
        {
            var button = Find<Button>(name);

            if (!button.interactable || !button.isActiveAndEnabled)
            {
                Console.WriteLine($"> {name} is not interactable");
                return;
            }

            button.onClick.Invoke();
        }

        private static void SetValue(string name, string value)
        {
            GameObject target = Find<Transform>(name).gameObject;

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
            string scenes = string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            string network = NetworkServer.active ? "host" : NetworkClient.active ? "client of " + NetworkManager.singleton.networkAddress : "offline";
            Console.WriteLine($"== screen: {scenes} ({network})");

            foreach (Transform t in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None))
            {
                if (t.TryGetComponent(out TMP_Text text) && text.isActiveAndEnabled)
                    Console.WriteLine($"text {t.name}: {text.text}");

                if (t.TryGetComponent(out Image image) && image.isActiveAndEnabled)
                    Console.WriteLine($"image {t.name}: fill {image.fillAmount.ToString("F2", CultureInfo.InvariantCulture)}");

                if (t.TryGetComponent(out Toggle toggle) && toggle.isActiveAndEnabled)
                    Console.WriteLine($"toggle {t.name}: " + (toggle.isOn ? "on" : "off"));

                if (t.TryGetComponent(out Button button) && button.isActiveAndEnabled)
                    Console.WriteLine($"button {t.name}" + (button.interactable ? "" : " (not interactable)"));
            }
        }
    }
}
