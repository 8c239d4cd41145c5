/*
 * Builds the MainMenu scene. It sets up a SceneContext with no installers and a network manager
 * holding the lobby and game player prefabs, with scene interest management on the same object. A
 * canvas holds the settings panel, the main menu and a test host button. SettingsPanel is public
 * because GameScene builds the pause menu's settings with it. It makes three tab panels, each with
 * its own settings view, and a SettingsView that ties the tab buttons to them.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Lobby;
using Game.Infrastructure.Core.UI;
using Game.Infrastructure.Core.UI.MainMenu;
using Game.Infrastructure.Core.UI.Settings;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Networks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>The MainMenu scene: its SceneContext, the menu's buttons and the settings panel.</summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            // The context has an empty installer list.
            Host.Build.Add<SceneContext>("SceneContext", null, ("_installers", new List<MonoInstaller>()));
            // The LobbyScene prefab, used both as _lobbyPlayerPrefab and as the default player
            // prefab below.
            LobbyPlayer lobbyPlayer = LobbyScene.PlayerPrefab();
            GameNetworkManager networkManager = Host.Build.Add<GameNetworkManager>("NetworkManager", null,
                ("_lobbyPlayerPrefab", lobbyPlayer), ("_gamePlayerPrefab", PlayerPrefab.Prefab));
            // Interest management goes on the network manager's own object.
            Host.Build.Add<CustomSceneInterestManagement>(networkManager.gameObject);
            // Mirror's default player prefab is the lobby player, the same one set as
            // _lobbyPlayerPrefab.
            networkManager.playerPrefab = lobbyPlayer.gameObject;
            // Mirror loads the online scene when a session starts and the offline scene when it
            // stops.
            networkManager.onlineScene = "Lobby";
            networkManager.offlineScene = "MainMenu";
            // At most four connections.
            networkManager.maxConnections = 4;
            Transform canvas = Host.Build.Add<Canvas>("Canvas", null).transform;

            // The settings panel is built before the menu, so under the canvas it comes first as a
            // sibling.
            SettingsView settings = SettingsPanel(canvas);
            Transform menu = Host.Build.Object("MainMenu", canvas).transform;
            Host.Build.Add<MainMenuView>(menu.gameObject,
                ("_hostButton", Host.Build.Button("HostButton", menu, "Host")),
                ("_joinFriendButton", Host.Build.Button("JoinButton", menu, "Join")),
                ("_settingsButton", Host.Build.Button("SettingsButton", menu, "Settings")),
                ("_quitGameButton", Host.Build.Button("QuitButton", menu, "Quit")),
                ("_settingsPanel", settings));

            Transform testMenu = Host.Build.Object("TestMenu", canvas).transform;
            // A second view with only a host button, separate from the main menu.
            Host.Build.Add<TestMainMenuView>(testMenu.gameObject, ("_hostButton", Host.Build.Button("TestHostButton", testMenu, "Host (test)")));
        }

        /// <summary>The settings panel with its three tabs; the pause menu has the same one.</summary>
        public static SettingsView SettingsPanel(Transform parent)
        {
            Transform root = Host.Build.Object("Settings", parent).transform;

            RectTransform inputPanel = Panel("InputPanel", root);
            // Sensitivity runs from 0.1 to 20 and acceleration from 0 to 5.
            Host.Build.Add<InputSettingsView>(inputPanel.gameObject,
                ("_mouseSensitivity", Host.Build.LabelledSlider("Sensitivity", inputPanel, 0.1f, 20f, 1)),
                ("_mouseAcceleration", Host.Build.LabelledSlider("MouseAcceleration", inputPanel, 0f, 5f, 2)));

            RectTransform graphicsPanel = Panel("GraphicsPanel", root);
            // Field of view runs from 60 to 110, next to a monitor dropdown.
            Host.Build.Add<GraphicsSettingsView>(graphicsPanel.gameObject,
                ("_fov", Host.Build.LabelledSlider("FOV", graphicsPanel, 60f, 110f, 0)),
                ("_monitorDropdown", Host.Build.Add<TMP_Dropdown>("Monitor", graphicsPanel)));

            RectTransform audioPanel = Panel("AudioPanel", root);
            // The five volume sliders run from 0 to 1. The input volume multiplier is fixed at 5.
            Host.Build.Add<AudioSettingsView>(audioPanel.gameObject,
                ("_inputDeviceDropdown", Host.Build.Add<TMP_Dropdown>("Microphone", audioPanel)),
                ("_pushToTalk", Host.Build.Add<Toggle>("PushToTalk", audioPanel)),
                ("_inputVolumeSlider", Host.Build.LabelledSlider("InputVolume", audioPanel, 0f, 1f, 2)),
                ("_masterVolumeSlider", Host.Build.LabelledSlider("MasterVolume", audioPanel, 0f, 1f, 2)),
                ("_musicVolumeSlider", Host.Build.LabelledSlider("MusicVolume", audioPanel, 0f, 1f, 2)),
                ("_sfxVolumeSlider", Host.Build.LabelledSlider("SfxVolume", audioPanel, 0f, 1f, 2)),
                ("_voiceChatVolumeSlider", Host.Build.LabelledSlider("VoiceChatVolume", audioPanel, 0f, 1f, 2)),
                ("_inputVolumeMultiplier", 5f));

            // SettingsView is wired to the back button, the three tab buttons and the three panels
            // they open.
            return Host.Build.Add<SettingsView>(root.gameObject,
                ("_backButton", Host.Build.Button("BackButton", root, "Back")),
                ("_inputSettingsButton", Host.Build.Button("InputTab", root, "Input")),
                ("_graphicsSettingsButton", Host.Build.Button("GraphicsTab", root, "Graphics")),
                ("_audioSettingsButton", Host.Build.Button("AudioTab", root, "Audio")),
                ("_inputPanel", inputPanel),
                ("_graphicsPanel", graphicsPanel),
                ("_audioPanel", audioPanel));
        }

        /// <summary>
        /// Gives a new object a RectTransform to serve as a settings tab's panel.
        /// </summary>
        private static RectTransform Panel(string name, Transform parent) =>
            Host.Build.Object(name, parent).AddComponent<RectTransform>();
    }
}
