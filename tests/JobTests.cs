/*
 * Drives the program through its menus with Player.Run input lines, then checks what each job
 * leaves in GameManager, MenuManager and the screen on show. The Continue test plays one move,
 * records the token layout and turn, quits, launches again and compares them after Continue. The
 * other tests start with Launch and go straight to the screen they test. Each check on Current
 * comes after the input that opened that screen.
 */
using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Levels;
using BRIREVAN.Screens;
using BRIREVAN.UI;
using Host;
using Xunit;
using Screen = BRIREVAN.UI.Screen;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// Jobs followed from the Start screen as host/ starts the program: Continue on the Play
    /// screen after a restart (the checkpoint saved during the level), level select, the player
    /// configuration of a new game and the Start screen's tip.
    /// </summary>
    [Collection("Player")]
    public class JobTests : PlayerTest
    {
        /// <summary>
        /// Evaluated on each read, so it gives the screen open after the latest input line rather
        /// than one captured earlier.
        /// </summary>
        private static Screen Current => Player.CurrentScreen();

        [Fact]
        public void ContinueOnThePlayScreenResumesTheSavedBoard()
        {
            Play();
            List<Coordinate> move = Board.Moves.First();
            Player.Run(Drag(move[0].Key, move[1].Key));
            // Waits a second so the move has played out before the layout and turn are recorded
            // for the comparison after relaunch.
            Player.Run("wait 1s");
            string saved = Tokens();
            int turn = GameManager.Instance.Campaign.Level.Turn;
            Player.Run("quit");

            Launch();
            Player.Run("click OpenScreen Play");
            var play = Assert.IsType<PlayScreen>(Current);
            // Checked before the click so a missing saved board shows up here rather than as a
            // wrong screen later.
            Assert.True(play.buttonContinue.Interactable);
            Player.Run("click buttonContinue");

            Assert.Equal(ScreenId.Game, MenuManager.Instance.CurrentScene.ScreenId);
            Assert.Equal(saved, Tokens());
            Assert.Equal(turn, GameManager.Instance.Campaign.Level.Turn);
        }

        [Fact]
        public void LevelChosenInTheLevelSelectListIsPlayed()
        {
            Launch();
            Player.Run("click OpenScreen LevelSelect");
            Assert.IsType<LevelSelectScreen>(Current);
            // Only Campaign-kind ids in list order; with the default filter the list shows one
            // cell for each of them.
            List<string> campaign = GameManager.Instance.Campaign.Levels.Where(l => l.Kind == LevelKind.Campaign).Select(l => l.Id).ToList();
            Assert.Equal(campaign.Count, UnityEngine.Object.FindObjectsOfType<LevelSelectCellView>().Length);

            Player.Run("toggle checkboxDaily on");
            // With the Daily filter on, exactly one cell must remain and it must describe a daily
            // level.
            var daily = Assert.Single(UnityEngine.Object.FindObjectsOfType<LevelSelectCellView>());
            Assert.Equal(LevelKind.Daily, daily.Metadata.Kind);
            Player.Run("toggle checkboxCampaign on");
            Player.Run("click buttonPlay 3");

            Assert.Equal(ScreenId.Game, MenuManager.Instance.CurrentScene.ScreenId);
            // The third row's Play starts campaign[2], the third campaign id in order.
            Assert.Equal(campaign[2], GameManager.Instance.Campaign.Level.Id);
            Assert.NotNull(Board);
        }

        [Fact]
        public void PlayerKindChosenOnThePlayerConfigScreenIsTheKindTheLevelIsPlayedWith()
        {
            Launch();
            // C1 is a Solitaire campaign: PlayerConfig opens for a LocalPlay one
            Campaigns.CampaignFactory.CampaignMetadata("C1").Kind = Campaigns.CampaignKind.LocalPlay;
            Player.Run("click OpenScreen Play");
            Player.Run("click OnSelectNewGame");
            Assert.IsType<PlayerConfigScreen>(Current);

            // the second row is the Braletix player, an NPC in the campaign's data
            Player.Run("toggle checkboxLocal 2 on");
            Player.Run("click OnOK");
            Assert.IsType<LevelSelectScreen>(Current);
            Player.Run("click buttonPlay 1");

            Assert.Equal(Players.PlayerKind.Local, GameManager.Instance.Campaign.Players.Last().Kind);
        }

        [Fact]
        public void StartScreenShowsTheCampaignTip()
        {
            Launch();

            var tip = UnityEngine.Object.FindObjectOfType<Campaigns.Braletix.CampaignTipText>();
            // The tip must sit under the Start screen and show one of the quip tips loaded from
            // the tip data.
            Assert.True(tip.transform.IsChildOf(Current.transform));
            Assert.Contains(tip.Text.text, Tips.TipIO.Load(Tips.TipKind.Quip).Select(t => t.Text));
        }
    }
}
