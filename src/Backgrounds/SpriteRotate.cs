namespace BRIREVAN.Backgrounds
{
    using Behaviours;
    using Events;
    using Extensions;
    using System.Collections.Generic;
    using UnityEngine;
    using TMPro;
    using System.Collections;

    /// <summary>
    /// Background prefabs that rotate forever.
    /// </summary>
    public class SpriteRotate : BackgroundAnimation
    {
        #region Fields

        /// <summary>
        /// The prefab may carry a TMP_Text, and if so its alpha is randomised.
        /// </summary>
        public GameObject animationPrefab;

        /// <summary>
        /// Identifier for the level so that it can be determined when a new level has started.
        /// </summary>
        string levelId;

        /// <summary>
        /// The number of prefabs to instantiate.
        /// </summary>
        int prefabCount = 8;

        /// <summary>
        /// The prefabs we have instantiated.
        /// </summary>
        List<GameObject> prefabs = new List<GameObject>();

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public SpriteRotate() { }

        #region EventHandler implementation

        /// <summary>
        /// Subscribe to events you want to be broadcast by the appropriate event manager.
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug($"SpriteRotate.SubscribeEvents()");
            Events.AddListener<GameStateEvent>(OnGameState);
        }

        /// <summary>
        /// Unsubscribe to events you no longer want to be broadcast by the appropriate event manager.
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Debug($"SpriteRotate.UnsubscribeEvents()");
            Events.RemoveListener<GameStateEvent>(OnGameState);
        }

        #endregion

        /// <summary>
        /// The game state has changed.
        /// </summary>
        /// <param name="e">The associated event data.</param>
        protected virtual void OnGameState(GameStateEvent e)
        {
            Log.Debug($"SpriteRotate.OnGameState({e})");

            switch (e.State)
            {
                case GameState.NewLevel:
                    // Outside Normal mode the level id is not recorded either.
                    if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this))
                    {
                        return;
                    }
                    // Replays only when the level id actually changes, so repeated NewLevel events
                    // for the same level do not respawn the glyphs.
                    if (levelId != null && levelId != e.Game.Campaign.Level.Id && Game.ShowBackgroundAnimations)
                    {
                        Play();
                    }
                    levelId = e.Game.Campaign.Level.Id;
                    break;
            }
        }

        /// <summary>
        /// Start the animation automatically if in game; not in the editor.
        /// </summary>
        public void Start()
        {
            Play();
        }

        /// <summary>
        /// Overrides Stop().
        /// </summary>
        public override void Stop(bool force = true)
        {
            Log.Debug($"SpriteRotate.Stop()");
            // The force argument is ignored and true is always passed to the base.
            base.Stop(true);

            ClearPrefabs();
        }

        /// <summary>
        /// Overrides Play().
        /// </summary>
        public override void Play()
        {
            Log.Debug($"SpriteRotate.Play()");
            base.Play();

            // Old prefabs are destroyed at once, and the new ones are created in AnimateStart a
            // frame later.
            ClearPrefabs();
            StartCoroutine(AnimateStart());
        }

        /// <summary>
        /// Destroy existing prefabs.
        /// </summary>
        void ClearPrefabs()
        {
            Log.Verbose($"SpriteRotate.ClearPrefabs()");

            foreach (GameObject prefab in prefabs)
            {
                Destroy(prefab);
            }
            prefabs.Clear();
        }

        /// <summary>
        /// Start animating.
        /// </summary>
        IEnumerator AnimateStart()
        {
            Log.Verbose($"SpriteRotate.AnimateStart()");

            // Let rest of frame render (and destroy) before instantiating and positioning.
            yield return null;

            if (Game.ShowBackgroundAnimations)
            {
                Log.Verbose($"SpriteRotate.AnimateStart() Game.ShowBackgroundAnimations={Game.ShowBackgroundAnimations}");

                // Instantiate prefabs parented to the transform.
                for (int count = 0; count < prefabCount; ++count)
                {
                    var prefab = Instantiate(animationPrefab);
                    prefab.transform.SetParent(transform);
                    prefab.layer = gameObject.transform.gameObject.layer;

                    var x = 0f;
                    var y = 0f;

                    // Place on screen in a grid with some randomization.
                    var quadrant = (count + 4) % 4;

                    switch (quadrant)
                    {
                        // Top left.
                        case 0:
                            {
                                x = UnityEngine.Random.Range(-8f, -1f);
                                // Each quadrant keeps a gap of at least 1 unit from the axes,
                                // leaving the centre free.
                                y = UnityEngine.Random.Range(-6f, -1f);
                                break;
                            }

                        // Bottom left.
                        case 1:
                            {
                                x = UnityEngine.Random.Range(-8f, -1f);
                                y = UnityEngine.Random.Range(1f, 6f);
                                break;
                            }

                        // Bottom right.
                        case 2:
                            {
                                x = UnityEngine.Random.Range(1f, 8f);
                                y = UnityEngine.Random.Range(1f, 6f);
                                break;
                            }

                        // Top right.
                        case 3:
                            {
                                x = UnityEngine.Random.Range(1f, 8f);
                                y = UnityEngine.Random.Range(-6f, -1f);
                                break;
                            }

                        default:
                            {
                                Log.Error($"SpriteRotate.AnimateStart() unexpected quadrant {quadrant}");
                                break;
                            }
                    }

                    // Set position.
                    prefab.transform.position = new Vector3(x, y, 0f);

                    prefabs.Add(prefab);
                }

                // Start animating each prefab.
                foreach (var prefab in prefabs)
                {
                    StartCoroutine(Animate(prefab));
                }
            }
        }

        /// <summary>
        /// Animates the specified object forever.
        /// </summary>
        /// <param name="prefab">The object to animate.</param>
        IEnumerator Animate(GameObject prefab)
        {
            float scale = UnityEngine.Random.Range(0.75f, 2.1f);
            prefab.transform.localScale = new Vector3(scale, scale, scale);

            // A new RotateTransform is added for every prefab; since the prefabs are destroyed and
            // recreated, components do not pile up.
            var rotateTransform = prefab.AddComponent<RotateTransform>();
            // The range is signed, so glyphs spin either way, and some turn almost not at all.
            var speed = UnityEngine.Random.Range(-5f, 5f);
            rotateTransform.speed = speed;

            var text = prefab.GetComponent<TMP_Text>();
            if (text != null)
            {
                // Alpha ranges over 3 to 30 out of 255, roughly 1% to 12% opacity.
                var alpha = UnityEngine.Random.Range(3f, 30f) / 255f;
                text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);

            }
            // The setup is one-off, and RotateTransform keeps the glyph rotating after this
            // coroutine ends.
            yield return null;
        }
    }
}
