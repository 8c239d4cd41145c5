using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class GameUiTests
    {
        /// <summary>
        /// The green channel is 2.000, above 1, so this is printed from a Color; a Color32 would
        /// clamp it to 255.
        /// </summary>
        private const string Green = "RGBA(0.200, 2.000, 0.400, 1.000)";

        /// <summary>
        /// Hosts, readies and starts so the given commands run in the Game scene. Ready comes
        /// before Start because StartGameButton is not interactable until the local player is
        /// ready.
        /// </summary>
        private static string[] InGame(params string[] commands) =>
            new[] { "click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1", "click StartGameButton", "wait 0.2" }
                .Concat(commands).ToArray();

        [Fact]
        public void HudShowsMoneyAndFullChargeInPercentAndTheIndicatorLightsEverySegment()
        {
            var run = new HostRun().Run(InGame("screen"));

            Assert.Contains("text MoneyText: 0$", run.Output);
            Assert.Contains("text CountMoneyText: 0", run.Output);
            Assert.Contains("text ChargeText: 100%", run.Output);
            Assert.Contains($"colour ChargeSegment1: {Green}", run.Output);
            Assert.Contains($"colour ChargeSegment3: {Green}", run.Output);
            // The pause menu buttons must be absent until escape is pressed.
            Assert.DoesNotContain("button ContinueButton", run.Output);
            Assert.DoesNotContain("button DismissButton", run.Output);
        }

        [Fact]
        public void ChargeTextFollowsTheDrainAndAtZeroHudHidesFootstepsStopAndVoiceGoesToSpectators()
        {
            var run = new HostRun().Run(InGame("wait 2", "screen", "look Lever", "hold e 0.6", "wait 10", "screen",
                "menu SteamPlayer(Clone) Suicide", "hold w 2", "wait 0.1", "screen"));
            // screens[0] is the output before the first "screen" command, so screens[1] is the
            // first dump.
            string[] screens = run.Output.Split("== screen");

            // The dump writes decimals with '.', hence the invariant culture.
            float charge = float.Parse(Regex.Match(screens[2], @"charge ([\d.]+),").Groups[1].Value, CultureInfo.InvariantCulture);

            // The trailing comma makes this match exactly 100 and not, say, 100.5.
            Assert.Contains("charge 100,", screens[1]);
            // An upper bound of 99.4 rounds to at most 99, so a drained charge can never be
            // printed as 100%.
            Assert.InRange(charge, 90f, 99.4f);
            // Math.Round rounds halves to even: 94.5 expects "94%".
            Assert.Contains($"text ChargeText: {Math.Round(charge)}%", screens[2]);
            Assert.Contains("charge 0", screens[3]);
            Assert.DoesNotContain("text ChargeText", screens[3]);
            Assert.DoesNotContain("text MoneyText", screens[3]);
            // Both lines must appear next to each other and in this order.
            Assert.Contains("[Audio] Voice outputs to SpectatorVoiceChat\n[Audio] MainMixer transitions to Dead over 1s", run.Output);
            // Splitting at the first SpectatorVoiceChat mention keeps only the output after death.
            // "hold w 2" walks there, yet it must play no footsteps.
            Assert.DoesNotContain("Foot plays", run.Output.Split("SpectatorVoiceChat")[1]);
        }

        [Fact]
        public void EscapePausesWithFreeCursorAndBackOrContinueResumesAndLeaveLeavesTheLobby()
        {
            var run = new HostRun().Run(InGame("press escape", "release escape", "press w", "wait 0.2", "screen", "release w",
                "click SettingsButton", "wait 0.1", "screen", "press escape", "release escape", "press w", "wait 0.2", "screen",
                "release w",
                "press escape", "release escape", "click ContinueButton", "wait 0.1", "screen",
                "press escape", "release escape", "click LeaveButton", "wait 0.2", "screen"));
            // screens[1] is paused, [2] is settings opened over the pause menu, [3] follows escape
            // from settings, [4] follows Continue and [5] follows Leave.
            string[] screens = run.Output.Split("== screen");

            Assert.Contains("cursor: visible, unlocked", screens[1]);
            Assert.Contains("player: IdleState", screens[1]);
            Assert.Contains("button ContinueButton", screens[1]);
            Assert.Contains("button LeaveButton", screens[1]);
            // The open tab is the one shown as not interactable.
            Assert.Contains("button InputTab (not interactable)", screens[2]);
            // A single escape from settings over the pause menu resumes the game outright: the
            // cursor is locked again and the pause buttons are gone.
            Assert.Contains("cursor: hidden, locked", screens[3]);
            Assert.Contains("player: WalkingState", screens[3]);
            Assert.DoesNotContain("button ContinueButton", screens[3]);
            Assert.DoesNotContain("button InputTab", screens[3]);
            Assert.Contains("cursor: hidden, locked", screens[4]);
            Assert.DoesNotContain("button ContinueButton", screens[4]);
            Assert.Contains("[Steam] left lobby", run.Output);
            Assert.Contains(": MainMenu (offline)", screens[5]);
        }

        [Fact]
        public void PlayerListShowsOwnRowWithPersonaNameButNoKickButtonOrVolumeSlider()
        {
            var run = new HostRun().Run(InGame("press escape", "wait 0.1", "screen", "set VolumeSlider 1"));

            // Splitting gives one extra part before the first row, so skipping it leaves exactly
            // one part per row.
            Assert.Single(run.Output.Split("text PlayerListName:").Skip(1));
            Assert.Contains("text PlayerListName: Player", run.Output);
            Assert.DoesNotContain("KickButton", run.Output);
            // The own row has no volume slider, so setting it must fail with this message.
            Assert.Contains("> set VolumeSlider 1: no active Transform named VolumeSlider", run.Output);
        }

        [Fact]
        public void HostsKickOfAFriendSendsItTheReasonAndDropsItsConnection()
        {
            var run = new HostRun().Run(InGame("join Bob", "wait 0.2", "kick Bob", "wait 0.1", "drop Bob"));

            // The backreference requires the disconnect to be for the same connection id that got
            // the reject message, on the very next line.
            Assert.Matches(@"\[Net\] to (\d+): GameConnectionRejectMessage \{""Reason"":""You were kicked by the host.""\}\s+\[Net\] \1 disconnected", run.Output);
            // Dropping Bob after the kick must not log a second disconnect.
            Assert.Single(Regex.Matches(run.Output, @"\[Net\] \d+ disconnected"));
        }
    }
}
