using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN;
using BRIREVAN.Boards;
using BRIREVAN.Huds;
using BRIREVAN.Levels;
using BRIREVAN.Players;
using BRIREVAN.Tiles;
using BRIREVAN.UI;
using Braletix = BRIREVAN.Boards.Braletix;

namespace Host
{
    /// <summary>
    /// The "BoardBraletix" scene (Campaign.Scene of the Braletix campaigns) in its plainest working
    /// form: the objects every full scene holds (Scenes.BuildSceneBase: GameManager, camera,
    /// ObjectPool for "Braletix/Token", ...), the Braletix Board with one Tile per active tile of
    /// the base Board's stacks and its cursor and marker Selectors, BoardScore and BoardHint, and
    /// the HUD: the prompt, the score bark, the two players' scores, the level name, the board
    /// stats and the level-up panel (with its share button).
    /// </summary>
    public static class BoardBraletixScene
    {
        public const string Name = "BoardBraletix";

        /// <summary>Names of the level-up panel's buttons, after the ScreenActions handler each calls.</summary>
        public const string Replay = "Replay";
        public const string LevelSelect = "LevelSelect";

        /// <summary>Name of the level-up panel's share button (ShareButton.OnShare).</summary>
        public const string Share = "Share";

        /// <summary>Names of the HUD's hint button (BoardHintButton.OnHint) and the tutorial's skip button (SkipTutorialButton.OnSkipTutorial).</summary>
        public const string Hint = "OnHint";
        public const string SkipTutorial = "OnSkipTutorial";

        public static void Build()
        {
            Scenes.BuildSceneBase(ScreenId.Game, ScreenFlags.None, ScreenId.None);
            Builder.Root(Name, root =>
            {
                BuildBoard(root);
                Builder.Add<Braletix.BoardScore>(Builder.Child(root, "BoardScore"));
                Builder.Add<Braletix.BoardHint>(Builder.Child(root, "BoardHint"));
                BuildHud(Builder.Child(root, "Canvas", typeof(Canvas)));
            });
        }

        private static void BuildBoard(GameObject root)
        {
            GameObject boardObject = Builder.Child(root, "Board");
            // centred on the scene's camera, which looks at the origin
            boardObject.transform.localPosition = new Vector3(-3.5f, -3.5f, 0f);
            var board = boardObject.AddComponent<Braletix.Board>();
            board.prefabs = new BoardPrefabs
            {
                cursor = Builder.Template("Cursor", typeof(SpriteRenderer), typeof(Selector)),
                marker = Builder.Template("Marker", typeof(SpriteRenderer), typeof(Selector)),
            };
            Builder.Fill(board);

            // the tiles of the base Board's stacks: files 2-5 and ranks 2-5 of the 8x8 board
            int tilesLayer = LayerMask.NameToLayer("Tiles");
            for (int x = 0; x < 8; x++)
            {
                for (int y = 0; y < 8; y++)
                {
                    bool file = x >= 2 && x <= 5;
                    bool rank = y >= 2 && y <= 5;
                    if (!file && !rank)
                    {
                        continue;
                    }
                    string id = string.Format("{0}:{1}", x, y);
                    GameObject tileObject = Builder.Child(boardObject, string.Format("Tile ({0})", id), typeof(SpriteRenderer), typeof(BoxCollider));
                    tileObject.layer = tilesLayer;
                    tileObject.transform.localPosition = new Vector3(x, y, 0f);
                    tileObject.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
                    var tile = tileObject.AddComponent<Tile>();
                    tile.id = id;
                    tile.kind = file && rank ? Tile.Kind.Match
                        : IsInMoveRing(x, y) ? Tile.Kind.DeckInner
                        : Tile.Kind.DeckOuter;
                    Builder.Fill(tile);
                }
            }
        }

        /// <summary>The ring of tiles around the match region that the base Board adds to its move region.</summary>
        private static bool IsInMoveRing(int x, int y)
        {
            return (x >= 2 && x <= 5 && (y == 1 || y == 6)) || (y >= 2 && y <= 5 && (x == 1 || x == 6));
        }

