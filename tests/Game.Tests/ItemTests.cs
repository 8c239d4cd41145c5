using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class ItemTests
    {
        private static readonly string[] InGame =
            { "click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1", "click StartGameButton", "wait 0.3" };

        /// <summary>
        /// Plays in the Game scene; "aim X" looks at X and lets the view turn, "take X" then picks it up; "north" walks
        /// from the spawn to the items lying north of the ship, "south" back.
        /// </summary>
        private static string Play(params string[] commands) =>
            new HostRun().Run(InGame.Concat(commands.SelectMany(Expand)).ToArray()).Output;

        /// <summary>
        /// "aim" keeps every following word, so "aim 0 -30" passes both angles on. "take" matches
        /// only one following word; "take X Y" falls through to the last case and is passed on
        /// unchanged.
        /// </summary>
        private static IEnumerable<string> Expand(string command) => command.Split(' ') switch
        {
            ["aim", .. var x] => new[] { "look " + string.Join(" ", x), "wait 0.1" },
            ["take", var x] => new[] { "look " + x, "wait 0.1", "hold e 0.1" },
            ["north"] => HostRun.North,
            ["south"] => HostRun.South,
            _ => new[] { command }
        };

        [Fact]
        public void PickingUpFillsCurrentSlotWithItemStateAndTakenSlotLeavesItemLying()
        {
            string output = Play("north", "aim Battery", "screen", "hold e 0.1", "screen", "take Kefir", "screen", "look Battery",
                "press 2", "take Kefir", "screen");
            string[] screens = output.Split("== screen");
            string stuckGumTaken = Play("north", "take Gum", "south", "aim Wall", "hold g 1", "wait 1", "take Gum(Clone)", "screen").Split("== screen")[1];

            Assert.Contains("text InteractionHint: Pick Up", screens[1]);
            Assert.Contains("[Audio] Battery plays pickup", output);
            Assert.Contains("slot 1: Battery {\"Charge\":100.0}", screens[2]);
            Assert.Contains("image Slot1Icon: fill 1.00 BatteryIcon", screens[2]);
            // With the current slot taken, looking at the kefir shows no pick-up hint.
            Assert.DoesNotContain("Pick Up", screens[3]);
            // After pick-up the battery's object is inactive, so looking at it by name fails.
            Assert.Contains("no active Transform named Battery", output);
            Assert.Contains("slot 2: Kefir {\"IsConsumed\":false}", screens[4]);
            Assert.Contains("image Slot2Selected", screens[4]);
            Assert.DoesNotContain("image Slot1Selected", screens[4]);
            // The gum's reset to Default reaches the slot through the pick-up sound after it.
            Assert.Contains("slot 1: Gum {\"State\":0,", stuckGumTaken);
        }

        [Fact]
        public void HoldingInteractFillsBarAndTogglesLocker()
        {
            string output = Play("aim Locker", "press e", "wait 0.2", "screen", "wait 0.4", "release e", "wait 0.1", "screen", "hold e 0.6");
            string[] screens = output.Split("== screen");

            Assert.Contains("text InteractionHint: Open Locker", screens[1]);
            // 0.2 s into the hold gives 0.40, which fits a 0.5 s hold: 0.2 / 0.5 = 0.40. The
            // further 0.4 s completes it.
            Assert.Contains("image InteractionProgressFill: fill 0.40", screens[1]);
            Assert.Contains("[Audio] Locker plays locker_open", screens[1]);
            Assert.Contains("text InteractionHint: Close Locker", screens[2]);
            Assert.Contains("[Audio] Locker plays locker_close", screens[2]);
        }

        [Fact]
        public void HeldScannerAndHandsFollowSlotAndScanShowsNon()
        {
            string output = Play("north", "take Scanner", "press 2", "wait 0.1", "screen", "press 1", "aim 0 -30", "press leftButton",
                "wait 0.5", "screen", "wait 0.6", "release leftButton", "screen", "hold g 0.1", "wait 0.5", "screen");
            string[] screens = output.Split("== screen");

            // "press 2" selects the empty slot, so the scanner's screen and the scanner hands must
            // be gone.
            Assert.DoesNotContain("ScannerFppScreen", screens[1]);
            Assert.Contains("animator ClientHands: ClientHandsIdle", screens[1]);
            Assert.Contains("animator VisualHands: VisualHandsIdle", screens[1]);
            Assert.Contains("text UseHint: Scan", screens[2]);
            Assert.Contains("animator ClientHands: ScannerFppHands", screens[2]);
            Assert.Contains("animator VisualHands: ScannerTppHands", screens[2]);
            // Half-way after 0.5 s of holding; the extra 0.6 s finishes the scan.
            Assert.Contains("image UseProgressFill: fill 0.50", screens[2]);
            Assert.Contains("text ScannerFppScreen: NON", screens[3]);
            Assert.Contains("slot 1: Scanner {\"LastScannedReward\":-1}", screens[3]);
            // After being thrown, the model keeps showing the last scan result.
            Assert.Contains("text ScannerModelScreen: NON", screens[4]);
        }

        [Fact]
        public void ThrowChargesBarBackCancelsAndBatteryLosesChargeOnHardHits()
        {
            string output = Play("north", "take Battery", "south", "aim Wall", "press g", "wait 0.5", "screen", "press rightButton", "release g",
                "wait 0.1", "screen", "hold g 1", "wait 1.5", "take Battery(Clone)", "screen", "aim Wall", "hold g 1", "wait 1.5", "screen");
            string[] screens = output.Split("== screen");

            // 0.5 s of a held throw fills half the bar.
            Assert.Contains("image ThrowBar: fill 0.50", screens[1]);
            // The right button cancels the throw, so the bar resets and the battery stays in slot
            // 1.
            Assert.Contains("image ThrowBar: fill 0.00", screens[2]);
            Assert.Contains("slot 1: Battery {\"Charge\":100.0}", screens[2]);
            // Without single-line mode, ".*" stays within one line. Each "\n" therefore requires
            // the impact line to come straight after its discharge line, for two hits in a row.
            Assert.Matches(@"Battery\(Clone\) plays discharge.*\n.*Battery\(Clone\) plays impact \(one shot\)\n"
                + @".*Battery\(Clone\) plays discharge.*\n.*Battery\(Clone\) plays impact \(one shot\) at volume", screens[2]);
            // Two hard hits take the charge from 100 to 70.
            Assert.Contains("slot 1: Battery {\"Charge\":70.0}", screens[3]);
            // Only r, g, b are matched, so alpha is free.
            Assert.Contains("colour BatteryModel: RGBA(1.000, 0.900, 0.000", screens[4]);
        }

        [Fact]
        public void DyingPlayerDropsEveryItem()
        {
            string screen = Play("north", "take Battery", "press 2", "take Kefir", "menu SteamPlayer(Clone) Suicide", "wait 0.5", "screen").Split("== screen")[1];

            // "charge 0," shows the player is dead before the slots are checked.
            Assert.Contains("charge 0,", screen);
            Assert.DoesNotContain("slot ", screen);
        }

        [Fact]
        public void KefirIsDrunkOnceAndBreaksWhenThrownHard()
        {
            string output = Play("north", "take Kefir", "south", "press leftButton", "wait 1", "screen", "wait 1", "release leftButton", "press leftButton",
                "wait 0.5", "screen", "release leftButton", "aim Wall", "hold g 1", "wait 1", "look Kefir(Clone)");
            string[] screens = output.Split("== screen");

            Assert.Contains("text UseHint: Drink", screens[1]);
            // 1 s of a held drink gives 0.67, which fits a 1.5 s drink: 1 / 1.5 ≈ 0.67.
            Assert.Contains("image UseProgressFill: fill 0.67", screens[1]);
            Assert.Contains("slot 1: Kefir {\"IsConsumed\":true}", screens[2]);
            // A consumed kefir offers no further use, so the use hint and bar are gone.
            Assert.DoesNotContain("UseHint", screens[2]);
            Assert.DoesNotContain("UseProgress", screens[2]);
            Assert.Contains("[Audio] KefirSplash(Clone) plays splash", output);
            Assert.Contains("no active Transform named Kefir(Clone)", output);
        }

        [Fact]
        public void BatteryOnPedestalChargesWhileWheelTurnsUntilJumpDismountsWithoutAJump()
        {
            // The battery is first thrown hard so that it drops to 70 charge before it goes on the
            // pedestal.
            string output = Play("north", "take Battery", "south", "aim Wall", "hold g 1", "wait 1.5", "take Battery(Clone)", "aim ChargingPedestal",
                "screen", "hold leftButton 1.1", "aim ChargingWheel", "hold e 1.1", "aim ChargingWheel", "screen", "hold w 0.4",
                "press space", "wait 1", "take Battery(Clone)", "hold w 0.2", "screen");
            string[] screens = output.Split("== screen");

            Assert.Contains("text UseHint: Insert battery", screens[1]);
            Assert.Contains("player: WheelMovementState", screens[2]);
            // Space while on the wheel only dismounts; no jump state is ever entered.
            Assert.DoesNotContain("Entering JumpingState", output);
            Assert.Contains("text InteractionHint: Occupied", screens[2]);
            // The battery has left the slot for the pedestal.
            Assert.DoesNotContain("slot 1", screens[2]);
            // The pattern matches any added amount that starts with 0.7.
            Assert.Equal(20, Regex.Matches(output, @"\[ChargingPedestal\]: Added charge 0\.7").Count);
            // 70 + 20 × 0.7 = 84. Matching only the "83.9" prefix leaves room for float sums just
            // under 84.
            Assert.Contains("slot 1: Battery {\"Charge\":83.9", screens[3]);
        }

        [Fact]
        public void GravityGunLiftsItemsInItsConeUntilReleased()
        {
            string output = Play("north", "take GravityGun", "aim Battery", "wait 1", "press leftButton", "wait 0.5", "screen", "release leftButton",
                "wait 0.1");
            string[] screens = output.Split("== screen");

            // screens[0] ends at the first dump, so both loops must start while the button is
            // still held.
            Assert.Contains("[Audio] GravityGunFppBeam plays beam (loop)", screens[0]);
            Assert.Contains("[Audio] BatteryGrabbedVfx plays grabbed (loop)", screens[0]);
            // The screwdriver must not be grabbed, though it lies near the battery.
            Assert.DoesNotContain("ScrewdriverGrabbedVfx", output);
            // The stops come after the dump because the button is released after "screen".
            Assert.Contains("[Audio] BatteryGrabbedVfx stops grabbed", screens[1]);
            Assert.Contains("[Audio] GravityGunFppBeam stops beam", screens[1]);
        }

        [Fact]
        public void ItemsFallInsideGravityZoneFloatOutsideAndGumSticksToWhatItHitsAndFollowsIt()
        {
            string output = Play("north", "take Battery", "aim 180 -70", "hold g 0.6", "wait 3", "take Scanner", "aim 180 -70", "hold g 1",
                "wait 4", "take Gum", "aim -45 45", "hold g 0.2", "wait 0.5", "screen", "look 180 0", "hold w 1", "screen");
            string[] letGoOutside = Play("north", "take Scanner", "look -90 0", "hold w 5", "wait 0.5", "press g", "release g", "wait 0.5",
                "aim Scanner(Clone)", "screen", "wait 5", "aim Scanner(Clone)", "screen").Split("== screen");
            string[] screens = output.Split("== screen");

            Assert.Contains("[Audio] Battery(Clone) plays impact", output);
            // The scanner thrown the same way as the battery must play no sound at all.
            Assert.DoesNotContain("Scanner(Clone) plays", output);
            // The scanner is let go outside the zone and aimed at again 5 s later. The first pitch
            // in each dump must be equal.
            Assert.Equal(Regex.Match(letGoOutside[1], @"pitch [\d.-]+").Value, Regex.Match(letGoOutside[2], @"pitch [\d.-]+").Value);
            Assert.Single(Regex.Matches(output, @"Gum\(Clone\) plays stick"));
            Assert.Contains("on SteamPlayer(Clone)", screens[1]);
            // Each match must give exactly three numbers; the aggregate yields the second dump
            // minus the first, per axis.
            float[] Moved(string pattern) => new[] { 1, 2 }.SelectMany(i => Regex.Match(screens[i], pattern).Groups[1].Value.Split(", "))
                .Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).Chunk(3).Aggregate((a, b) => b.Zip(a, (x, y) => x - y).ToArray());
            // Walking 1 s after "look 180 0" moves the player more than 1 unit along negative z.
            Assert.True(Moved(@"position \(([^)]*)\)")[2] < -1f);
            // The gum stuck on the player moves with it, to within 0.02 on every axis.
            Assert.Equal(Moved(@"position \(([^)]*)\)"), Moved(@"item Gum\(Clone\) at \(([^)]*)\)"), (a, b) => System.Math.Abs(a - b) < 0.02f);
        }
    }
}
