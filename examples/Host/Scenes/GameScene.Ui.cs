/*
 * Builds the Game scene's UI under Canvas. It makes a HUD whose PlayerHUD takes its texts, notice
 * groups, lose panel and stamina bar, and a money counter. It adds a pause menu with a player list
 * and the same settings panel the main menu builds. Last comes a networked message panel with an
 * OK button. Notice and LoseScreen return the pieces PlayerHUD is wired to. PlayerRowPrefab builds
 * the row asset that the player list spawns per player.
 */
using System.Collections.Generic;
using Game.Infrastructure.Core.UI.MessageHandler;
using Game.Infrastructure.Core.UI.Pause;
using Game.Infrastructure.Core.UI.Player;
using Game.Infrastructure.Core.UI.PlayerList;
using Game.Infrastructure.Core.UI.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>The Game scene's UI: HUD, lose panel, pause menu with settings and player list, message panel.</summary>
    public static partial class GameScene
    {
        static partial void BuildUi()
        {
            // Every view built here sits under the scene's Canvas, set in GameScene.Build before
            // BuildUi runs.
            Transform hud = Host.Build.Object("HUD", Canvas).transform;
            var stamina = Host.Build.Add<CanvasGroup>("Stamina", hud);
            // The stamina group starts fully transparent, so the bar is hidden until PlayerHUD
            // changes it.
            stamina.alpha = 0f;
            // Notice passes each label out, and the next pair wires it to PlayerHUD. The
            // payment-overdue label has fixed text and is discarded.
            Host.Build.Add<PlayerHUD>(hud.gameObject,
                ("_moneyText", Host.Build.Text("MoneyText", hud)),
                ("_healthText", Host.Build.Text("ChargeText", hud)),
                ("_losePanel", LoseScreen()),
                ("_attentionPanel", Notice("Attention", hud, "", out TMP_Text attention)),
                ("_attentionText", attention),
                ("_arrivedPanel", Notice("Arrived", hud, "", out TMP_Text days)),
                ("_arrivedDaysRemainingText", days),
                ("_paymentOverduePanel", Notice("PaymentOverdue", hud, "Payment overdue", out _)),
                ("_orderEndPanel", Notice("OrderEnd", hud, "", out TMP_Text revenue)),
                ("_orderRevenueText", revenue),
                ("_staminaFillImage", Host.Build.Add<Image>("StaminaFill", stamina.transform)),
                ("_staminaCanvas", stamina));

            // A separate view under the Canvas, outside the HUD, with one text for the counted
            // money.
            GameObject countMoney = Host.Build.Object("CountMoney", Canvas);
            Host.Build.Add<CountMoneyView>(countMoney, ("_countMoneyText", Host.Build.Text("CountMoneyText", countMoney.transform)));

            Transform pause = Host.Build.Object("Pause", Canvas).transform;
            Transform panel = Host.Build.Object("PausePanel", pause, false).transform;
            SettingsView settings = MainMenuScene.SettingsPanel(pause);
            // SettingsView.Start shows the panel, so it must first start on Show.
            settings.gameObject.SetActive(false);
            Host.Build.Add<PauseView>(pause.gameObject,
                ("_pausePanel", panel.gameObject),
                ("_continueButton", Host.Build.Button("ContinueButton", panel, "Continue")),
                ("_settingsButton", Host.Build.Button("SettingsButton", panel, "Settings")),
                ("_leaveButton", Host.Build.Button("LeaveButton", panel, "Leave")),
                ("_settingsView", settings));
            // Under the pause panel, so the list is part of that panel.
            GameObject list = Host.Build.Object("PlayerList", panel);
            Host.Build.Add<PlayerListView>(list, ("_playerListElementViewPrefab", PlayerRowPrefab()), ("_content", Rect("PlayerListContent", list.transform)));

            GameObject handler = Host.Build.Object("MessageHandler", Canvas);
            // The panel gets a RectTransform added, and its text and dismiss button are its
            // children.
            RectTransform message = Rect("MessagePanel", handler.transform);
            Host.Build.Add<NetworkMessageHandler>(handler,
                ("_panel", message),
                ("_messageText", Host.Build.Text("MessageText", message)),
                ("_applyButton", Host.Build.Button("DismissButton", message, "OK")));
        }

        /// <summary>
        /// Makes a CanvasGroup on a new child of parent, with a label child named name + "Text" set
        /// to text. It returns the group, so PlayerHUD can show or hide the notice as a whole, and
        /// hands the label out for callers that change its text.
        /// </summary>
        private static CanvasGroup Notice(string name, Transform parent, string text, out TMP_Text label)
        {
            var group = Host.Build.Add<CanvasGroup>(Host.Build.Object(name, parent, false));
            label = Host.Build.Text(name + "Text", group.transform, text);
            return group;
        }

        /// <summary>Outside the HUD, which hides while everyone is dead and spectating.</summary>
        private static LosePanel LoseScreen()
        {
            // Parented to Canvas rather than the HUD, so hiding the HUD leaves it in place.
            GameObject root = Host.Build.Object("Lose", Canvas);
            Transform panel = Host.Build.Object("LosePanel", root.transform, false).transform;
            Host.Build.Text("LoseText", panel, "Quota failed");
            return Host.Build.Add<LosePanel>(root,
                ("_panel", panel.gameObject),
                ("_mainMenuButton", Host.Build.Button("MainMenuButton", panel, "Main menu")),
                ("_retryButton", Host.Build.Button("RetryButton", panel, "Retry")));
        }

        /// <summary>
        /// The row is built through Engine.BuildAsset and passed to PlayerListView as a prefab, not
        /// placed in the scene.
        /// </summary>
        private static PlayerListElementView PlayerRowPrefab() => Engine.BuildAsset(() =>
        {
            Transform row = Host.Build.Object("PlayerListRow").transform;
            RectTransform volume = Rect("VolumeContainer", row);
            // The Kick container is the only entry in _disableOnHost.
            RectTransform kick = Rect("Kick", row);
            // The volume slider runs from 0 to 2 and starts at its top, 2.
            Slider slider = Host.Build.Slider("VolumeSlider", volume, 0f, 2f);
            slider.value = 2f;
            // One 64 by 64 texture serves as both the RawImage's texture and _defaultAvatar, so a
            // new row starts by showing the default avatar.
            var avatar = new Texture2D(64, 64);
            return Host.Build.Add<PlayerListElementView>(row.gameObject,
                ("_avatarImage", Host.Build.Add<RawImage>("Avatar", row, ("_texture", avatar))),
                ("_playerName", Host.Build.Text("PlayerListName", row)),
                ("_kickButton", Host.Build.Button("KickButton", kick, "Kick")),
                ("_defaultAvatar", avatar),
                ("_outputVolumeSlider", slider),
                ("_outputVolumeContainer", volume),
                ("_disableOnHost", new List<RectTransform> { kick }));
        });

        /// <summary>
        /// Adds a RectTransform on a new object, so the UI parts under it can be laid out.
        /// </summary>
        private static RectTransform Rect(string name, Transform parent) =>
            Host.Build.Object(name, parent).AddComponent<RectTransform>();
    }
}
