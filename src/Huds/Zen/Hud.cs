/*
 * Keeps the Zen HUD's two rows of images in step with the campaign. Pebble images track the
 * current level's magic-square count, and superstone images track how far the level number has
 * advanced. Controller initialization fills both rows, each new magic square refreshes the
 * pebbles, and a new level empties the pebbles and recomputes the superstones. Both rows use the
 * count of enabled images as the index of the next slot to fill, so enabled images are treated as
 * a leading run of each list. Each newly enabled image gets a sprite loaded by name and a
 * move-and-scale animation.
 */
using BRIREVAN.Events;
using BRIREVAN.Huds;
using BRIREVAN.Products;
using BRIREVAN.Sprites;
using BRIREVAN.Tokens.Zen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Huds.Zen
{
    public class Hud : EventHandler
    {
        #region types

        /// <summary>
        /// Inspector-editable settings shared by every image animation that this HUD starts.
        /// </summary>
        [System.Serializable]
        public class Animations
        {
            #region fields

            public AutoMotion.EaseType moveEaseType;
            /// <summary>
            /// Used for the move and for each of the two scale steps, so one image animation lasts
            /// twice this value.
            /// </summary>
            public float moveDuration = 1.0f;

            #endregion fields
        }
        #endregion types

        #region fields

        public Animations animations;

        /// <summary>
        /// Slots are filled from the front, one per magic square in the level; magic squares beyond
        /// this list's count are not shown.
        /// </summary>
        public List<Image> pebbles;

        /// <summary>
        /// ShowSuperstones indexes up to position three, so this list needs at least four images.
        /// </summary>
        public List<Image> superstones;

        #endregion fields

        #region properties

        public string TokenAsset
        {
            get { return Product.ProductCode + "/Token"; }
        }

        /// <summary>
        /// Counts enabled images rather than finding the first gap, and ShowPebbles uses the result
        /// as the next index to fill.
        /// </summary>
        public int ActivePebbleCount
        {
            get
            {
                int count = 0;

                foreach (Image image in pebbles)
                {
                    if (image.enabled == true)
                    {
                        ++count;
                    }
                }

                return count;
            }
        }

        public int ActiveSuperstoneCount
        {
            get
            {
                int count = 0;

                foreach (Image image in superstones)
                {
                    if (image.enabled == true)
                    {
                        ++count;
                    }
                }

                return count;
            }
        }

        #endregion properties

        #region subscriptions

        public override void SubscribeEvents()
        {
            Log.Debug($"Zen.Hud.SubscribeEvents() this={this}");
            Events.AddListener<GameStateEvent>(OnGameState);
            Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.AddListener<MoveResolvedEvent>(OnMoveResolved);
            Events.AddListener<BoardMagicSquareEvent>(OnBoardMagicSquare);
        }

        /// <summary>
        /// Removes exactly the four listeners that SubscribeEvents adds, so the two lists must
        /// change together.
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Debug($"Zen.Hud.UnsubscribeEvents() this={this}");
            Events.RemoveListener<GameStateEvent>(OnGameState);
            Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.RemoveListener<MoveResolvedEvent>(OnMoveResolved);
            Events.RemoveListener<BoardMagicSquareEvent>(OnBoardMagicSquare);
        }

        /// <summary>
        /// Occurs when the board finds a new magic square
        /// </summary>
        protected virtual void OnBoardMagicSquare(BoardMagicSquareEvent e)
        {
            Log.Debug($"Zen.Hud.OnBoardMagicSquare({e})");
            ShowPebbles();
        }

        /// <summary>
        /// Occurs when the player makes a move
        /// </summary>
        protected virtual void OnMoveResolved(MoveResolvedEvent e)
        {
        }

        void OnGameControllerInitialized(GameControllerInitializedEvent e)
        {
            Log.Debug($"Zen.Hud.OnGameControllerInitialized({e}");
            ShowPebbles();
            ShowSuperstones();
        }

        protected virtual void OnGameState(GameStateEvent e)
        {
            switch (e.State)
            {
                case GameState.New:
                    break;

                case GameState.Ready:
                    break;

                case GameState.LevelUp:
                    break;

                case GameState.NewLevel:
                    // Pebbles are cleared so the new level starts with none, and superstones are
                    // recomputed from the new level number.
                    ClearPebbles();
                    ShowSuperstones();
                    break;

                case GameState.GameOver:
                    break;
            }
        }

        #endregion subscriptions

        #region methods

        public void ClearSuperstones()
        {
            Log.Debug($"Zen.Hud.ClearSuperstones()");

            foreach (Image image in superstones)
            {
                image.enabled = false;
            }
        }

        public void ClearPebbles()
        {
            Log.Debug($"Zen.Hud.ClearPebbles()");

            foreach (Image image in pebbles)
            {
                image.enabled = false;
            }
        }

        public void ShowSuperstones()
        {
            int levelNumber = Game.Campaign.Level.Number;
            Log.Debug($"Zen.Hud.ShowSuperstones(), levelNumber={levelNumber}, this={this}");

            // Levels 1 and below show no superstones.
            if (levelNumber <= 1)
            {
                ClearSuperstones();
                return;
            }

            // Each superstone covers a block of eight levels after the first. Levels 2 to 9 give
            // 1, 10 to 17 give 2, 18 to 25 give 3, and 26 to 33 give 4, because Ceil((level - 1) /
            // 8) rounds partial blocks up.
            int indentNumber = (int)Mathf.Ceil((levelNumber - 1) / 8.0f);

            // A result of 4 or 8 becomes 0 here and is set back to 4 below, so the range is always
            // 1 to 4. For example, level 34 gives Ceil(33 / 8) = 5, which wraps to 1.
            indentNumber = indentNumber % 4;

            // In this app we display 4 superstones
            if (indentNumber == 0)
            {
                indentNumber = 4;
            }

            int stoneCount = ActiveSuperstoneCount;

            // With at least as many stones lit as needed, the loop disables from the top down to
            // index indentNumber - 1. That leaves indentNumber - 1 stones, so the last one is
            // redrawn below with the current level's sprite. For example, 3 active with
            // indentNumber 2 disables indexes 2 and 1.
            if (stoneCount >= indentNumber)
            {
                for (int i = stoneCount; i >= indentNumber; --i)
                {
                    Log.Debug($"Hud.ShowSuperstones() disabling, stoneCount={stoneCount}, indentNumber={indentNumber}, i={i}");

                    if (i > 0)
                    {
                        Log.Debug($"Hud.ShowSuperstones() disabling superstone at index={i - 1}");
                        superstones[i - 1].enabled = false;
                    }
                }
            }

            // Recounted because the loop above may have disabled stones.
            stoneCount = ActiveSuperstoneCount;

            Log.Debug($"Zen.Hud.ShowSuperstones() before adding, stoneCount={stoneCount}, indentNumber={indentNumber}");

            for (int i = stoneCount; i < indentNumber; ++i)
            {
                Log.Debug($"Zen.Hud.ShowSuperstones() adding, indentNumber={indentNumber}, i={i}");

                int spriteId;
                // Completed blocks use the sprites for levels 8, 16 and 24, and only the last slot
                // uses levelNumber - 1. For example, level 20 gives indentNumber 3, so index 0
                // uses 8, index 1 uses 16 and index 2 uses 19.
                if (i < indentNumber - 1)
                {
                    // +1, levelNumber 8 => SuperStone1-8
                    spriteId = TokenSprites.SpriteId((i + 1) * 8, 1);
                }
                else
                {
                    spriteId = TokenSprites.SpriteId(levelNumber - 1, 1);
                }
                Log.Debug($"Zen.Hud.ShowSuperstones() adding, spriteId={spriteId}, i={i}");

                // AnimateImage applies this start as a world position, then moves the image to the
                // local position read here.
                Vector3 start = new Vector3(0.0f, -10.0f, 0.0f);
                string spriteAsset = $"Stones-{spriteId.ToString()}";
                Sprite sprite = SpriteManager.Instance.Sprite(spriteAsset);

                Image image = superstones[i];
                image.sprite = sprite;
                image.enabled = true;

                StartCoroutine(AnimateImage(image, start, image.transform.localPosition));
            }
        }

        public void ShowPebbles()
        {
            Log.Debug($"Zen.Hud.ShowPebbles(), this={this}");
            int pebbleCount = pebbles.Count;
            int magicSquares = Game.Campaign.Level.MagicSquares;
            int activePebbleCount = ActivePebbleCount;
            // Clamped so the fill loop never indexes past the last pebble image.
            if (magicSquares > pebbleCount)
            {
                magicSquares = pebbleCount;
            }

            // Level over
            if ((magicSquares == 0) || (activePebbleCount > magicSquares))
            {
                // Reached when the level has no magic squares or more pebbles are lit than there
                // are magic squares; all pebbles are cleared and refilled from index 0.
                Log.Debug($"Zen.Hud.ShowPebbles() clearing pebbles. magicSquares={magicSquares}, pebbleCount={activePebbleCount}");
                ClearPebbles();
                activePebbleCount = 0;
            }

            Log.Debug($"Zen.Hud.ShowPebbles() before adding, pebbleCount={activePebbleCount}, magicSquares={magicSquares}");
            // Only slots from the lit count up to the clamped magic-square count are filled, so
            // pebbles already shown are not animated again. For example, 5 images, 3 magic squares
            // and 2 lit adds only index 2.
            for (int i = activePebbleCount; i < magicSquares; ++i)
            {
                // Every pebble uses the sprite for the current level number.
                int spriteId = TokenSprites.SpriteId(Game.Campaign.Level.Number, 1);
                string spriteAsset = $"Stones-{spriteId.ToString()}";
                Sprite sprite = SpriteManager.Instance.Sprite(spriteAsset);

                Vector3 start = new Vector3(-10.0f, 0.0f, 0.0f);
                Image image = pebbles[i];
                image.sprite = sprite;
                image.enabled = true;

                StartCoroutine(AnimateImage(image, start, image.transform.localPosition));
            }
        }

        /// <summary>
        /// The move is started without waiting, so it runs alongside the first scale step. The
        /// coroutine then grows the image to 1.3 and shrinks it back to its entry scale, each step
        /// over moveDuration.
        /// </summary>
        IEnumerator AnimateImage(Image image, Vector3 start, Vector3 destination)
        {
            Log.Debug($"Zen.Hud.AnimateImage(image: {image}, start: {start}, destination: {destination}), this={this}");

            // Start is applied as a world position, while destination is a local position that the
            // caller captured before this jump.
            image.transform.position = start;

            StartCoroutine(AutoMotion.Auto.MoveTo(image.transform, destination, animations.moveDuration, animations.moveEaseType));

            // Captured before any scaling so the second step can restore it.
            var normalScale = image.transform.localScale;
            var largeScale = new Vector3(1.3f, 1.3f, 1.3f);
            yield return StartCoroutine(AutoMotion.Auto.ScaleTo(image.transform, largeScale, animations.moveDuration, animations.moveEaseType));
            yield return StartCoroutine(AutoMotion.Auto.ScaleTo(image.transform, normalScale, animations.moveDuration, animations.moveEaseType));
        }

        #endregion methods
    }
}
