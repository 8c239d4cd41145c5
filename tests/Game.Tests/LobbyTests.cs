/*
 * Drives a scripted host session through the lobby and checks its text output. Each test builds a
 * HostRun, feeds Run a sequence of command strings such as clicks, waits and screen dumps, and
 * asserts on the accumulated Output or on files under DataDir. Steam events appear as "[Steam]"
 * lines and networking as "[Net]" lines, so the order of commands decides which lines exist.
 * Friends registered with SteamFriends.AddFriend are named in invite, join and drop commands,
 * while the assertions use the id that the call returned.
 */
using System.IO;
using Steamworks;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// Must match the local id the run reports, because the hosted lobby is expected to publish
        /// it as HostAddress.
        /// </summary>
        private const string LocalSteamId = "76561198000000001";

        /// <summary>
        /// Both host buttons must take the same path: a friends-only lobby of at most four, the
        /// lobby screen with the local row not ready, Start disabled, and no client connection
        /// started.
        /// </summary>
        [Theory]
        [InlineData("HostButton")]
        [InlineData("TestHostButton")]
        public void HostCreatesFriendsOnlyLobbyAndShowsLocalPlayerNotReady(string button)
        {
            // The 0.1 s wait comes before the dump so that the lobby's creation and the switch to
            // the Lobby screen are already in the output.
            var run = new HostRun().Run($"click {button}", "wait 0.1", "screen");

            Assert.Contains("created: k_ELobbyTypeFriendsOnly, 4 members at most", run.Output);
            Assert.Contains($"data HostAddress = {LocalSteamId}", run.Output);
            Assert.Contains("== screen: Lobby (host)", run.Output);
            Assert.Contains("text PlayerName: Player", run.Output);
            Assert.Contains("toggle ReadyToggle: off", run.Output);
            Assert.Contains("button StartGameButton (not interactable)", run.Output);
            Assert.DoesNotContain("client connecting", run.Output);
        }

        [Fact]
        public void AcceptingInviteLeavesHostedLobbyAndStartsClientAtFriendsHostAddress()
        {
            // The returned id, as a string, is the address the client must connect to and the one
            // the menu reports, so the assertions use it rather than the name.
            string alice = SteamFriends.AddFriend("Alice").ToString();
            // JoinButton is clicked first only to open the Steam friends overlay; the invite
            // arrives while hosting, so accepting it must leave the hosted lobby before connecting
            // as a client.
            var run = new HostRun().Run("click JoinButton", "click HostButton", "wait 0.1", "invite Alice", "wait 0.1", "screen");

            Assert.Contains("[Steam] overlay: Friends", run.Output);
            Assert.Contains("[Steam] left lobby", run.Output);
            Assert.Contains($"[Net] client connecting to {alice}", run.Output);
            Assert.Contains($"== screen: MainMenu (client of {alice})", run.Output);
        }

        [Fact]
        public void InviteButtonOpensInviteDialogForCurrentLobby()
        {
            var run = new HostRun().Run("click HostButton", "wait 0.1", "click InviteButton");

            // The backreference forces the dialog's lobby id to equal the one reported at
            // creation, so an invite for any other lobby fails the match.
            Assert.Matches(@"\[Steam\] lobby (\d+) created[\s\S]*\[Steam\] invite dialog for lobby \1", run.Output);
        }

        [Fact]
        public void ReadySwapsButtonsUpdatesRowAndEnablesStart()
        {
            var run = new HostRun().Run("click HostButton", "wait 0.1", "click ReadyButton", "wait 0.1", "screen",
                "click NotReadyButton", "wait 0.1", "screen");
            // Element 0 is everything before the first dump; elements 1 and 2 hold the dumps after
            // pressing Ready and then NotReady.
            string[] screens = run.Output.Split("== screen");

            Assert.Contains("toggle ReadyToggle: on", screens[1]);
            Assert.Contains("button NotReadyButton", screens[1]);
            // The trailing newline proves the button is listed without the "(not interactable)"
            // suffix, so Start is enabled once the only member is ready.
            Assert.Contains("button StartGameButton\n", screens[1]);
            Assert.Contains("toggle ReadyToggle: off", screens[2]);
            Assert.Contains("button StartGameButton (not interactable)", screens[2]);
        }

        [Fact]
        public void LeavingConnectionIsUnregisteredFromLobbyList()
        {
            string bob = SteamFriends.AddFriend("Bob").ToString();
            // Bob joins as a remote connection, is sent the Lobby scene message, and is then
            // dropped.
            var run = new HostRun().Run("click HostButton", "wait 0.1", "join Bob", "wait 0.1", "drop Bob", "wait 0.1");

            Assert.Contains($"[Net] to {bob}: SceneMessage {{\"sceneName\":\"Lobby\",\"sceneOperation\":\"Normal\"}}", run.Output);
            Assert.Contains($"[Net] {bob} disconnected", run.Output);
            Assert.Contains("[LobbyPlayersService]: No player with id 0", run.Output);
        }

        [Fact]
        public void StartLoadsGameSceneForEveryone()
        {
            string bob = SteamFriends.AddFriend("Bob").ToString();
            // Only the host readies; Bob never does, yet Start must still send him the Game scene.
            var run = new HostRun().Run("click HostButton", "wait 0.1", "join Bob", "wait 0.1", "click ReadyButton",
                "wait 0.1", "click StartGameButton", "wait 0.1", "screen");

            Assert.Contains($"[Net] to {bob}: SceneMessage {{\"sceneName\":\"Game\",\"sceneOperation\":\"Normal\"}}", run.Output);
            Assert.Contains("== screen: Game (host)", run.Output);
        }

        [Fact]
        public void QuitLeavesSteamLobbyStopsNetworkingAndReturnsToMenu()
        {
            var run = new HostRun().Run("click HostButton", "wait 0.1", "click QuitGameButton", "wait 0.1", "screen");

            Assert.Contains("[Steam] left lobby", run.Output);
            Assert.Contains("== screen: MainMenu (offline)", run.Output);
            Assert.Contains("button HostButton", run.Output);
        }

        [Fact]
        public void SkinChoicesStepWithinBoundsAndAreSavedAndLoaded()
        {
            // HeadColorNext three times gives colour 3; HeadPrev at 0 stays at 0, and four
            // HeadNext stop at 2, so heads clamp rather than wrap (wrapping would not end on 2);
            // BodyColorNext three times gives 3. The quit command is what writes the save.
            var first = new HostRun().Run("click HostButton", "wait 0.1", "click HeadColorNext", "click HeadColorNext", "click HeadColorNext",
                "click HeadPrev", "click HeadNext", "click HeadNext", "click HeadNext", "click HeadNext", "click BodyColorNext", "click BodyColorNext",
                "click BodyColorNext", "screen", "quit");

            // Colour 3 is the last cell of the atlas's first row.
            Assert.Equal("{\"Head\":2,\"HeadColor\":3,\"BodyColorMain\":3}", first.File("Saves/skin_save.json"));
            // Head colour and body colour were both set to 3, so both meshes must show the same
            // swatch.
            Assert.Contains("swatch HeadMesh2: (1.00, 1.00, 0.75, 0.25)", first.Output);
            Assert.Contains("swatch BodyMesh: (1.00, 1.00, 0.75, 0.25)", first.Output);

            // The second run starts from a fresh data directory that holds only the copied save,
            // so the labels checked below can come only from loading it.
            var second = new HostRun();
            Directory.CreateDirectory(Path.Combine(second.DataDir, "Saves"));
            File.Copy(Path.Combine(first.DataDir, "Saves/skin_save.json"), Path.Combine(second.DataDir, "Saves/skin_save.json"));
            second.Run("click HostButton", "wait 0.1", "screen");

            // Labels count from one: the saved Head 2 shows as "Head 3" and BodyColorMain 3 as
            // "BodyColor 4".
            Assert.Contains("text HeadChoice2Label: Head 3", second.Output);
            Assert.Contains("text BodyColorChoice3Label: BodyColor 4", second.Output);
        }
    }
}
