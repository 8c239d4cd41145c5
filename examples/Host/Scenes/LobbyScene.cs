/*
 * Builds the Lobby scene and the LobbyPlayer prefab. A networked LobbyPlayersService is handed to
 * a LobbyInstaller, and a SceneContext lists that installer. The canvas holds LobbyView with its
 * buttons, a player row prefab and a list container, plus the skin customization. The skin
 * customization pairs a preview of three heads and a body with choice views for head, head colour
 * and body colour. PlayerPrefab is public because MainMenuScene passes it to the network manager.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.Lobby;
using Game.Infrastructure.Core.Lobby.SkinCustomization;
using Game.Infrastructure.Core.Services.LobbyPlayers;
using Game.Infrastructure.Core.UI.Lobby;
using Game.Infrastructure.Injection;
using Game.Infrastructure.Installers;
using Game.Infrastructure.Utils;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>The Lobby scene (players list, ready and start, skins) and the LobbyPlayer prefab.</summary>
    public static class LobbyScene
    {
        /// <summary>
        /// A networked LobbyPlayer, built as an asset through Engine.BuildAsset.
        /// </summary>
        public static LobbyPlayer PlayerPrefab() => Engine.BuildAsset(() =>
        {
            GameObject player = Host.Build.Object("LobbyPlayer");
            Host.Build.Add<NetworkIdentity>(player);
            return Host.Build.Add<LobbyPlayer>(player);
        });

        public static void Build()
        {
            GameObject servicesObject = Host.Build.Object("LobbyPlayersService");
            Host.Build.Add<NetworkIdentity>(servicesObject);
            // The service is networked, and the installer below gets this same instance.
            var playersService = Host.Build.Add<LobbyPlayersService>(servicesObject);

            GameObject context = Host.Build.Object("SceneContext");
            // The installer is the SceneContext's only installer.
            var installer = Host.Build.Add<LobbyInstaller>(context, ("_playersService", playersService));
            Host.Build.Add<SceneContext>(context, ("_installers", new List<MonoInstaller> { installer }));

            Transform canvas = Host.Build.Add<Canvas>("Canvas", null).transform;
            Transform lobby = Host.Build.Object("Lobby", canvas).transform;
            Host.Build.Add<LobbyView>(lobby.gameObject,
                ("_inviteFriendsButton", Host.Build.Button("InviteButton", lobby, "Invite")),
                ("_readyButton", Host.Build.Button("ReadyButton", lobby, "Ready")),
                ("_notReadyButton", Host.Build.Button("NotReadyButton", lobby, "Not ready")),
                ("_startGameButton", Host.Build.Button("StartGameButton", lobby, "Start")),
                ("_quitGameButton", Host.Build.Button("QuitGameButton", lobby, "Quit")),
                ("_playerElementPrefab", RowPrefab()),
                ("_listContainer", Host.Build.Object("PlayerList", lobby).transform));

            SkinCustomization(canvas);
        }

        private static LobbyPlayerListElementView RowPrefab() => Engine.BuildAsset(() =>
        {
            GameObject row = Host.Build.Object("PlayerRow");
            return Host.Build.Add<LobbyPlayerListElementView>(row,
                ("_playerName", Host.Build.Text("PlayerName", row.transform)),
                ("_toggle", Host.Build.Add<Toggle>("ReadyToggle", row.transform)));
        });

        private static void SkinCustomization(Transform canvas)
        {
            // One count, 8, goes to the view and to both colour choices, so each colour choice has
            // one entry per colour.
            const int colorsCount = 8;
            // The preview has no parent, so it sits outside the canvas.
            Transform preview = Host.Build.Object("SkinPreview").transform;
            var heads = new List<SerializedPair<GameObject, List<Renderer>>>();

            // Three heads, each a child of the preview with a single MeshRenderer in its list.
            for (int i = 0; i < 3; i++)
            {
                GameObject head = Host.Build.Object("Head" + i, preview);
                heads.Add(new SerializedPair<GameObject, List<Renderer>>(head,
                    new List<Renderer> { Host.Build.Add<MeshRenderer>("HeadMesh" + i, head.transform) }));
            }

            // The body has one renderer, given as _bodyMainRenderers.
            var body = Host.Build.Add<MeshRenderer>("BodyMesh", preview);
            Transform skins = Host.Build.Object("SkinCustomization", canvas).transform;
            Host.Build.Add<SkinCustomizationView>(skins.gameObject,
                ("_heads", heads),
                ("_bodyMainRenderers", new List<Renderer> { body }),
                ("_colorsCount", colorsCount),
                ("_headChoice", Choice("Head", skins, heads.Count)),
                ("_headColorChoice", Choice("HeadColor", skins, colorsCount)),
                ("_bodyMainColorChoice", Choice("BodyColor", skins, colorsCount)));
        }

        /// <summary>
        /// Builds a choice view with count entries, each with a RectTransform and a label. Objects
        /// are numbered from 0 and labels from 1, so count 3 for Head gives HeadChoice0 to
        /// HeadChoice2 labelled Head 1 to Head 3.
        /// </summary>
        private static SkinCustomizationChoiceView Choice(string name, Transform parent, int count)
        {
            Transform root = Host.Build.Object(name + "Choice", parent).transform;
            var choices = new List<RectTransform>();

            for (int i = 0; i < count; i++)
            {
                RectTransform choice = Host.Build.Object($"{name}Choice{i}", root).AddComponent<RectTransform>();
                Host.Build.Text($"{name}Choice{i}Label", choice, $"{name} {i + 1}");
                choices.Add(choice);
            }

            // The next and previous buttons are siblings of the entries under the same root.
            return Host.Build.Add<SkinCustomizationChoiceView>(root.gameObject,
                ("_nextButton", Host.Build.Button(name + "Next", root, ">")),
                ("_prevButton", Host.Build.Button(name + "Prev", root, "<")),
                ("_choices", choices));
        }
    }
}
