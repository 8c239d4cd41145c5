/*
 * Drives end-to-end ship scenarios through HostRun. Each test builds a command script, runs it
 * once, then checks the captured text output and any save files left in the run's data directory.
 * Play puts ToGame, the menu clicks that host and start a game, in front of every script and
 * flattens the shared step groups Fly, Die and Outside into it. Screens cuts the output at each
 * "== screen" marker, and Count counts literal occurrences. WithSave seeds a save file before the
 * run starts, and ShopTests reuses it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShipTests
    {
        private static readonly string[] ToGame = { "click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1", "click StartGameButton", "wait 0.2" };
        private static readonly string[] Fly = { "look Lever", "hold e 0.6", "wait 6" };
        private static readonly string[] Die = { "menu SteamPlayer(Clone) Suicide" };
        private static readonly string[] Outside = { "look Entrance", "hold w 2" };

        /// <summary>
        /// Each part may be a single command string or a string[] of commands, which is flattened
        /// in place; any other type makes the cast throw InvalidCastException. For example,
        /// Play(Fly, "screen") gives the six ToGame steps, then the three Fly steps, then "screen".
        /// </summary>
        private static string[] Play(params object[] parts) =>
            ToGame.Concat(parts.SelectMany(p => p as string[] ?? new[] { (string)p })).ToArray();

        /// <summary>
        /// Skip(1) drops the text printed before the first screen command, so screens[i] runs from
        /// the (i+1)th marker to the next marker or to the end of the output.
        /// </summary>
        private static string[] Screens(HostRun run) => run.Output.Split("== screen").Skip(1).ToArray();

        /// <summary>
        /// Regex.Escape makes the part match literally, so parentheses, dots or dollar signs in it
        /// are not read as pattern syntax. Matches do not overlap.
        /// </summary>
        private static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        /// <summary>
        /// The save must be on disk before Run is called, so a Saves folder is created and written
        /// in the new run's DataDir first. Callers then call Run on the returned instance and read
        /// its Output.
        /// </summary>
        internal static HostRun WithSave(string file, string json)
        {
            var run = new HostRun();
            Directory.CreateDirectory(Path.Combine(run.DataDir, "Saves"));
            File.WriteAllText(Path.Combine(run.DataDir, "Saves", file), json);
            return run;
        }

        [Fact]
        public void LeverFliesToStationShowsDaysRemainingAndOpensDoors()
        {
            // The three screens come while aiming at the lever, right after holding e for the
            // flight, and after the six-second wait.
            var run = new HostRun().Run(Play("look Lever", "wait 0.1", "screen", "hold e 0.6", "screen", "wait 6", "screen"));
            string[] screens = Screens(run);

            Assert.Contains("text InteractionHint: Fly to the order", screens[0]);
            Assert.DoesNotContain("InteractionHint: ", screens[1]);
            Assert.Contains(": Game, GenerationTest (host)", screens[2]);
            Assert.Contains("text ArrivedText: 3", screens[2]);
            Assert.Contains("text InteractionHint: Return", screens[2]);
            Assert.Contains("[Audio] DoorAudio plays DoorOpen", run.Output);
        }

        [Fact]
        public void ReturnWarnsKillsThoseOutsideDestroysItemsOutsideSavesThoseAboardAndRespawnsTheDead()
        {
            // Kefir is dropped aboard while the Scanner stays selected and is carried out through
            // Outside, so only Kefir should survive the return.
            var run = new HostRun().Run(Play(Fly, HostRun.North, "look Scanner", "hold e 0.1", "press 2", "look Kefir", "hold e 0.1", HostRun.South,
                "hold g 0.1", "press 1", "look Lever", "hold e 0.6", Outside, "wait 1", "screen", "wait 9.5", "screen", "wait 5.2", "screen"));
            string[] screens = Screens(run);

            // Screen 0 comes one second after leaving the ship. The attention text may carry an
            // alpha suffix, so the pattern accepts it optionally before the line break.
            Assert.Matches(@"text AttentionText: [78]( \(alpha [\d.]+\))?\n", screens[0]);
            Assert.Contains("[Ship]: Player out the ship", run.Output);
            Assert.Contains("charge 0,", screens[1]);
            Assert.DoesNotContain("text ChargeText", screens[1]);
            Assert.Contains("Day passed, current: { number: 0, quota: 150, remaining: 2 }", run.Output);
            Assert.Contains("position (0, 0, 0), stamina 100, charge 100,", screens[2]);
            Assert.Contains("text OrderEndText: 0", screens[2]);
            Assert.DoesNotContain("Scanner", screens[2]);
            // Exactly one "Id" in the ship save means one item was stored. The Scanner is looked
            // for by the decimal text of its Animator.StringToHash value.
            string save = run.File("Saves/ship_save.json");
            Assert.Equal(1, Count(save, "\"Id\""));
            Assert.DoesNotContain(Animator.StringToHash("Scanner").ToString(), save);
        }

        [Fact]
        public void ShipReturnsByItselfWhenEveryoneIsDead()
        {
            // Die kills the only player right after arrival, and the 16-second wait gives the ship
            // time to close its doors and return with nobody pulling the lever.
            var run = new HostRun().Run(Play(Fly, Die, "wait 16", "screen"));

            Assert.Contains("[Audio] DoorAudio plays DoorClose", run.Output);
            Assert.Contains("Day passed, current: { number: 0, quota: 150, remaining: 2 }", run.Output);
            Assert.Contains("charge 100,", Screens(run)[0]);
        }

        [Fact]
        public void OverdueQuotaShowsNoticeKillsEveryoneClearsSavesAndShowsLosePanelWhoseRetryReloadsAPlayableGame()
        {
            // One remaining day makes this flight's return overdue. The empty player_1.json stands
            // for a player save that the loss must delete.
            var run = WithSave("quota_save.json", "{\"_quotaNumber\":0,\"_remainingDays\":1}");
            File.WriteAllText(Path.Combine(run.DataDir, "Saves/player_1.json"), "{}");
            run.Run(Play(Fly, "hold e 0.6", "wait 15.2", "screen", "wait 3", "screen", "wait 4", "screen", "click RetryButton", "wait 0.3", "hold w 0.5", "screen"));
            string[] screens = Screens(run);

            Assert.Contains("Removed all money: 0", run.Output);
            Assert.Contains("text PaymentOverdueText: Payment overdue", screens[0]);
            Assert.DoesNotContain("text InteractionHint: Fly to the order", screens[0]);
            Assert.Contains("charge 0,", screens[1]);
            Assert.Contains("text LoseText: Quota failed", screens[2]);
            Assert.Contains("button RetryButton", screens[2]);
            Assert.False(File.Exists(Path.Combine(run.DataDir, "Saves/player_1.json")));
            // Taking only the text after "Quota expired" proves the quota was initialized again
            // after expiry, not just at startup.
            Assert.Contains("Quota initialized, current: { number: 0, quota: 150, remaining: 3 }", run.Output.Split("Quota expired")[1]);
            // screens[3] follows the Retry click and half a second of walking, which shows that
            // the reloaded game accepts input.
            Assert.Contains("cursor: hidden, locked", screens[3]);
            Assert.Contains("player: WalkingState", screens[3]);
        }

        [Fact]
        public void LockedShredderIsCoveredAndOnceBoughtPaysOnceForAnItemDroppedInAndTakesAPlayersCharge()
        {
            // Starting two days before the quota lets EarnThreeTickets reach the deposit and earn
            // the three tickets that buy the Shredder.
            var run = WithSave("quota_save.json", ShopTests.TwoDaysBeforeQuota);
            run.Run(Play(HostRun.North, "look Kefir", "hold e 0.1", HostRun.South, "look Shredder", "hold g 0.3", "wait 1", ShopTests.EarnThreeTickets,
                "look ShopNext", "hold e 0.4", "look ShopBuy", "hold e 0.4", "look Kefir(Clone)", "hold e 0.1", "look Shredder", "hold g 0.5",
                "wait 1", "screen", "look Shredder", "hold w 1", "screen"));
            string[] screens = Screens(run);

            // Everything before the purchase message belongs to the locked phase, and the first
            // drop onto the shredder there must not shred.
            Assert.DoesNotContain("ShredderAudio plays Shred", run.Output.Split("Item Shredder bought for 3!")[0]);
            // Exactly one payment proves that the dropped Kefir clone paid only once.
            Assert.Equal(1, Count(run.Output, "Added 15 money. Full: 15"));
            // screens[^2] is the screen after the drop, and screens[^1] is the one after walking
            // into the shredder.
            Assert.Contains("text MoneyText: 15$", screens[^2]);
            Assert.DoesNotContain("Kefir", screens[^2]);
            Assert.Contains("charge 0,", screens[^1]);
        }

        [Fact]
        public void DeadPlayerSpectatesLivingTeammatesNextAndPreviousThenTheShipWhenNoneIsLeft()
        {
            // Bob and Carol join before the host dies, so there are two living teammates to
            // spectate.
            var run = new HostRun().Run(Play("join Bob", "join Carol", "wait 0.1", Die, "wait 4", "screen",
                "press leftButton", "release leftButton", "wait 0.1", "screen", "press rightButton", "release rightButton", "wait 0.1", "screen",
                "drop Bob", "drop Carol", "wait 0.1", "press leftButton", "wait 0.1"));
            // Index 0 holds the output before the first disconnect, and index 2 holds the output
            // after the second, when no living player remains.
            string[] beforeAndAfterDrop = run.Output.Split(" disconnected");
            // Three netIds are expected: the first target, the other teammate after the left
            // press, then the first again after the right press. The left press after both drops
            // must add no follow.
            string[] followed = Regex.Matches(run.Output, @"SpectatorCamera follows SteamPlayer\(Clone\) \(netId (\d+)\)")
                .Select(m => m.Groups[1].Value).ToArray();

            Assert.Contains("charge 0,", beforeAndAfterDrop[0]);
            Assert.DoesNotContain("Warp view Enabled", beforeAndAfterDrop[0]);
            Assert.Equal(3, followed.Length);
            Assert.NotEqual(followed[0], followed[1]);
            Assert.Equal(followed[0], followed[2]);
            Assert.Contains("Warp view Enabled", beforeAndAfterDrop[2]);
        }

        [Fact]
        public void ItemsAboardAndQuotaAreSavedAndRestoredAtStart()
        {
            // The Scanner is dropped aboard while the Battery stays held, then a full flight and
            // return writes the ship and player saves.
            var first = new HostRun().Run(Play(HostRun.North, "look Battery", "hold e 0.1", "press 2", "look Scanner", "hold e 0.1", HostRun.South,
                "hold g 0.1", "press 1", Fly, "hold e 0.6", "wait 15.2"));
            var second = new HostRun();
            Directory.CreateDirectory(Path.Combine(second.DataDir, "Saves"));
            // Copying every save file into a fresh DataDir makes the second run start from what
            // the first run wrote.
            foreach (string file in Directory.GetFiles(Path.Combine(first.DataDir, "Saves")))
                File.Copy(file, Path.Combine(second.DataDir, "Saves", Path.GetFileName(file)));
            second.Run(Play("screen"));

            Assert.Equal(1, Count(first.File("Saves/ship_save.json"), "\"Id\""));
            Assert.Contains("remaining: 2 }", second.Output);
            Assert.Equal(2, Count(second.Output, "text ScannerModelScreen:"));
            Assert.Contains("image Slot1Icon: fill 1.00 BatteryIcon", second.Output);
            Assert.Contains("animator ClientHands: BatteryFppHands", second.Output);
        }

        [Fact]
        public void WarpShowsInsideTheShipAndPlaysWithCameraShakeWhileFlyingAndLightReachesShaders()
        {
            // The screens come before the flight, one second into it, after arrival, after walking
            // out, and after walking back aboard for the return flight.
            var run = new HostRun().Run(Play("screen", "look Lever", "hold e 0.6", "wait 1", "screen", "wait 7", "screen", "hold e 0.6",
                Outside, "screen", "hold s 1", "wait 7.5", "screen"));
            string[] screens = Screens(run);

            Assert.Contains("image WarpTunnel", screens[0]);
            Assert.Contains("light direction (0.32, 0.77, -0.56, 0.00)", screens[0]);
            Assert.DoesNotContain("effect WarpEffect", screens[0]);
            Assert.Matches(@"shake PlayerCamera: amplitude [1-9]", screens[1]);
            Assert.Contains("effect WarpEffect: playing", screens[1]);
            // Arrived, the warp fades out from its full amount in 2 s.
            Assert.DoesNotContain("effect WarpEffect", screens[2]);
            Assert.DoesNotContain("image WarpTunnel", screens[3]);
            Assert.Contains("image WarpTunnel", screens[4]);
            Assert.Contains("effect WarpEffect: playing", screens[4]);
        }
    }
}