        private static void BuildHud(GameObject canvas)
        {
            GameObject prompt = Builder.Child(canvas, "Prompt", typeof(TextMeshProUGUI), typeof(MessageText));
            Builder.Add<BRIREVAN.Huds.Braletix.HudPrompt>(prompt);

            Builder.Add<HudBark>(Builder.Child(canvas, "Bark", typeof(TextMeshProUGUI), typeof(MessageText)));

            AddPlayerScore(canvas, "P1");
            AddPlayerScore(canvas, "Braletix");

            GameObject levelName = Builder.Child(canvas, "LevelName", typeof(TextMeshProUGUI));
            Builder.Add<LevelNameDisplay>(levelName).levelName = levelName.GetComponent<TextMeshProUGUI>();

            // under "Scene", where DebugToggleController looks for the stats it toggles
            GameObject stats = Builder.Child(GameObject.Find("Scene/Canvas"), "BoardStats", typeof(Text));
            Builder.Add<BoardStats>(stats).labelStats = stats.GetComponent<Text>();

            // the level-up panel, shown by HudActions at level up and game over
            GameObject panel = Builder.Child(canvas, "LevelUpPanel", typeof(ScreenActions));
            panel.SetActive(false);
            var actions = panel.GetComponent<ScreenActions>();
            var handlers = new Dictionary<string, UnityEngine.Events.UnityAction>
            {
                { Replay, actions.OnReplay },
                { LevelSelect, actions.OnLevelSelect },
            };
            foreach (var handler in handlers)
            {
                Builder.Child(panel, handler.Key, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(handler.Value);
            }
            // the share button captures the HUD canvas (the screen); its icon is a child it hides meanwhile
            GameObject share = Builder.Child(panel, Share, typeof(Image), typeof(Button));
            var shareButton = share.AddComponent<ShareButton>();
            shareButton.screenCaptureRegion = canvas;
            shareButton.buttonIcon = Builder.Child(share, "Icon", typeof(Image)).GetComponent<Image>();
            Builder.Fill(shareButton);
            share.GetComponent<Button>().onClick.AddListener(shareButton.OnShare);
            Builder.Add<LevelUpPanel>(panel).selectableContainerDefault = panel;

            GameObject badge = Builder.Child(panel, "LevelBadge");
            var levelBadge = badge.AddComponent<LevelBadge>();
            levelBadge.star1 = Star(badge, "Star1");
            levelBadge.star2 = Star(badge, "Star2");
            levelBadge.star3 = Star(badge, "Star3");

            GameObject hudActionsObject = Builder.Child(canvas, "HudActions");
            var hudActions = hudActionsObject.AddComponent<HudActions>();
            hudActions.productCodes = ProductCode.Braletix;
            hudActions.levelBadge = levelBadge;
            hudActions.levelUpPanel = panel;
            // no in-game menu panel in this scene: HudActions logs that it has none to remove

            // the hint button, whose image BoardHintButton pulses, and the tutorial's skip button
            GameObject hint = Builder.Child(canvas, Hint, typeof(Image), typeof(Button));
            var hintButton = hint.AddComponent<BoardHintButton>();
            hintButton.buttonImage = Builder.Child(hint, "Pulse", typeof(Image)).GetComponent<Image>();
            hintButton.buttonImage.gameObject.SetActive(false);
            hint.GetComponent<Button>().onClick.AddListener(hintButton.OnHint);
            var skipButton = Builder.Child(canvas, "Tutorial").AddComponent<BRIREVAN.Tips.SkipTutorialButton>();
            skipButton.button = Builder.Child(skipButton.gameObject, SkipTutorial, typeof(Image), typeof(Button));
            skipButton.button.SetActive(false);
            skipButton.button.GetComponent<Button>().onClick.AddListener(skipButton.OnSkipTutorial);
        }

        private static void AddPlayerScore(GameObject canvas, string playerId)
        {
            GameObject score = Builder.Child(canvas, "Score" + playerId, typeof(Image));
            GameObject text = Builder.Child(score, "Score", typeof(TextMeshProUGUI), typeof(ScoreText));
            var playerScore = score.AddComponent<PlayerScore>();
            playerScore.playerId = playerId;
            playerScore.score = text.GetComponent<ScoreText>();
            playerScore.badge = score.GetComponent<Image>();
        }

        private static LevelStar Star(GameObject badge, string name)
        {
            GameObject star = Builder.Child(badge, name, typeof(Image));
            var levelStar = star.AddComponent<LevelStar>();
            levelStar.star = star.GetComponent<Image>();
            Builder.Fill(levelStar);
            return levelStar;
        }
    }
}
