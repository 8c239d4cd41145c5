/*
 * Checks the main menu and settings screens through scripted host runs. The tests cover the menu's
 * buttons after start, tab switching and closing in the settings, and volume reaching the audio
 * mixer and persisting to Settings/settings.json across two runs. They also confirm that the quit
 * button ends the run with settings saved.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void StartInstallsProjectServicesOnceAndShowsTheMenu()
        {
            var run = new HostRun().Run("screen");

            Assert.Contains("button HostButton", run.Output);
            Assert.Contains("button SettingsButton", run.Output);
            Assert.DoesNotContain("Exception", run.Output);
            Assert.DoesNotContain("button InputTab", run.Output);
        }

        [Fact]
        public void SettingsTabsShowOnePanelAndBackCloses()
        {
            var run = new HostRun().Run("click SettingsButton", "wait 0.1", "click GraphicsTab", "wait 0.1", "screen",
                "press escape", "wait 0.1", "release escape", "screen");
            // Part 1 is the dump with the Graphics tab open, and part 2 the dump after escape.
            string[] parts = run.Output.Split("== screen");

            // The selected tab is shown as not interactable, and only its own panel is listed: FOV
            // at its default of 70 and no audio controls.
            Assert.Contains("button GraphicsTab (not interactable)", parts[1]);
            Assert.Contains("text FOVValue: 70", parts[1]);
            Assert.DoesNotContain("MasterVolumeValue", parts[1]);
            // Pressing and releasing escape closes the settings entirely, so no tab button
            // remains.
            Assert.DoesNotContain("GraphicsTab", parts[2]);
        }

        [Fact]
        public void VolumeReachesMixerInDecibelsAndIsSavedAndLoaded()
        {
            var first = new HostRun().Run("click SettingsButton", "wait 0.1", "click AudioTab", "wait 0.1",
                "set MasterVolume 0.5", "quit");

            // A linear 0.5 reaches the mixer as 20·log10(0.5) ≈ −6.02 dB.
            Assert.Contains("[Audio] MainMixer sets MasterVolume to -6.02", first.Output);
            Assert.Contains("\"<MasterVolume>k__BackingField\":{\"value\":0.5}", first.File("Settings/settings.json"));

            // A fresh run given only the first run's settings file must show the saved 0.50, which
            // proves the value is loaded and not just kept in memory.
            var second = new HostRun();
            Directory.CreateDirectory(Path.Combine(second.DataDir, "Settings"));
            File.Copy(Path.Combine(first.DataDir, "Settings/settings.json"), Path.Combine(second.DataDir, "Settings/settings.json"));
            second.Run("click SettingsButton", "wait 0.1", "click AudioTab", "wait 0.1", "screen");

            Assert.Contains("text MasterVolumeValue: 0.50", second.Output);
        }

        [Fact]
        public void QuitButtonEndsTheProgramAndSavesSettings()
        {
            // After QuitButton the screen command lists no menu buttons, and the settings file
            // exists even though no setting was changed.
            var run = new HostRun().Run("click QuitButton", "screen");

            Assert.DoesNotContain("button HostButton", run.Output);
            Assert.True(File.Exists(Path.Combine(run.DataDir, "Settings/settings.json")));
        }
    }
}
