/*
 * Checks the local player's movement, camera, body animation, stamina, emotions, skin and voice in
 * a hosted game. Each test reaches the Game scene through ToGame, usually via Play, which appends
 * further commands. The tests then parse the "player: ..." and "body: ..." lines printed by screen
 * dumps, using regular expressions to pull out positions and stamina. Values from successive dumps
 * are compared to show change over time, so the waits between dumps set the durations under test.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Names the seeded save file player_&lt;id&gt;.json, so it must equal the local player's
        /// id for the spawn test's save to apply.
        /// </summary>
        private const string LocalSteamId = "76561198000000001";
        /// <summary>
        /// Hosts, readies the only member, starts, and waits 0.3 s for the Game scene and the
        /// player to appear.
        /// </summary>
        private static readonly string[] ToGame = { "click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1", "click StartGameButton", "wait 0.3" };

        /// <summary>Out of the ship along the way to the station entrance, then facing west.</summary>
        private static readonly string[] Out = { "look Entrance", "hold w 2", "look -90 0" };

        /// <summary>
        /// An argument may be a single command or an array such as Out; arrays are flattened in
        /// place so the script keeps its order, and any other type throws on the cast.
        /// </summary>
        private static HostRun Play(params object[] commands) =>
            new HostRun().Run(ToGame.Concat(commands.SelectMany(c => c as string[] ?? new[] { (string)c })).ToArray());

        /// <summary>The local player's lines that screen printed, in order.</summary>
        private static string[] Player(HostRun run) => Regex.Matches(run.Output, "player: .*").Select(m => m.Value).ToArray();

        /// <summary>
        /// Reads "position (x, y, z)" into three floats; index 2 is z, the axis that walking
        /// forward from spawn advances.
        /// </summary>
        private static float[] Position(string line) =>
            Regex.Match(line, @"position \(([^)]*)\)").Groups[1].Value.Split(", ").Select(Number).ToArray();

        private static float Stamina(string line) => Number(Regex.Match(line, @"stamina ([\d.]+)").Groups[1].Value);

        /// <summary>
        /// Invariant culture keeps "." as the decimal separator, so parsing does not depend on the
        /// machine's locale.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// The part is escaped so it is counted literally, parentheses and dots included.
        /// </summary>
        private static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void SpawnInitialisesQuotaAndRestoresSavedInventory()
        {
            var run = new HostRun();
            Directory.CreateDirectory(Path.Combine(run.DataDir, "Saves"));
            // Slot 1 names Kefir by Animator.StringToHash of the name, which is how the save
            // identifies items.
            File.WriteAllText(Path.Combine(run.DataDir, $"Saves/player_{LocalSteamId}.json"),
                $"{{\"SteamId\":\"{LocalSteamId}\",\"InventorySlots\":[{{\"Id\":{Animator.StringToHash("Kefir")}}},{{\"Id\":0}},{{\"Id\":0}},{{\"Id\":0}}]}}");
            run.Run(ToGame.Append("screen").ToArray());

            Assert.Contains("Quota initialized, current: { number: 0, quota: 150, remaining: 3 }", run.Output);
            // The first player line shows the player standing idle at the origin with full stamina
            // and charge.
            Assert.StartsWith("player: IdleState, position (0, 0, 0), stamina 100, charge 100, grounded", Player(run)[0]);
            Assert.Contains("slot 1: Kefir", run.Output);
        }

        [Fact]
        public void WalkingForwardMovesThePlayerThenItIdlesWithFootsteps()
        {
            var run = Play("hold w 1", "screen", "wait 0.2", "screen");
            string[] player = Player(run);

            Assert.StartsWith("player: WalkingState", player[0]);
            // One second of walking must cover more than one unit along z.
            Assert.True(Position(player[0])[2] > 1f);
            Assert.StartsWith("player: IdleState", player[1]);
            Assert.Matches(@"\[Audio\] (Left|Right)Foot plays Footstep\d \(one shot\)", run.Output);
            Assert.Contains("[Audio] SuitNoise plays SuitNoise", run.Output);
        }

        [Fact]
        public void RunningDrainsStaminaWhichRefillsAfterAPauseAndTheBarFadesWhenFull()
        {
            // Out first leaves the ship. Dumps then follow 2 s of sprint, 0.5 s after stopping,
            // 2.5 s after that, and 2 s after that.
            var run = Play(Out, "press leftShift", "hold w 2", "screen", "release leftShift", "wait 0.5", "screen", "wait 2.5", "screen", "wait 2", "screen");
            string[] player = Player(run);

            Assert.Matches(@"\[Audio\] (Left|Right)Foot plays FootstepRun\d", run.Output);
            Assert.StartsWith("player: RunningState", player[0]);
            // Two seconds of sprint from 100 must leave about half, which is roughly 25 per
            // second.
            Assert.InRange(Stamina(player[0]), 45f, 55f);
            Assert.Matches(@"image StaminaFill: fill 0\.[45]\d \(alpha 0\.99\)", run.Output);
            // By the fourth dump the bar is full and has faded almost to transparent; during the
            // sprint it was partly full at alpha 0.99.
            Assert.Matches(@"image StaminaFill: fill 1\.00 \(alpha 0\.0\d\)", run.Output.Split("== screen")[4]);
            // Half a second after the sprint ends, stamina has not started to refill; over the
            // next 2.5 s it rises by 30, within 0.5.
            Assert.Equal(Stamina(player[0]), Stamina(player[1]));
            Assert.Equal(Stamina(player[1]) + 30f, Stamina(player[2]), 0.5f);
        }

        [Fact]
        public void JumpCostsStaminaAndOnlyAPressJustBeforeLandingIsBuffered()
        {
            // The first jump is dumped mid-air at 0.1 s. The press at 0.3 s comes too early to be
            // kept, while the press at 0.5 s comes just before landing and is buffered into a
            // second jump.
            var run = Play("press space", "release space", "wait 0.1", "screen", "wait 0.2", "press space", "release space",
                "wait 0.2", "press space", "release space", "wait 0.8", "screen");
            string[] player = Player(run);

            Assert.StartsWith("player: JumpingState", player[0]);
            // One jump costs 15 of the 100 stamina.
            Assert.Contains("stamina 85,", player[0]);
            // The state log ends with two full jumps and an idle landing; the early press adds no
            // extra Jumping.
            Assert.EndsWith("Jumping Falling Jumping Falling Idle", string.Join(" ", Regex.Matches(run.Output, @"Entering (\w+)State").Select(m => m.Groups[1].Value)));
            // Two jumps leave 70, and the player is back at the origin because no movement key was
            // held.
            Assert.StartsWith("player: IdleState, position (0, 0, 0), stamina 70, charge 100, grounded", player[1]);
        }

        [Fact]
        public void StandingUpFromACrouchWhileSprintingStartsNoRunWithoutTheStaminaToStartOne()
        {
            // Six jumps at 15 each bring stamina near 10; the assertion only needs the printed
            // value to begin with 1.
            string[] jump = { "press space", "release space", "wait 0.7" };
            var run = Play(jump, jump, jump, jump, jump, jump, "look Entrance", "press leftShift", "press w", "press leftCtrl", "wait 0.1",
                "release leftCtrl", "wait 0.1", "screen");

            // Releasing crouch while shift and w are held resumes walking, not running, at this
            // low stamina.
            Assert.StartsWith("player: WalkingState", Player(run)[0]);
            Assert.Contains("stamina 1", Player(run)[0]);
        }

        [Fact]
        public void CrouchingStaysDownUnderTheLowCeilingAndStandsOutsideIt()
        {
            // Walks to the entrance, faces the low-ceiling area and crouch-walks under it,
            // releasing the key there; the player then turns west and walks out.
            var run = Play("look Entrance", "hold w 2", "look LowCeiling", "press leftCtrl", "hold w 2", "release leftCtrl", "wait 0.5", "screen",
                "look -90 0", "hold w 2.5", "screen");
            string[] player = Player(run);

            Assert.StartsWith("player: CrouchState", player[0]);
            Assert.Contains("IsCrouching True", run.Output.Split("== screen")[1]);
            // Being beyond z = −9.5 places the first dump under the low ceiling, where the player
            // stays crouched even though the key was released.
            Assert.True(Position(player[0])[2] < -9.5f);
            Assert.StartsWith("player: WalkingState", player[1]);
        }

        [Fact]
        public void LookSettingsReachTheCameraWhichMovementFollows()
        {
            // Sensitivity and FOV are set in the menu before hosting, so the test also covers
            // settings carried into the game.
            var run = new HostRun().Run(new[] { "click SettingsButton", "set Sensitivity 20", "click GraphicsTab", "set FOV 90", "click BackButton" }
                .Concat(ToGame).Concat(new[] { "mouse 300 100", "wait 0.1", "screen", "hold w 0.5", "screen" }).ToArray());
            string[] player = Player(run);
            float[] position = Position(player[1]);

            // Mouse (300, 100) at sensitivity 20 gives yaw 60 and pitch −20, which is 0.2 degrees
            // per unit, and the camera takes FOV 90.
            Assert.Contains("view (yaw 60, pitch -20, fov 90)", player[0]);
            // Walking at yaw 60 moves sin 60 ≈ 0.87 along x and cos 60 = 0.5 along z per unit, so
            // x must lead z.
            Assert.True(position[0] > 1f && position[2] > 0.5f && position[0] > position[2]);
        }

        [Fact]
        public void OutsideTheGravityZoneThePlayerFloatsIn3DAndWalksAgainInside()
        {
            // Five more seconds west leave the gravity zone. Pitching up 60 and pushing forward
            // must raise y above 1, and turning east and walking back re-enters the zone.
            var run = Play(Out, "hold w 5", "screen", "look -90 -60", "hold w 1", "screen", "look 90 0", "hold w 3", "wait 0.5", "screen");
            string[] player = Player(run);

            Assert.StartsWith("player: ZeroGravityState", player[0]);
            Assert.True(Position(player[1])[1] > 1f);
            // On the way back the player passes through falling before landing in walking or idle.
            Assert.Matches(@"Entering ZeroGravityState[\s\S]*Entering FallingState[\s\S]*Entering (Walking|Idle)State", run.Output);
            Assert.Contains("grounded", player[2]);
        }

        [Fact]
        public void NameTagsShowOnlyOtherPlayersOnlyNearbyAndFadeWithDistance()
        {
            // Dumps are taken alone, after Bob joins while far away, after turning east and
            // walking 3 s, and after 2 s more.
            var run = Play("screen", Out, "hold w 5", "join Bob", "wait 0.2", "screen", "look 90 0", "hold w 3", "screen", "hold w 2", "screen");
            string[] screens = run.Output.Split("== screen");
            float Alpha(string screen) => Number(Regex.Match(screen, @"text NameTag: .*\(alpha ([\d.]+)\)").Groups[1].Value);

            // The local player's own tag is never listed, and Bob's tag stays hidden while he is
            // far away.
            Assert.Equal(0, Count(screens[1], "text NameTag"));
            Assert.Equal(0, Count(screens[2], "text NameTag"));
            Assert.Equal(1, Count(screens[3], "text NameTag"));
            // At the nearer fourth dump the tag must be at least 0.1 more opaque than at the
            // third, where it must already be visible.
            Assert.InRange(Alpha(screens[3]), 0.01f, Alpha(screens[4]) - 0.1f);
        }

        [Fact]
        public void HeadTurnsAloneWithinItsLimitThenTheBodyFollowsHandsSpringAfterTheViewAndWalkingBobsTheCamera()
        {
            // Dumps are taken 0.04 s after looking at (60, 30), 1 s later, 1 s after looking to
            // yaw 120, and 0.3 s into walking forward.
            var run = Play("look 60 30", "wait 0.04", "screen", "wait 1", "screen", "look 120 0", "wait 1", "screen", "press w", "wait 0.3", "screen");
            string[] body = Regex.Matches(run.Output, "body: .*").Select(m => m.Value).ToArray();

            // Just after the look, the hands' yaw is still a single digit, lagging the view.
            Assert.Matches(@"hands \(yaw \d\.", body[0]);
            // Within the head's limit only the head turns, so body yaw stays at 0.
            Assert.StartsWith("body: yaw 0, head (yaw 60, pitch 30", body[1]);
            Assert.Matches(@"hands \(yaw (60|59\.9\d)", body[1]);
            // At yaw 120 the head limit is exceeded and the body follows, ending between 110 and
            // 139.
            Assert.Matches(@"^body: yaw 1[1-3]\d", body[2]);
            Assert.Contains("bob (0, 0)", body[2]);
            Assert.DoesNotContain("bob (0, 0)", body[3]);
            // While walking, the body animator receives Speed 4 and IsGrounded true.
            Assert.Contains("animator Body: PlayerAnimator (Speed 4, IsGrounded True, IsCrouching False", run.Output.Split("== screen")[4]);
        }

        [Fact]
        public void EmotionBlendsInHoldsAndBlendsOut()
        {
            var run = Play("menu SteamPlayer(Clone) Play Angry", "wait 0.1", "screen", "wait 1", "screen", "wait 4", "screen");
            string[] weights = Regex.Matches(run.Output, @"emotion weight ([\d.]+)").Select(m => m.Groups[1].Value).ToArray();

            // Weights are read at 0.1 s, 1.1 s and 5.1 s after playing: partly blended in, fully
            // held, then blended out.
            Assert.Equal(new[] { "0.6", "1", "0" }, weights);
        }

        [Fact]
        public void SkinChosenInTheLobbyIsAppliedToThePlayer()
        {
            var run = new HostRun().Run("click HostButton", "wait 0.1", "click HeadNext", "click ReadyButton", "wait 0.1",
                "click StartGameButton", "wait 0.3", "screen");

            // One HeadNext in the lobby selects head index 1, which the spawned player must wear.
            Assert.Contains("head Head1", Player(run)[0]);
        }

        [Fact]
        public void PushToTalkMutesExceptWhileHeldPlusATailAndInputVolumeScales()
        {
            // Settings are changed before hosting; at InputVolume 0.1 each sent level is half the
            // spoken one, so 0.8 becomes 0.40 and 0.6 becomes 0.30.
            var run = new HostRun().Run(new[] { "click SettingsButton", "click AudioTab", "set PushToTalk true", "set InputVolume 0.1", "click BackButton" }
                .Concat(ToGame).Concat(new[] { "speak 0.8", "press v", "speak 0.8", "release v", "wait 0.3", "speak 0.6", "wait 0.3", "speak 0.8" }).ToArray());

            Assert.Contains("[Voice] Voice records from Stand-in Microphone", run.Output);
            // The 0.8 spoken before v is pressed is muted, and the one with v held is sent. The
            // 0.6 spoken 0.3 s after release falls within the tail and is sent. The last 0.8, 0.6
            // s after release, is muted again.
            Assert.Equal(1, Count(run.Output, "sends frame: level 0.40"));
            Assert.Equal(1, Count(run.Output, "sends frame: level 0.30"));
        }

        [Fact]
        public void WithoutPushToTalkTheMicStaysOpen()
        {
            var run = Play("speak 0.8");

            // With push-to-talk off, the level is sent as spoken, at 0.80.
            Assert.Contains("[Voice] Voice sends frame: level 0.80", run.Output);
        }
    }
}
