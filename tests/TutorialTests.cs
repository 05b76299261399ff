/*
 * Each test starts the program on its own data folder and drives campaign C1 with Player.Run input
 * lines. It then checks the current screen, the application mode, or the canvas Prompt text
 * against tips read through TipIO. Play opens the first level with its tutorial. Layout and
 * WinLevel replace the board's tokens so a test reaches a chosen position. The Player collection
 * runs these tests one at a time because they share the program's global state.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Screens;
using BRIREVAN.Tips;
using Host;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The campaign's kind, tips and tutorial as host/ starts the program: Play after a finished
    /// level, an invalid move's reason, the C1L1 tutorial and its skip button, the HUD's hint
    /// button, and the tutorial level's recording.
    /// </summary>
    [Collection("Player")]
    public class TutorialTests : PlayerTest
    {
        /// <summary>
        /// GameObject.Find takes this full scene path and returns null once the button is gone,
        /// which is how the skip test sees the button removed.
        /// </summary>
        private const string Skip = "BoardBraletix/Canvas/Tutorial/OnSkipTutorial";

        [Fact]
        public void PlayAfterAFinishedLevelOpensLevelSelect()
        {
            Play();
            WinLevel();

            // Launch resets the world but keeps the data folder, so the won level's progress is
            // still there when Play is clicked.
            Launch();
            Player.Run("click OnPlay");

            Assert.IsType<LevelSelectScreen>(Player.CurrentScreen());
        }

        [Fact]
        public void InvalidMoveShowsItsReason()
        {
            Play();

            // From 2:5 to 3:4 both coordinates change by one, a diagonal step, which is why
            // InvalidMoveDiagonal is expected.
            Player.Run("drag 2 5 3 4");

            Assert.Equal(TipIO.Tip("InvalidMoveDiagonal").Text, CanvasText("Prompt"));
        }

        [Fact]
        public void TutorialAdvancesOnItsMovesAndTheSkipButtonEndsIt()
        {
            Play();
            Assert.Equal(TipIO.Tip("C1L1Drop").Text, CanvasText("Prompt"));
            Player.Run("drag 5 4 5 3");
            Assert.Equal(TipIO.Tip("C1L1Ten").Text, CanvasText("Prompt"));
            Assert.NotNull(UnityEngine.GameObject.Find(Skip));

            Player.Run("click OnSkipTutorial");

            Assert.Equal(TipIO.Tip("AbandonLearning").Text, CanvasText("Prompt"));
            Assert.Null(UnityEngine.GameObject.Find(Skip));
            Player.Run("drag 6 3 5 3");
            Assert.NotEqual(TipIO.Tip("C1L1Void").Text, CanvasText("Prompt"));
        }

        [Fact]
        public void SacrificeAfterTheTutorialIsSkippedShowsNoTutorialTip()
        {
            Play();
            Player.Run("drag 5 4 5 3");
            Player.Run("click OnSkipTutorial");
            // the move that the skipped tutorial's next tip checks for, as a sacrifice
            Layout(c => OmegaWhite, new Dictionary<string, string> { { "6:3", Particle(5) }, { "5:3", Void(0) } });

            Player.Run("drag 6 3 5 3");

            Assert.NotEqual(TipIO.Tip("C1L1Void").Text, CanvasText("Prompt"));
        }

        [Fact]
        public void HintButtonAnimatesAPossibleMove()
        {
            Play();
            Player.Run("click OnSkipTutorial");
            bool shown = false;
            // With |=, shown stays true once any hint request has been handled.
            EventManager.Instance.AddListener<BoardHintRequestEvent>(e => shown |= e.Handled);

            Player.Run("click OnHint");
            Player.Run("wait 5s");

            Assert.True(shown);
        }

        [Fact]
        public void TutorialLevelPlaysItsRecordingBack()
        {
            Launch();
            Player.Run("click OpenScreen LevelSelect");
            Player.Run("toggle checkboxTutorial on");
            Player.Run("click buttonPlay 1");
            // The wait gives the tutorial recording time to load before the mode is checked.
            Player.Run("wait 2s");

            Assert.Equal(ApplicationMode.Playback, GameManager.Mode);
            Assert.Equal("T1BagOmegaWhite", GameManager.Instance.Campaign.Level.Id);
            Player.Run("click OnQuit");
            Assert.Equal(ApplicationMode.Normal, GameManager.Mode);
        }
    }
}
