using System;
using System.Linq;
using UnityEngine;
using BRIREVAN.Achievements;
using BRIREVAN.Analytics;
using BRIREVAN.Audio;
using BRIREVAN.Boards;
using BRIREVAN.Products;
using BRIREVAN.Sprites;
using BRIREVAN.Themes;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The prefabs and assets the program loads from Resources by name, in their plainest working
    /// form. SteamManager is left out: its launch check (RestartAppIfNecessary) refuses a game
    /// not started by Steam, and Product.Load tolerates its absence.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>Sprite names the code asks the SpriteManager for (screen icons, Braletix tokens).</summary>
        private static readonly string[] SpriteNames =
        {
            "Tokens-Play", "Tokens-Gear", "Tokens-Speaker", "Tokens-VideoCamera", "Tokens-SpeechBubble",
            "Tokens-Gears", "Tokens-Achievements", "Tokens-Leaderboards", "Tokens-Circle",
            "TokensCircle", "TokensCircleShadow", "TokensSquare", "TokensSquareShadow",
            "TokensTriangle", "TokensTriangleShadow", "TokensClaw", "TokensClawShadow", "TokensFlare",
        };

        public static void Register()
        {
            string folder = Product.ProductCode.ToString();
            Resources.RegisterPrefab($"{folder}/AudioManager", BuildAudioManager);
            Resources.RegisterPrefab($"{folder}/CommandRecorder", () => Builder.Template("CommandRecorder", typeof(BoardCommandRecorder)));
            Resources.RegisterPrefab($"{folder}/Analytics", () => Builder.Template("Analytics",
                typeof(AnalyticsManager), typeof(global::Analytics), typeof(AchievementAnalytics), typeof(MenuEventsAnalytics),
                typeof(BRIREVAN.Analytics.Braletix.GameEventsAnalytics)));
            Resources.RegisterPrefab($"{folder}/Achievements", BuildAchievements);
            Resources.RegisterPrefab($"{folder}/UnityAds", () => Builder.Template("UnityAds", typeof(BRIREVAN.Ads.UnityAdManager)));
            Resources.RegisterPrefab($"{folder}/SpriteManager", BuildSpriteManager);
            Resources.RegisterPrefab($"{folder}/Token", BuildToken);
            // HudBark's pooled score text: a MessageText (with the TMP_Text it shows) on a RectTransform
            Resources.RegisterPrefab($"{folder}/TextBark", () => Builder.Template("TextBark", typeof(TMPro.TextMeshProUGUI), typeof(BRIREVAN.UI.MessageText)));
            Resources.Register("Product", BuildProduct);
        }

        /// <summary>AudioManager whose music source holds a (blank) looping music clip, so Play starts it.</summary>
        private static GameObject BuildAudioManager()
        {
            GameObject go = Builder.Template("AudioManager", typeof(AudioManager));
            AudioSource music = go.GetComponent<AudioManager>().musicAudioSource;
            music.clip = new AudioClip { name = "Music" };
            music.loop = true;
            return go;
        }

        /// <summary>AchievementManager with one child per achievement of the product (its id is the class name), the AchievementStats that set the player's flags they read, and the level leaderboards loader.</summary>
        private static GameObject BuildAchievements()
        {
            GameObject go = Builder.Template("Achievements", typeof(AchievementManager));
            string ns = $"BRIREVAN.Achievements.{Product.ProductCode}";
            foreach (Type t in typeof(AchievementHandler).Assembly.GetTypes()
                         .Where(t => t.Namespace == ns && !t.IsAbstract && typeof(AchievementHandler).IsAssignableFrom(t))
                         .OrderBy(t => t.Name, StringComparer.Ordinal))
            {
                var handler = (AchievementHandler)Builder.Child(go, t.Name, t).GetComponent(t);
                Builder.Fill(handler);
                handler.description.id = t.Name;
            }
            Builder.Child(go, "AchievementStats", typeof(BRIREVAN.Achievements.Braletix.AchievementStats));
            Builder.Fill(Builder.Child(go, "LevelLeaderboardLoader", typeof(BRIREVAN.Leaderboards.Braletix.LevelLeaderboardLoader))
                .GetComponent<BRIREVAN.Leaderboards.Braletix.LevelLeaderboardLoader>());
            return go;
        }

        private static GameObject BuildSpriteManager()
        {
            GameObject go = Builder.Template("SpriteManager", typeof(SpriteManager));
            var list = Builder.Child(go, "SpriteList", typeof(SpriteList)).GetComponent<SpriteList>();
            list.sprites = SpriteNames.Select(n => new Sprite { name = n }).ToList();
            return go;
        }

        /// <summary>The pooled Braletix token: drawn with sprites (no meshes), with a collider on the "Tokens" layer for the board's raycasts.</summary>
        private static GameObject BuildToken()
        {
            GameObject go = Builder.Child(null, "Token", typeof(BRIREVAN.Tokens.Braletix.Token), typeof(BoxCollider));
            go.layer = LayerMask.NameToLayer("Tokens");
            Builder.Fill(go.GetComponent<BRIREVAN.Tokens.Braletix.Token>(), "triangleMesh", "squareMesh", "circleMesh");
            return go;
        }

        /// <summary>The Product asset with its Theme (whose background animation prefab is a Bokehs).</summary>
        private static Object BuildProduct()
        {
            var product = ScriptableObject.CreateInstance<Product>();
            product.Theme = Builder.Template("Theme", typeof(Theme)).GetComponent<Theme>();
            return product;
        }
    }
}
