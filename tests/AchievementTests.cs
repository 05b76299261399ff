using System.IO;
using System.Linq;
using BRIREVAN.Achievements;
using BRIREVAN.Achievements.Braletix;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Leaderboards.Braletix;
using BRIREVAN.SocialPlatforms;
using BRIREVAN.Stats;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// Achievements, leaderboards and stats kept by the local platform in the saved settings.
    /// The Steam side (SteamStatManager, SteamSocialPlatform) is not tested here: both wait for
    /// SteamManager.Initialized, which the launch check keeps false.
    /// </summary>
    [Collection("Player")]
    public class AchievementTests : PlayerTest
    {
        private readonly ISocialPlatform activeBefore = Social.Active;

        public AchievementTests()
        {
            Settings.DataPath = data;
            Application.persistentDataPath = data;
        }

        public override void Dispose()
        {
            base.Dispose();
            Social.Active = activeBefore;
        }

        /// <summary>
        /// A start of the game as far as achievements go: the Achievements object with one
        /// achievement and one level leaderboard under it, its Start run, and a local platform
        /// signed in, which loads what earlier runs saved.
        /// </summary>
        private static LocalSocialPlatform Start()
        {
            Host.Player.Reset();
            var manager = new GameObject("Achievements").AddComponent<AchievementManager>();
            var achievement = new GameObject("Triumph").AddComponent<TriumphAchievement>();
            achievement.description = new AchievementDescriptionSerializer { id = "Triumph" };
            achievement.transform.SetParent(manager.transform);
            var leaderboard = new GameObject("C1L1").AddComponent<BraletixLeaderboard>();
            leaderboard.description = new LeaderboardSerializer { id = "C1L1" };
            leaderboard.transform.SetParent(manager.transform);
            UnityEngine.Engine.Step();

            var platform = new GameObject("LocalSocialPlatform").AddComponent<LocalSocialPlatform>();
            platform.Authenticate(new LocalUser(), null);
            return platform;
        }

        [Fact]
        public void ReportedAchievementIsAchievedAfterReload()
        {
            Start().ReportProgress("Triumph", 100, null);
            Assert.True(File.Exists(Settings.FilenameFromKey(SettingsKey.Achievements + "Triumph")));

            IAchievement[] loaded = null;
            Start().LoadAchievements(a => loaded = a);

            var achievement = Assert.IsType<Achievement>(Assert.Single(loaded));
            Assert.Equal("Triumph", achievement.id);
            Assert.True(achievement.completed);
        }

        [Fact]
        public void LevelScoreRanksAmongEarlierScores()
        {
            var platform = Start();
            PlayLevel();
            platform.ReportScore(50, "C1L1", null);
            platform.ReportScore(80, "C1L1", null);
            Assert.True(File.Exists(Settings.FilenameFromKey(SettingsKey.Leaderboards + "C1L1")));

            platform = Start();
            PlayLevel();
            platform.ReportScore(65, "C1L1", null);

            IScore[] scores = null;
            platform.LoadScores("C1L1", s => scores = s);
            Assert.Equal(new[] { (80L, 1), (65L, 2), (50L, 3) }, scores.Cast<Score>().Select(s => (s.value, s.rank)));
        }

        /// <summary>
        /// The game is at the first level of its campaign when a level score is reported.
        /// </summary>
        private void PlayLevel()
        {
            WriteCampaign("{ \"id\": \"C1\", \"kind\": \"Solitaire\", \"players\": [ { \"id\": \"P1\", \"kind\": \"Local\" }, { \"id\": \"B\", \"kind\": \"AI\" } ],"
                + " \"levels\": [ { \"id\": \"C1L1\", \"number\": 1, \"className\": \"BRIREVAN.Levels.Braletix.LevelC5L3\", \"seed\": \"1\" } ] }");
            Singleton<GameManager>.Instance.Campaign = CampaignFactory.Create("C1");
        }

        [Fact]
        public void StatIncrementedByStatManagerIsSaved()
        {
            var manager = new GameObject("StatManager").AddComponent<StatManager>();
            UnityEngine.Engine.RunSeconds(1f);
            var stat = manager.Stats.Single(s => s.Id == "LevelsStarted");
            int before = int.Parse(stat.Value);

            EventManager.Instance.Raise(new GameStateEvent { State = GameState.NewLevel });

            var saved = JObject.Parse(File.ReadAllText(Settings.FilenameFromKey(SettingsKey.StatsOverall + "LevelsStarted")));
            Assert.Equal(before + 1, (int)saved["intValue"]);
        }
    }
}
