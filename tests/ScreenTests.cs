/*
 * Drives the menu screens with Player input lines (click, toggle, slider, action, quit) and checks
 * the open screen, its widgets and the stored settings. The settings tests quit and then call
 * Launch again on the same data folder, so the values they check must come back from storage and
 * not from memory. The last test presses Action4 to turn debug mode on. DebugFlags are saved when
 * a test object is built and put back in Dispose, after the base class restores the rest.
 */
using System;
using BRIREVAN.Screens;
using BRIREVAN.UI;
using BRIREVAN.Video;
using Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The menus of the program started as host/ starts it: screens opened and left, the
    /// settings screens and what they keep over a restart, the About screen, the debug toggle.
    /// </summary>
    [Collection("Player")]
    public class ScreenTests : PlayerTest
    {
        /// <summary>
        /// Read when the test object is built, before any test changes the flags.
        /// </summary>
        private readonly DebugFlags debugFlagsBefore = ApplicationManager<GameManager>.DebugFlags;

        public override void Dispose()
        {
            // The base restore runs first; the flags are put back after it.
            base.Dispose();
            ApplicationManager<GameManager>.DebugFlags = debugFlagsBefore;
        }

        private static T Find<T>(string name) where T : Component
        {
            // Array.Find returns the first component of type T on an object with this name, or
            // null when none matches.
            return Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), c => c.gameObject.name == name);
        }

        [Fact]
        public void ScreenOpenedByMenuOpenEventIsTheOpenScreenAndBackReturnsToThePreviousOne()
        {
            Launch();

            // Screen.OpenScreen and ScreenActions.OnMore raise MenuOpenEvent
            Player.Run("click OpenScreen Settings");
            Player.Run("click OnMore");
            var more = Assert.IsType<MoreScreen>(Player.CurrentScreen());
            Assert.Equal(ScreenState.Active, more.State);
            // The shared title text reads "More" once the More screen is open.
            Assert.Equal("More", Find<TMP_Text>("Title").text);

            Player.Run("click OnBack");
            Assert.IsType<SettingsScreen>(Player.CurrentScreen());
            // Back deactivates More (state Inactive) and brings back Settings; a second Back goes
            // on to Start.
            Assert.Equal(ScreenState.Inactive, more.State);
            Player.Run("click OnBack");
            Assert.IsType<StartScreen>(Player.CurrentScreen());
        }

        [Fact]
        public void SettingsScreenShowsTheStoredSettingsAfterSocialLoginWasTurnedOff()
        {
            Launch();
            Player.Run("click OpenScreen Settings");
            Player.Run("toggle checkboxShowTips off");
            Player.Run("toggle checkboxSocialPlatformLogin off");
            // quit, then Launch: Launch resets the Player and DataPath and starts again on the
            // same data folder, so only stored settings carry over.
            Player.Run("quit");

            Launch();
            Player.Run("click OpenScreen Settings");

            var settings = Assert.IsType<SettingsScreen>(Player.CurrentScreen());
            Assert.False(settings.checkboxSocialPlatformLogin.isOn);
            Assert.False(settings.checkboxShowTips.isOn);
            // ShowScore was never touched and stays on.
            Assert.True(settings.checkboxShowScore.isOn);
            Assert.False(GameManager.Instance.ApplicationSettings.ShowTips);
        }

        [Fact]
        public void AudioVolumesSetOnTheAudioScreenAreThereAfterARestart()
        {
            Launch();
            Player.Run("click OpenScreen Audio");
            Player.Run("slider sliderMusicVolume 0.5");
            Player.Run("slider sliderAmbientVolume 0");
            Player.Run("click OnBack");
            Player.Run("quit");

            Launch();
            Player.Run("click OpenScreen Audio");

            var audio = Assert.IsType<AudioScreen>(Player.CurrentScreen());
            // The third argument compares to 3 decimal places, since a slider value is a float.
            Assert.Equal(0.5f, audio.sliderMusicVolume.value, 3);
            Assert.Equal(0f, audio.sliderAmbientVolume.value);
            // The untouched SFX slider keeps its value of 1.
            Assert.Equal(1f, audio.sliderSFXVolume.value);
        }

        [Fact]
        public void VideoApplyIsOnlyTakenAfterAChangeAndSavesIt()
        {
            Launch();
            Player.Run("click OpenScreen Video");
            // a stored width that no screen has: only a save would overwrite it
            var stored = new VideoResolution(Settings.GetString(SettingsKey.Video)) { Width = 1 };
            Settings.SetString(SettingsKey.Video, stored.Serialize(true));
            // Apply with nothing changed: width 1 still being stored shows nothing was saved.
            Player.Run("click buttonApply");
            Assert.Equal(1, new VideoResolution(Settings.GetString(SettingsKey.Video)).Width);

            Player.Run("toggle checkboxVSync off");
            Player.Run("click buttonApply");

            var saved = new VideoResolution(Settings.GetString(SettingsKey.Video));
            // After the VSync change, Apply stores a vsync count of 0 and the real screen width
            // over the marker of 1. It also sets QualitySettings.vSyncCount.
            Assert.Equal(0, saved.VSyncCount);
            Assert.Equal(UnityEngine.Screen.width, saved.Width);
            Assert.Equal(0, QualitySettings.vSyncCount);
        }

        [Fact]
        public void ControlsScreenKeepsTheStoredScrollSensitivityAndSavesAChange()
        {
            Launch();
            Player.Run("click OpenScreen Controls");
            var controls = Assert.IsType<ControlsScreen>(Player.CurrentScreen());
            // On a fresh data folder the slider shows 25.
            Assert.Equal(25f, controls.sliderMouseScroll.value);

            Player.Run("slider sliderMouseScroll 10");
            Player.Run("toggle checkboxInvertYAxis on");
            Player.Run("quit");
            Launch();

            // After the restart the values are read from GameManager, which loaded them from the
            // stored settings.
            Assert.Equal(10f, GameManager.Instance.ApplicationSettings.MouseScrollSensitivity);
            Assert.True(GameManager.Instance.InvertYAxis);
        }

        [Fact]
        public void AboutScreenShowsTheTeamAndTheProductVersion()
        {
            Launch();
            Player.Run("click OpenScreen About");

            var about = Assert.IsType<AboutScreen>(Player.CurrentScreen());
            Assert.Equal("The Northwind Team", about.textMain.text);
            // StartsWith lets the version label carry text after the version number.
            Assert.StartsWith("Version " + Products.Product.Instance.Version, Find<TMP_Text>("Version").text);
        }

        [Fact]
        public void FiveAction4PressesToggleDebugModeAndTheStatsOverlays()
        {
            Play();
            Assert.False(GameManager.Instance.DebugMode);

            // Five presses in a row turn debug mode on, which shows the FPS and board stats
            // overlays.
            for (int i = 0; i < 5; i++)
            {
                Player.Run("action Action4");
            }

            Assert.True(GameManager.Instance.DebugMode);
            Assert.StartsWith("FPS", Find<UnityEngine.UI.Text>("DebugStats").text);
            Assert.StartsWith("G:Ready", Find<UnityEngine.UI.Text>("BoardStats").text);

            for (int i = 0; i < 4; i++)
            {
                Player.Run("action Action4");
            }
            // Four Action4 presses, then Action3, then Action4: the test expects this broken run
            // of presses to leave debug mode on.
            Player.Run("action Action3");
            Player.Run("action Action4");
            Assert.True(GameManager.Instance.DebugMode);
        }
    }
}
