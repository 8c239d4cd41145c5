/*
 * Drives the station start room's repairs in a hosted game and checks hints, meshes, sounds and
 * money in the output. Enter takes the player from game start into the station. Aim turns a world
 * point into a look command from the arrival camera, Fill scripts collecting batteries and
 * inserting them into a fuse box, and Circle scripts the mouse circling that turns screws.
 * RepairStartRoom chains these into the room's full repair. Each test splits the output at its
 * screen dumps, so every later part opens with one dump followed by the log of the commands after
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The station start room's repairables, seen from the arrival point (camera at 0, 1.6, -2):
    /// fuse boxes at x = ±1.5 and the ventilation's screws over the exit, a hole in the floor with
    /// its repair point at its edge; full batteries lie at x &lt; 0, dropped ones (85 charge) at x &gt; 0.
    /// </summary>
    public class RepairableTests
    {
        /// <summary>
        /// Indices 0–5 reach the game, 6–8 pull the lever and wait, and 9–12 walk into the station;
        /// the scanner test splits the script at 6, and RepairStartRoom starts at 9.
        /// </summary>
        private static readonly string[] Enter = { "click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1", "click StartGameButton",
            "wait 0.2", "look Lever", "hold e 0.6", "wait 6", "look Entrance", "hold w 4", "look Entrance", "hold e 1.1" };
        /// <summary>
        /// Light meshes carry a colour prefix; Red or White prepended to this names the room's
        /// lights in each state.
        /// </summary>
        private const string StartRoomLights = "Lights in GenerationTest at (0.00, 3.98, 0.00)";

        private static (string output, string[] parts) Run(IEnumerable<string> commands)
        {
            string output = new HostRun().Run(Enter.Concat(commands).ToArray()).Output;
            // Part 0 is the log before the first dump.
            return (output, output.Split("== screen"));
        }

        /// <summary>
        /// Yaw is atan2(x, z + 2) and pitch is the negated elevation seen from the camera at (0,
        /// 1.6, −2). For example, the box at (1.5, 1.4, −3.85) gives yaw ≈ 141 and pitch ≈ 4.8, a
        /// slight downward look because the target is below eye height. Invariant formatting keeps
        /// "." as the decimal point.
        /// </summary>
        internal static string Aim(double x, double y, double z) =>
            FormattableString.Invariant($"look {Math.Atan2(x, z + 2) * 180 / Math.PI} {-Math.Atan2(y - 1.6, Math.Sqrt(x * x + (z + 2) * (z + 2))) * 180 / Math.PI}");

        /// <summary>Takes the batteries lying at these x into slots 1-4, opens the box at boxX and inserts them one by one.</summary>
        internal static IEnumerable<string> Fill(double boxX, params double[] batteries) =>
            batteries.SelectMany((x, i) => new[] { $"hold {i + 1} 0.02", Aim(x, 0.1, -0.8), "hold e 0.1" })
                .Concat(new[] { Aim(boxX, 1.4, -3.85), "wait 0.1", "hold e 1.1" })
                .Concat(batteries.SelectMany((_, i) => new[] { $"hold {i + 1} 0.02", "hold leftButton 1.1" }))
                .Append("screen");

        /// <summary>Mouse motion round a circle, an eighth of a turn a frame, clockwise (sign 1) or not.</summary>
        internal static IEnumerable<string> Circle(int eighths, int sign = 1) => Enumerable.Range(0, eighths).SelectMany(k =>
        {
            // Steps are π/4 apart; sign −1 walks the angles the other way.
            double a = sign * k * Math.PI / 4, b = a + sign * Math.PI / 4;
            // Each step moves the mouse along a chord of a radius-1000 circle from angle a to
            // angle b; for k = 0 and sign 1 that is (707, −293), and the 0.02 s wait lets each
            // move register as its own motion.
            return new[] { FormattableString.Invariant($"mouse {1000 * (Math.Sin(b) - Math.Sin(a)):0} {1000 * (Math.Cos(b) - Math.Cos(a)):0}"), "wait 0.02" };
        });

        /// <summary>
        /// From aboard, docked: enters the station, repairs the start room's fuse box at x = 1.5, ventilation and hole
        /// ($150 in all), throws the screwdriver away and comes back aboard.
        /// </summary>
        internal static IEnumerable<string> RepairStartRoom() => Enter.Skip(9).Concat(Fill(1.5, -1.8, -1.4, -1, -0.6))
            .Concat(new[] { "hold 1 0.02", Aim(-0.2, 0.02, -0.8), "hold e 0.1", "hold 2 0.02", Aim(0.2, 0.01, -0.8), "hold e 0.1",
                "hold 1 0.02", Aim(-0.35, 3, -3.85), "wait 0.1", "press leftButton" })
            .Concat(Circle(26)).Concat(new[] { "release leftButton", "wait 1.1", Aim(0.35, 3, -3.85), "wait 0.1", "press leftButton" })
            .Concat(Circle(26)).Concat(new[] { "release leftButton", "wait 0.1", "hold 2 0.02", Aim(0.75, 0.05, 0.2), "wait 0.1",
                "hold leftButton 1.1", "hold 1 0.02", "hold g 0.1", "look Exit", "hold e 1.1", "wait 0.1" });

        /// <summary>
        /// Lists the fuse-box sounds of one part, in order, separated by spaces.
        /// </summary>
        private static string Jingles(string part) =>
            string.Join(" ", Regex.Matches(part, @"FuseBoxAudio plays (FuseJingle\d|FuseLose|FuseWin)").Select(m => m.Groups[1].Value));

        [Fact]
        public void ScannerAimedAtARepairableShowsItsReward()
        {
            // The scanner is fetched after the game starts and before the lever, by going north
            // and back south with HostRun's scripts; the box at x = −1.5 is then aimed at and
            // scanned for 2 s.
            string[] commands = Enter.Take(6).Concat(HostRun.North).Concat(new[] { "look Scanner", "wait 0.1", "hold e 0.1" })
                .Concat(HostRun.South).Concat(Enter.Skip(6))
                .Concat(new[] { Aim(-1.5, 1.4, -3.85), "wait 0.1", "hold leftButton 2", "screen" }).ToArray();

            Assert.Contains("text ScannerFppScreen: $50", new HostRun().Run(commands).Output);
        }

        [Fact]
        public void FourBatteriesShortOfTheChargeLoseAndEnoughRepairTheBoxOncePayingLockingItAndLightingTheRoom()
        {
            // For battery i, Fill selects slot i+1, aims at the battery on the floor and takes it
            // with e. It then aims at the box, holds e to open it, inserts each slot's battery
            // with a held left button, and dumps once. Here the box at −1.5 gets the four dropped
            // batteries and loses, while the box at 1.5 gets the full ones and wins.
            var (output, parts) = Run(Fill(-1.5, 0.6, 1, 1.4, 1.8).Concat(Fill(1.5, -1.8, -1.4, -1, -0.6)));

            Assert.Equal("FuseJingle1 FuseJingle2 FuseJingle3 FuseLose", Jingles(parts[0]));
            // Part 1 opens with the dump after the losing attempt, showing no money and red
            // lights; its log then holds the winning jingles and the panel closing.
            Assert.Contains("text MoneyText: 0$", parts[1]);
            Assert.Contains("mesh Red" + StartRoomLights, parts[1]);
            Assert.Equal("FuseJingle1 FuseJingle2 FuseJingle3 FuseWin", Jingles(parts[1]));
            Assert.Contains("FuseBoxAudio plays PanelClose", parts[1]);
            // After the win the box is blocked, 50 is paid exactly once, and the lights turn
            // white.
            Assert.Contains("text InteractionHint: Blocked", parts[2]);
            Assert.Contains("text MoneyText: 50$", parts[2]);
            Assert.Single(Regex.Matches(output, "Added 50 money"));
            Assert.Contains("mesh White" + StartRoomLights, parts[2]);
            Assert.DoesNotContain("mesh Red" + StartRoomLights, parts[2]);
        }

        [Fact]
        public void ScrewsTurnedClockwiseRepairTheVentilationAndAPatchOnTheHolesRepairPointRepairsTheHole()
        {
            // Slot 1 takes the item at x −0.2 and slot 2 the patch at x 0.2. Eight
            // counter-clockwise steps leave the left screw out at z −3.79 with the Tighten hint,
            // and 26 clockwise steps, three and a quarter turns, then drive it flush at −3.85.
            var (_, parts) = Run(new[] { "hold 1 0.02", Aim(-0.2, 0.02, -0.8), "hold e 0.1", "hold 2 0.02", Aim(0.2, 0.01, -0.8), "hold e 0.1",
                    "hold 1 0.02", Aim(-0.35, 3, -3.85), "wait 0.1", "press leftButton" }
                .Concat(Circle(8, -1)).Append("screen").Concat(Circle(26))
                .Concat(new[] { "release leftButton", "wait 1.1", "screen", Aim(0.35, 3, -3.85), "wait 0.1", "press leftButton" })
                .Concat(Circle(26))
                .Concat(new[] { "release leftButton", "wait 0.1", "screen", "hold 2 0.02", Aim(0.75, 0.05, 0.2), "wait 0.1",
                    "press leftButton", "wait 0.5", "screen", "wait 0.6", "release leftButton", "screen" }));

            Assert.Contains("text UseHint: Tighten", parts[1]);
            Assert.Contains("mesh ScrewHead in GenerationTest at (-0.35, 3.00, -3.79)", parts[1]);
            Assert.Contains("mesh ScrewHead in GenerationTest at (-0.35, 3.00, -3.85)", parts[2]);
            Assert.DoesNotContain("mesh ScrewScreen in GenerationTest at (-0.35", parts[2]);
            // One screw alone pays nothing and leaves the lights red; the second screw pays 70 and
            // lights the room.
            Assert.Contains("text MoneyText: 0$", parts[2]);
            Assert.Contains("mesh Red" + StartRoomLights, parts[2]);
            Assert.Contains("text MoneyText: 70$", parts[3]);
            Assert.Contains("mesh White" + StartRoomLights, parts[3]);
            // Half a second of the hold fills the progress to 0.50, so a full patch takes 1 s at
            // this rate; the patch mesh already shows and the hiss has stopped before completion.
            Assert.Contains("image UseProgressFill: fill 0.50", parts[4]);
            Assert.Contains("mesh PatchMesh in GenerationTest at (0.00, 0.06, 0.20)", parts[4]);
            Assert.Contains("mesh HoleMesh in GenerationTest at (0.00, 0.00, 0.20)", parts[4]);
            Assert.Contains("Hole(Clone) stops HoleHiss", parts[4]);
            // Completion pays 30 more, consumes the patch from slot 2 and removes the hole mesh.
            Assert.Contains("text MoneyText: 100$", parts[5]);
            Assert.DoesNotContain("slot 2: Patch", parts[5]);
            Assert.Contains("mesh PatchMesh in GenerationTest at (0.00, 0.06, 0.20)", parts[5]);
            Assert.DoesNotContain("mesh HoleMesh in GenerationTest at (0.00, 0.00, 0.20)", parts[5]);
        }
    }
}
