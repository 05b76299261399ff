namespace BRIREVAN
{
    using AutoMotion;
    using Extensions;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Each ripple grows from zero to full size while fading out, with a drop sound at the start of
    /// each cycle.
    /// </summary>
    public class WaterRipples : BackgroundAnimation
    {
        public int prefabCount = 10;
        public GameObject animationPrefab;
        public float duration = 20.0f;
        public EaseType easeType;

        /// <summary>
        /// The prefabs we have instantiated.
        /// </summary>
        List<GameObject> prefabs = new List<GameObject>();

        public void Start()
        {
            Play();
        }

        /// <summary>
        /// Play all the animations associated that start playing on Play.
        /// </summary>
        public override void Play()
        {
            Log.Debug($"WaterRipple.Play() ID={GetInstanceID()}");
            base.Play();

            // Destroy the previous prefabs.
            foreach (GameObject prefab in prefabs)
            {
                Destroy(prefab);
            }
            prefabs.Clear();

            // Unlike Bokehs, spawning is delayed, so the previous prefabs are gone well before the
            // new ones appear.
            StartCoroutine(AnimateStart());
        }

        /// <summary>
        /// Start animating.
        /// </summary>
        IEnumerator AnimateStart()
        {
            Log.Debug($"WaterRipple.AnimateStart()");

            // Wait for all other initialization to complete.
            yield return WaitFor.Seconds(2f);
            yield return StartCoroutine(AutoExtension.WaitAtMost(2f));

            if (Game.ShowBackgroundAnimations)
            {
                Log.Debug($"WaterRipple.AnimateStart() Game.ShowBackgroundAnimations={Game.ShowBackgroundAnimations}");

                // Instantiate prefabs parented to the transform.
                for (int count = 0; count < prefabCount; ++count)
                {
                    var prefab = Instantiate(animationPrefab);
                    prefab.transform.parent = transform;
                    prefab.layer = gameObject.transform.gameObject.layer;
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
            var sprite = prefab.GetComponent<SpriteRenderer>();
            // The prefab must have WeightedAudioClips, because it is called with no null check.
            var waterDrops = prefab.GetComponent<WeightedAudioClips>();

            while (IsRunning)
            {
                // Set inital position, alpha and scale.
                prefab.transform.localScale = Vector3.zero;

                var x = UnityEngine.Random.Range(-5f, 5f);
                var y = UnityEngine.Random.Range(-4f, 4f);
                prefab.transform.position = new Vector3(x, y, 0f);

                if (sprite != null)
                {
                    // The ripple becomes fully opaque at once, but at zero scale it cannot be seen
                    // until growth starts.
                    yield return StartCoroutine(sprite.FadeTo(1f, 0f, easeType));
                }
                else
                {
                    yield return StartCoroutine(prefab.transform.FadeTo(1f, 0f, easeType));
                }

                // Small wait time between moves.
                yield return WaitFor.Seconds(UnityEngine.Random.Range(2, 12));

                // The sound plays as the ripple starts to grow, so audio and visual line up.
                waterDrops.PlayClipAtPoint();

                // Start animating scaling, alpha and position.
                var scaler = StartCoroutine(Auto.ScaleTo(prefab.transform, Vector3.one, duration, easeType));

                Coroutine fader;

                if (sprite != null)
                {
                    fader = StartCoroutine(sprite.FadeTo(0f, duration, easeType));
                }
                else
                {
                    fader = StartCoroutine(prefab.transform.FadeTo(0f, duration, easeType));
                }

                // Wait for animations to finish before starting again.
                yield return scaler;
                yield return fader;
            }
        }
    }
}
