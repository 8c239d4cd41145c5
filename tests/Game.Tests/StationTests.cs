/*
 * Checks the generated station scene through HostRun. Meshes parses each "mesh ... in
 * GenerationTest" line into a name, centre and size, and Rooms keeps only the room kinds. Inside
 * and the overlap check treat each room as an axis-aligned box. Start hosts a game and flies to
 * the station; Started runs it once with an extra second and a screen, and the first two tests
 * share its output. Run appends commands to Start and returns the screens, while Enter walks to
 * the entrance and uses it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
using Xunit;

namespace Game.Tests
{
    public class StationTests
    {
        private static readonly string[] Start = { "click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1",
            "click StartGameButton", "wait 0.2", "look Lever", "hold e 0.6", "wait 6" };
        private static readonly string[] Enter = { "look Entrance", "hold w 4", "look Entrance", "hold e 1.1" };
        private static readonly string[] RoomKinds = { "StartRoom", "Room", "Hallway", "Corner", "SpecialRoom" };
        /// <summary>
        /// Lazy runs the shared scenario only on first use and, in its default thread-safe mode,
        /// only once even if both tests ask for it at the same time.
        /// </summary>
        private static readonly Lazy<HostRun> Started = new(() => new HostRun().Run(Start.Append("wait 1").Append("screen").ToArray()));

        private static string[] Run(params string[] commands) =>
            new HostRun().Run(Start.Concat(commands).ToArray()).Output.Split("== screen").Skip(1).ToArray();

        private static (string name, float[] at, float[] size)[] Meshes(string screen) =>
            Regex.Matches(screen, @"mesh (\w+) in GenerationTest at \(([^)]*)\) size \(([^)]*)\)")
                .Select(m => (m.Groups[1].Value, Numbers(m.Groups[2].Value), Numbers(m.Groups[3].Value))).ToArray();

        /// <summary>
        /// InvariantCulture parses the dotted decimals the same way whatever the machine's locale
        /// is.
        /// </summary>
        private static float[] Numbers(string text) => text.Split(", ").Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();

        private static (string name, float[] at, float[] size)[] Rooms(string output) =>
            Meshes(output).Where(m => RoomKinds.Any(k => m.name == k + "Mesh")).ToArray();

        /// <summary>
        /// A point is inside when, on every axis, it lies within half the size plus 0.01 of the
        /// centre. For example, with the centre at x 0 and size 8, x 4.005 is inside and x 4.02 is
        /// not.
        /// </summary>
        private static bool Inside(float[] point, (string name, float[] at, float[] size) room) =>
            Enumerable.Range(0, 3).All(i => Math.Abs(point[i] - room.at[i]) <= room.size[i] / 2f + 0.01f);

        [Fact]
        public void SameInputBuildsSameStationWithoutOverlapsAndRandomRepairablesInDistinctRooms()
        {
            var rooms = Rooms(Started.Value.Output);
            // A second, independent run of the same script must give the same rooms in the same
            // order.
            var again = Rooms(new HostRun().Run(Start.Append("screen").ToArray()).Output);

            Assert.Equal(rooms.Select(r => $"{r.name} {string.Join(",", r.at)}"), again.Select(r => $"{r.name} {string.Join(",", r.at)}"));
            Assert.True(rooms.Length > 8, $"{rooms.Length} rooms");
            Assert.Contains(rooms, r => r.name == "SpecialRoomMesh");
            Assert.Contains(rooms, r => r.name == "HallwayMesh");

            for (int a = 0; a < rooms.Length; a++)
            {
                for (int b = a + 1; b < rooms.Length; b++)
                {
                    // Two boxes overlap only when the centre gap on every axis is under half their
                    // summed sizes minus 0.01, so rooms that share a wall do not count: two 8-wide
                    // rooms 8 apart give 8 < 7.99, which is false.
                    bool overlap = Enumerable.Range(0, 3).All(i =>
                        Math.Abs(rooms[a].at[i] - rooms[b].at[i]) < (rooms[a].size[i] + rooms[b].size[i]) / 2f - 0.01f);
                    Assert.False(overlap, $"{rooms[a].name} at {string.Join(",", rooms[a].at)} overlaps {rooms[b].name} at {string.Join(",", rooms[b].at)}");
                }
            }

            // Each repairable's centre maps to the one room that contains it, and Single throws if
            // no room or several rooms do. Those in the start or special room are dropped, and the
            // rest must be three different ordinary rooms.
            var repairableRooms = Meshes(Started.Value.Output).Where(m => m.name is "HoleMesh" or "FuseBoxMesh" or "VentilationMesh")
                .Select(m => rooms.Single(r => Inside(m.at, r))).Where(r => r.name != "StartRoomMesh" && r.name != "SpecialRoomMesh").ToList();
            Assert.Equal(3, repairableRooms.Count);
            Assert.All(repairableRooms, r => Assert.Equal("RoomMesh", r.name));
            Assert.Equal(3, repairableRooms.Distinct().Count());
        }

        [Fact]
        public void StationPhysicsRunsDecorationIsPickedOnceAndSpawnersSpawnNestedPrefabs()
        {
            var meshes = Meshes(Started.Value.Output);

            Assert.Contains(meshes, m => m.name == "BatteryModel");
            // Batteries and kefirs must rest at a height between 0.09 and 0.14, which requires
            // physics to have run in the station.
            Assert.All(meshes.Where(m => m.name is "BatteryModel" or "KefirModel"), m => Assert.InRange(m.at[1], 0.09f, 0.14f));
            // There must be one lamp and one crates-or-barrels decoration for each RoomMesh, and
            // exactly two CrateMesh and two CanisterMesh entries.
            Assert.Equal(meshes.Count(m => m.name == "RoomMesh"), meshes.Count(m => m.name.StartsWith("Lamp")));
            Assert.Equal(meshes.Count(m => m.name == "RoomMesh"), meshes.Count(m => m.name is "Crates" or "Barrels"));
            Assert.Equal(2, meshes.Count(m => m.name == "CrateMesh"));
            Assert.Equal(2, meshes.Count(m => m.name == "CanisterMesh"));
        }

        [Fact]
        public void EntranceMovesPlayerIntoStationAndExitBringsItAboard()
        {
            string[] screens = Run(Enter.Append("screen").Concat(new[] { "look Exit", "hold e 1.1", "wait 0.1", "screen" }).ToArray());

            Assert.Contains("player: IdleState, position (0, 0, -2)", screens[0]);
            Assert.Contains("mesh ChargeSegment1 in GenerationTest", screens[0]);
            Assert.Contains("player: IdleState, position (0.5, 0, 0)", screens[1]);
            Assert.DoesNotContain("ChargeSegment1 in GenerationTest", screens[1]);
        }

        [Fact]
        public void HostShowsOnlyWhatItsPlayerScenesObserve()
        {
            // screens[0] is taken before entering and screens[1] after. The host marks the meshes
            // of a scene its player is not in as hidden.
            string[] screens = Run(Enter.Prepend("screen").Append("screen").ToArray());

            Assert.Contains("mesh StartRoomMesh in GenerationTest at (0.00, 2.00, 0.00) size (8.00, 4.00, 8.00) (hidden)", screens[0]);
            Assert.DoesNotContain("mesh Entrance in Game", screens[0]);
            Assert.Contains("mesh StartRoomMesh in GenerationTest at (0.00, 2.00, 0.00) size (8.00, 4.00, 8.00)\n", screens[1]);
            Assert.Contains("mesh Entrance in Game at (0.00, 1.00, -10.00) size (1.20, 2.00, 0.20) (hidden)", screens[1]);
        }

        [Fact]
        public void StoppingTheGameBringsPlayersBackUnloadsTheStationEverywhereAndRaisesStateFalse()
        {
            // bob holds the text form of the friend id that the [Net] lines address messages to.
            string bob = SteamFriends.AddFriend("Bob").ToString();
            // Bob joins between the menu steps and the flight, so the station scene load is sent
            // to him. The second lever hold starts the return before the host walks into the
            // station, and the 11-second wait lets the game stop while the host is inside.
            var run = new HostRun().Run(Start.Take(6).Append("join Bob").Append("wait 0.1").Concat(Start.Skip(6)).Concat(new[] { "look Lever", "hold e 0.6",
                "look Entrance", "hold w 4", "wait 0.1",
                "look Entrance", "hold e 1.1", "wait 0.1", "screen", "wait 11", "look Lever", "wait 0.1", "screen" }).ToArray());
            string[] screens = run.Output.Split("== screen").Skip(1).ToArray();

            Assert.Contains(": Game, GenerationTest (host)", screens[0]);
            Assert.Contains("position (0, 0, -2)", screens[0]);
            Assert.Contains($"[Net] to {bob}: SceneMessage {{\"sceneName\":\"GenerationTest\",\"sceneOperation\":\"LoadAdditive\"}}", run.Output);
            Assert.Contains($"[Net] to {bob}: UnloadSceneMessage {{\"sceneName\":\"GenerationTest\"}}", run.Output);
            Assert.Contains(": Game (host)", screens[1]);
            Assert.DoesNotContain("position (0, 0, -2)", screens[1]);
            Assert.Contains("charge 100,", screens[1]);
            Assert.Contains("text InteractionHint: Fly to the order", screens[1]);
        }
    }
}
