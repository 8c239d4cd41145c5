using System.Collections.Generic;
using Game.Infrastructure.Core.UI.MessageHandler;
using Game.Infrastructure.Core.UI.Pause;
using Game.Infrastructure.Core.UI.Player;
using Game.Infrastructure.Core.UI.PlayerList;
using Game.Infrastructure.Core.UI.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using B = Host.Build;

namespace Host.Scenes
{
    /// <summary>The Game scene's UI: HUD, lose panel, pause menu with settings and player list, message panel.</summary>
    public static partial class GameScene
    {
        static partial void BuildUi()
        {
            Transform hud = B.Object("HUD", Canvas).transform;
            var stamina = B.Add<CanvasGroup>("Stamina", hud);
            stamina.alpha = 0f;
            B.Add<PlayerHUD>(hud.gameObject,
                ("_moneyText", B.Text("MoneyText", hud)),
                ("_healthText", B.Text("ChargeText", hud)),
                ("_losePanel", LoseScreen()),
                ("_attentionPanel", Notice("Attention", hud, "", out TMP_Text attention)),
                ("_attentionText", attention),
                ("_arrivedPanel", Notice("Arrived", hud, "", out TMP_Text days)),
                ("_arrivedDaysRemainingText", days),
                ("_paymentOverduePanel", Notice("PaymentOverdue", hud, "Payment overdue", out _)),
                ("_orderEndPanel", Notice("OrderEnd", hud, "", out TMP_Text revenue)),
                ("_orderRevenueText", revenue),
                ("_staminaFillImage", B.Add<Image>("StaminaFill", stamina.transform)),
                ("_staminaCanvas", stamina));

            GameObject countMoney = B.Object("CountMoney", Canvas);
            B.Add<CountMoneyView>(countMoney, ("_countMoneyText", B.Text("CountMoneyText", countMoney.transform)));

            Transform pause = B.Object("Pause", Canvas).transform;
            Transform panel = B.Object("PausePanel", pause, false).transform;
            SettingsView settings = MainMenuScene.SettingsPanel(pause);
            // SettingsView.Start shows the panel, so it must first start on Show.
            settings.gameObject.SetActive(false);
            B.Add<PauseView>(pause.gameObject,
                ("_pausePanel", panel.gameObject),
                ("_continueButton", B.Button("ContinueButton", panel, "Continue")),
                ("_settingsButton", B.Button("SettingsButton", panel, "Settings")),
                ("_leaveButton", B.Button("LeaveButton", panel, "Leave")),
                ("_settingsView", settings));
            GameObject list = B.Object("PlayerList", panel);
            B.Add<PlayerListView>(list, ("_playerListElementViewPrefab", PlayerRowPrefab()), ("_content", Rect("PlayerListContent", list.transform)));

            GameObject handler = B.Object("MessageHandler", Canvas);
            RectTransform message = Rect("MessagePanel", handler.transform);
            B.Add<NetworkMessageHandler>(handler,
                ("_panel", message),
                ("_messageText", B.Text("MessageText", message)),
                ("_applyButton", B.Button("DismissButton", message, "OK")));
        }

        private static CanvasGroup Notice(string name, Transform parent, string text, out TMP_Text label)
        {
            var group = B.Add<CanvasGroup>(B.Object(name, parent, false));
            label = B.Text(name + "Text", group.transform, text);
            return group;
        }

        /// <summary>Outside the HUD, which hides while everyone is dead and spectating.</summary>
        private static LosePanel LoseScreen()
        {
            GameObject root = B.Object("Lose", Canvas);
            Transform panel = B.Object("LosePanel", root.transform, false).transform;
            B.Text("LoseText", panel, "Quota failed");
            return B.Add<LosePanel>(root,
                ("_panel", panel.gameObject),
                ("_mainMenuButton", B.Button("MainMenuButton", panel, "Main menu")),
                ("_retryButton", B.Button("RetryButton", panel, "Retry")));
        }

        private static PlayerListElementView PlayerRowPrefab() => Engine.BuildAsset(() =>
        {
            Transform row = B.Object("PlayerListRow").transform;
            RectTransform volume = Rect("VolumeContainer", row);
            RectTransform kick = Rect("Kick", row);
            Slider slider = B.Slider("VolumeSlider", volume, 0f, 2f);
            slider.value = 2f;
            var avatar = new Texture2D(64, 64);
            return B.Add<PlayerListElementView>(row.gameObject,
                ("_avatarImage", B.Add<RawImage>("Avatar", row, ("_texture", avatar))),
                ("_playerName", B.Text("PlayerListName", row)),
                ("_kickButton", B.Button("KickButton", kick, "Kick")),
                ("_defaultAvatar", avatar),
                ("_outputVolumeSlider", slider),
                ("_outputVolumeContainer", volume),
                ("_disableOnHost", new List<RectTransform> { kick }));
        });

        private static RectTransform Rect(string name, Transform parent) =>
            B.Object(name, parent).AddComponent<RectTransform>();
    }
}
