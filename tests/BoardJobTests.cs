using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIREVAN.Levels;
using Host;
using UnityEngine;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The jobs around a Braletix level as the "BoardBraletix" scene holds them, started from the
    /// Start screen's Play: the level-up panel of a won level with its stars, Replay and Share.
    /// </summary>
    [Collection("Player")]
    public class BoardJobTests : PlayerTest
    {
        public BoardJobTests()
        {
            Play();
        }

        [Fact]
        public void WonLevelShowsThePanelWithItsStarsAndReplayStartsTheLevelAgain()
        {
            // what earlier runs of the program in this process left is finalized before the level is won
            GC.Collect();
            GC.WaitForPendingFinalizers();

            WinLevel();

            var badge = UnityEngine.Object.FindObjectOfType<LevelBadge>();
            Assert.NotNull(badge);
            Assert.True(badge.star1.On && badge.star2.On && badge.star3.On);
            Assert.Contains("buttons: Replay, LevelSelect, Share", Player.Show());

            Player.Run("click Replay");

            Assert.Equal(BoardState.Ready, Board.State);
            Assert.Equal(1, GameManager.Instance.Campaign.Level.Turn);
            Assert.Equal(0, GameManager.Instance.Campaign.Level.MagicSquares);
            Assert.Equal(0, Human.Score);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LevelUpPanel>());
        }

        [Fact]
        public void ShareOnTheLevelUpPanelWritesTheCaptureAndOpensTheShareLink()
        {
            WinLevel();

            Player.Run("click Share");

            Assert.True(File.Exists(Path.Combine(data, "Braletix.png")));
            Assert.StartsWith("http://twitter.com/intent/tweet?text=I+love+Braletix.", Application.LastOpenedURL);
            Assert.True(GameObject.Find("BoardBraletix/Canvas/LevelUpPanel/Share/Icon").activeSelf);
        }
    }
}
