using System.IO;
using BRIREVAN.Screens;
using BRIREVAN.UI;
using Host;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The program started as host/ starts it: the first scene, the Start screen, and settings
    /// that outlive a restart.
    /// </summary>
    [Collection("Player")]
    public class StartTests : PlayerTest
    {
        [Fact]
        public void StartedProgramOpensTheStartScreenInTheStartScene()
        {
            Launch();

            Assert.IsType<StartScreen>(Player.CurrentScreen());
            Assert.Equal(ScreenState.Active, Player.CurrentScreen().State);
            Assert.Equal(ScreenId.Start, MenuManager.Instance.CurrentScene.ScreenId);
            Assert.True(File.Exists(Path.Combine(data, "Version.txt")));
        }

        [Fact]
        public void SettingChangedOnTheSettingsScreenIsThereAfterARestart()
        {
            Launch();
            Player.Run("click OpenScreen Settings");
            var settings = Assert.IsType<SettingsScreen>(Player.CurrentScreen());
            Assert.True(settings.checkboxShowScore.isOn);

            Player.Run("toggle checkboxShowScore off");
            Player.Run("quit");
            Launch();
            Player.Run("click OpenScreen Settings");

            settings = Assert.IsType<SettingsScreen>(Player.CurrentScreen());
            Assert.False(settings.checkboxShowScore.isOn);
            Assert.True(settings.checkboxShowTips.isOn);
            Assert.False(GameManager.Instance.ApplicationSettings.ShowScore);
        }
    }
}
