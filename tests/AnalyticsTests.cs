using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIREVAN.Analytics;
using BRIREVAN.Audio;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Products;
using UnityEngine;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// Analytics as the game starts it: GameManager loads the product, which makes the Analytics
    /// prefab unless the settings disable it. Where nothing else (the host) has registered the
    /// prefabs Product.Load needs, they are registered here in their plainest form.
    /// </summary>
    [Collection("Player")]
    public class AnalyticsTests : PlayerTest
    {
        private readonly List<string> registered = new List<string>();

        public AnalyticsTests()
        {
            Settings.DataPath = data;
            Application.persistentDataPath = data;
            // Campaign C1 with one local player and one level.
            WriteCampaign("{ \"id\": \"C1\", \"kind\": \"Solitaire\", \"players\": [ { \"id\": \"P1\", \"kind\": \"Local\" } ] }",
                ("levelpack1.json", "{ \"levels\": [ { \"id\": \"L1\", \"number\": 1, \"className\": \"BRIREVAN.Levels.Braletix.LevelC5L3\", \"seed\": \"1\" } ] }"));
            Register("Braletix/ProductSettings", () => Prefab("ProductSettings", go => go.AddComponent<ProductSettings>().productFlags = ProductFlags.Analytics));
            Register("Braletix/AudioManager", () => Prefab("AudioManager", go => go.AddComponent<AudioManager>()));
            Register("Braletix/Analytics", () => Prefab("Analytics", go =>
            {
                go.AddComponent<AnalyticsManager>();
                new GameObject("GameEventsAnalytics").AddComponent<BRIREVAN.Analytics.Braletix.GameEventsAnalytics>().transform.SetParent(go.transform);
            }));
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (var path in registered)
            {
                Resources.RegisterPrefab(path, () => null);
            }
        }

        private void Register(string path, Func<GameObject> build)
        {
            if (Resources.Load(path) == null)
            {
                Resources.RegisterPrefab(path, build);
                registered.Add(path);
            }
        }

        private static GameObject Prefab(string name, Action<GameObject> fill)
        {
            var go = new GameObject(name);
            fill(go);
            return go;
        }

        private string[] Hits()
        {
            var path = Path.Combine(Application.persistentDataPath, "GUA-offline-queue.dat");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        /// <summary>
        /// The game on campaign C1, its product loaded with the game's settings as the game loads
        /// it (a second load replaces what an earlier one made).
        /// </summary>
        private static GameManager StartGame()
        {
            var game = Singleton<GameManager>.Instance;
            game.Campaign = CampaignFactory.Create("C1");
            Product.Instance.Load(game.gameObject, game.ApplicationSettings);
            Engine.Step();
            return game;
        }

        [Fact]
        public void LevelUpIsSentAsHitsOfCategoryLevelUp()
        {
            StartGame();

            EventManager.Instance.Raise(new BoardStateEvent { State = BoardState.LevelUp });

            var hits = Hits();
            Assert.All(hits, h => Assert.StartsWith("v=1&t=event&ec=LevelUp&", h));
            Assert.Equal(new[] { "PlayerScore", "Level", "Turn", "BraletixScore" }, hits.Select(h => h.Split("&ea=")[1].Split('&')[0]));
        }

        [Fact]
        public void NoHitIsRecordedOnceAnalyticsIsDisabledInTheSettings()
        {
            var game = StartGame();

            game.AnalyticsDisabled = true;
            Engine.Step();
            EventManager.Instance.Raise(new BoardStateEvent { State = BoardState.LevelUp });

            Assert.Empty(Hits());
        }
    }
}
