using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BRIREVAN.Steamworks;
using BRIREVAN.UI;
using Host;
using Steamworks;
using UnityEngine;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// Achievements, stats, leaderboards and the demo, tried behind the Steam launch check: each
    /// test makes its own SteamAPI.Init call and puts a SteamManager in the state a successful
    /// Awake leaves, then plays the program as host/ starts it.
    /// </summary>
    [Collection("Player")]
    public class AchievementTests : PlayerTest
    {
        public AchievementTests()
        {
            Assert.True(SteamAPI.Init());
            LaunchWithSteam();
            Player.Run("click OnPlay");
        }

        /// <summary>A fresh process on the same data folder, with the running Steam client.</summary>
        private void LaunchWithSteam()
        {
            // a new process has no social platform yet: AchievementManager activates its own
            Social.Active = null;
            Launch();
            var go = new GameObject("SteamManager");
            go.SetActive(false);
            var steam = go.AddComponent<SteamManager>();
            // what Awake leaves once RestartAppIfNecessary has let it through and SteamAPI.Init succeeded
            typeof(Behaviour).GetField("m_Awoken", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(steam, true);
            typeof(SteamManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(steam, true);
            // under the GameManager, where Product.Load puts its prefabs
            go.transform.SetParent(GameManager.Instance.transform);
            go.SetActive(true);
            Player.Run("wait 3s");
        }

        public override void Dispose()
        {
            base.Dispose();
            SteamAPI.Shutdown();
        }

        private static bool Achieved(string id)
        {
            Assert.True(SteamUserStats.GetAchievement(id, out bool achieved));
            return achieved;
        }

        private static int Stat(string id)
        {
            Assert.True(SteamUserStats.GetStat(id, out int value));
            return value;
        }

        /// <summary>
        /// Plays the level to its end from a board one move from it, with these tokens besides
        /// and these moves first; the last move is worth 80 points.
        /// </summary>
        private static void PlayLevel(Dictionary<string, string> tokens, params string[] moves)
        {
            tokens["3:2"] = tokens["3:3"] = Particle(4);
            Layout(c => Particle(((int)(c.Position.x + c.Position.y)) % 2 + 1), tokens, Board.MatchRegion.FindAll(k => k != "3:3"));
            foreach (string move in moves)
            {
                Player.Run(move);
            }
            Player.Run("drag 3 2 3 3");
            Player.Run("wait 7s");
        }

        private static string Void(int power) => $"{{\"kind\":\"Void\",\"power\":{power}}}";

        [Fact]
        public void WonLevelSetsItsAchievementsButPerfectLevelOnlyWithoutASacrifice()
        {
            PlayLevel(new Dictionary<string, string> { { "5:2", Particle(5) }, { "5:3", Void(0) } }, "drag 5 2 5 3");
            Assert.True(Achieved("SacrificeAchievement"));
            Assert.False(Achieved("PerfectLevelAchievement"));
            Assert.NotEqual("Perfect Game!", CanvasText("Prompt"));

            Player.Run("click Replay");
            PlayLevel(new Dictionary<string, string>());
            Assert.True(Achieved("PerfectLevelAchievement"));
            Assert.True(Achieved("DesignScoreAchievement"));
            Assert.True(Achieved("EfficiencyAchievement"));

            Player.Run("click LevelSelect");
            Player.Run("click OpenScreen Achievements");
            string screen = Player.Show();
            Assert.Contains("text title: \"Perfect Level\"\n  text description: \"Reached the design score with no grab and no sacrifice.\"", screen);
            Assert.Contains("text title: \"Efficiency\"\n  text description: \"Finished a level in 8 turns or fewer.\"", screen);
        }

        [Fact]
        public void SacrificesGrabsVoidsAndLevelsStartedAreStoredAndListed()
        {
            PlayLevel(new Dictionary<string, string> { { "4:4", Particle(7) }, { "4:5", Particle(8) }, { "5:3", Particle(5) }, { "5:2", Void(0) },
                { "2:5", "{\"kind\":\"Proto\",\"number\":16}" }, { "2:4", Void(Boards.Braletix.Board.HotPower) } }, "drag 4 5 4 4", "drag 5 3 5 2", "drag 2 5 2 4");
            Assert.Equal((1, 1, 1, 1), (Stat("Sacrifices"), Stat("Grabs"), Stat("VoidsCreated"), Stat("LevelsStarted")));

            Player.Run("click LevelSelect");
            Player.Run("click OpenScreen Achievements");
            Assert.Contains("text textTitle: \"Sacrifices to the void\"\n  text textValue: \"1\"", Player.Show());
        }

        [Fact]
        public void WonLevelsScoreIsListedAndItsRecordingPlayedBack()
        {
            PlayLevel(new Dictionary<string, string>());
            Player.Run("click LevelSelect");
            Player.Run("click OpenScreen Leaderboards");
            Assert.Contains($"text textRank: \"1\"\n  text textUserId: \"{System.Environment.UserName}\"\n  text textScore: \"80\"", Player.Show());

            Player.Run("click buttonPlayback");
            Assert.Equal(ApplicationMode.Playback, GameManager.Mode);
            Player.Run("click OnPlay");
            Assert.Contains("Progress: \"1/1\"", Player.Show());

            // the score read back from the saved leaderboard keeps its move count
            LaunchWithSteam();
            Player.Run("click OpenScreen Leaderboards");
            Assert.Contains("text textPlayback: \"1\"", Player.Show());
        }

        [Fact]
        public void IdleStartScreenPlaysTheWonLevelBackUntilAnAction()
        {
            PlayLevel(new Dictionary<string, string>());
            Player.Run("click LevelSelect");
            Player.Run("click OpenScreen Start");
            string saved = File.ReadAllText(Path.Combine(data, "Game.txt"));

            Player.Run("wait 181s");
            Assert.Equal(ApplicationMode.Playback, GameManager.Mode);
            Assert.Contains("scene: Playback\nscreen: Playback (Screen)\ntext GameManager/PlaybackHud/Controls/Progress", Player.Show());

            Player.Run("action Action1");
            Assert.Equal(ScreenId.Start, MenuManager.Instance.CurrentScene.ScreenId);
            Assert.Equal(ApplicationMode.Normal, GameManager.Mode);
            Assert.Equal(saved, File.ReadAllText(Path.Combine(data, "Game.txt")));
        }

        [Fact]
        public void IdleStartScreenPlaysBackTheOnlyScore()
        {
            // won below the design score: no Perfect score, so the level's score is the only one
            GameManager.Instance.Campaign.Level.DesignScore = 100;
            PlayLevel(new Dictionary<string, string>());
            Player.Run("click LevelSelect");
            Player.Run("click OpenScreen Start");

            Player.Run("wait 181s");
            Assert.Equal(ApplicationMode.Playback, GameManager.Mode);
        }
    }
}
