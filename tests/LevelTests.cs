/*
 * Covers how Braletix levels are loaded and saved. One test writes campaign C1 and its level packs
 * into the test's data folder and has CampaignFactory read them back. Two tests build levels
 * directly and check their shuffle bags: one bag that deals a single token, and bags that survive
 * a Serialize/Deserialize round. The last test stores campaign progress flags through
 * CampaignProgressFactory and reads them back with a new instance. PlayerTest gives each test its
 * own data folder and restores the process-wide settings afterwards; the Player collection runs
 * the tests one at a time.
 */
using System.Linq;
using BRIREVAN.Campaigns;
using BRIREVAN.Levels;
using BRIREVAN.Levels.Braletix;
using BRIREVAN.Tokens;
using Xunit;

namespace BRIREVAN.Tests
{
    [Collection("Player")]
    public class LevelTests : PlayerTest
    {
        [Fact]
        public void CampaignGetsTheLevelsOfItsPacksInOrder()
        {
            Settings.DataPath = data; // no Workshop folder here
            // WriteCampaign points Resources.Root at the data folder and resets the campaign
            // cache, so Create reads these files. Packs 1 and 2 give L1, L2 and L3 in file order,
            // and each className picks the level's type.
            WriteCampaign("{ \"id\": \"C1\", \"kind\": \"Solitaire\", \"players\": [ { \"id\": \"P1\", \"kind\": \"Local\" }, { \"id\": \"B\", \"kind\": \"AI\" } ] }",
                ("levelpack1.json", "{ \"levels\": [ { \"id\": \"L1\", \"className\": \"BRIREVAN.Levels.Braletix.LevelC5L3\", \"seed\": \"1\" },"
                    + " { \"id\": \"L2\", \"className\": \"BRIREVAN.Levels.Braletix.LevelC5L4\", \"seed\": \"2\" } ] }"),
                ("levelpack2.json", "{ \"levels\": [ { \"id\": \"L3\", \"className\": \"BRIREVAN.Levels.Braletix.LevelC4L1\", \"seed\": \"3\" } ] }"),
                // Packs are read until one is missing: levelpack4 follows a gap and is not read.
                ("levelpack4.json", "{ \"levels\": [ { \"id\": \"L4\", \"className\": \"BRIREVAN.Levels.Braletix.LevelC5L3\" } ] }"));
            // Declared outside the try so the finally can dispose it even when an assertion fails.
            // It is disposed only if the campaign implements IDisposable.
            ICampaign campaign = null;
            try
            {
                campaign = CampaignFactory.Create("C1");

                Assert.Equal(new[] { "L1", "L2", "L3" }, campaign.Levels.Select(l => l.Id));
                Assert.Equal(new[] { typeof(LevelC5L3), typeof(LevelC5L4), typeof(LevelC4L1) }, campaign.Levels.Select(l => l.GetType()));
                // Right after creation the current level is the first one in Levels, the very same
                // object.
                Assert.Same(campaign.Levels[0], campaign.Level);
                Assert.Equal(new[] { "P1", "B" }, campaign.Players.Select(p => p.Id));
            }
            finally
            {
                (campaign as System.IDisposable)?.Dispose();
            }
        }

        [Fact]
        public void LevelC5L3DealsOneCircleNineFromOneBagThatNeverRunsDry()
        {
            var level = new LevelC5L3(new LevelMetadata { Id = "C5L3", Seed = "5" });

            // The bag holds exactly one token, so every draw can only give back that token.
            var token = Assert.Single(level.ShuffleBag.fullBag);
            Assert.Equal((TokenKind.Particle, TokenFlavor.Circle, 9), (token.Kind, token.Flavor, token.Number));
            Assert.Equal(16, level.SpawnPoints.Count);
            // All 16 spawn points share one bag object rather than each having its own.
            Assert.All(level.SpawnPoints, sp => Assert.Same(level.ShuffleBag, sp.ShuffleBag));
            Assert.True(level.Validate());
            // More draws than the bag holds: each one is the circle 9 again.
            var drawn = Enumerable.Range(0, 3).Select(i => level.SpawnPoints[i].ShuffleBag.Next()).ToList();
            // Same checks identity: the bag hands out the same token object each time, not a new
            // one.
            Assert.All(drawn, t => Assert.Same(token, t));
        }

        [Fact]
        public void LevelC4L2SavesWhatEachOfItsBagsHasDealt()
        {
            var metadata = new LevelMetadata { Id = "C4L2", Seed = "42" };
            var level = new LevelC4L2(metadata);
            // One draw from the north bag, so the saved state is not the freshly dealt one.
            level.ShuffleBagNorthLL.Next();

            // Same metadata, so the same seed; only Deserialize can bring over the draw made on
            // the first level.
            var resumed = new LevelC4L2(metadata);
            resumed.Deserialize(level.Serialize());

            Assert.Equal(level.ShuffleBagNorthLL.contents.Count, resumed.ShuffleBagNorthLL.contents.Count);
        }

        [Fact]
        public void SavedProgressIsReadBackFromTheProgressFile()
        {
            // The progress factory runs with a local CloudManager component present in the world.
            new UnityEngine.GameObject("Cloud").AddComponent<Cloud.Local.CloudManager>();
            Settings.DataPath = data;
            var saved = CampaignProgressFactory.Create(ProductCode.Braletix);
            // Flags add up per level: L1 gets LevelStarted and then LevelComplete, so LevelStarted
            // | LevelComplete is expected back for it.
            saved.AddFlag("C1", "L1", CampaignProgressFlags.LevelStarted);
            saved.AddFlag("C1", "L1", CampaignProgressFlags.LevelComplete);
            saved.AddFlag("C1", "L2", CampaignProgressFlags.LevelStarted);
            // Save, then Dispose, before a second Create, so the read instance gets its state from
            // the stored data.
            saved.Save();
            saved.Dispose();

            var read = CampaignProgressFactory.Create(ProductCode.Braletix);

            Assert.IsType<Campaigns.Braletix.CampaignProgress>(read);
            Assert.Equal(CampaignProgressFlags.LevelStarted | CampaignProgressFlags.LevelComplete, read.Progress["L1"]);
            Assert.Equal(CampaignProgressFlags.LevelStarted, read.Progress["L2"]);
            // One entry per level id (L1, L2), not one per flag added.
            Assert.Equal(2, read.Progress.Count);
            // Current is not saved (opt-in serialization).
            Assert.Equal(CampaignProgressFlags.None, read.Current);
            read.Dispose();
        }
    }
}
