/*
 * Background animation that spawns a set of sprite prefabs under this transform and drifts them
 * forever. Play destroys earlier copies, creates prefabCount new ones and starts one Animate
 * coroutine per prefab. Animate first places each prefab at a random scale, position and alpha.
 * Then, while IsRunning stays true, it repeatedly starts scale, fade and move tweens together and
 * waits for all three before picking new targets.
 */
namespace BRIREVAN
{
    using AutoMotion;
    using Extensions;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class Bokehs : BackgroundAnimation
    {
        /// <summary>
        /// The number of copies Play creates on each call.
        /// </summary>
        public int prefabCount = 10;
        public GameObject animationPrefab;
        /// <summary>
        /// Seconds each scale, fade and move tween lasts.
        /// </summary>
        public float duration = 20.0f;
        public EaseType easeType;

        /// <summary>
        /// The prefabs we have instantiated.
        /// </summary>
        List<GameObject> prefabs = new List<GameObject>();

        public void Start()
        {
            // Unity calls Start once, so the animation begins when the object is enabled in play.
            Play();
        }

        /// <summary>
        /// Play all the animations associated that start playing on Play.
        /// </summary>
        public override void Play()
        {
            Log.Debug($"Bokehs.Play() ID={GetInstanceID()}");
            // The base call must run before the loop in Animate reads IsRunning.
            base.Play();

            // Destroy the previous prefabs.
            foreach (GameObject prefab in prefabs)
            {
                Destroy(prefab);
            }
            prefabs.Clear();

            // With background animations turned off, the old prefabs are still cleared but none
            // are created.
            if (Game.ShowBackgroundAnimations)
            {
                Log.Debug($"Bokehs.Play() Game.ShowBackgroundAnimations={Game.ShowBackgroundAnimations}");

                // Instantiate prefabs parented to the transform.
                for (int count = 0; count < prefabCount; ++count)
                {
                    var prefab = Instantiate(animationPrefab);
                    // Parenting to this transform puts the copies on the same layer and under the
                    // same hierarchy as the background.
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
            SpriteRenderer sprite = prefab.GetComponent<SpriteRenderer>();

            float scaleMin = 0.9f;
            float scaleMax = 1.5f;
            float alphaMin = 0.05f;
            float alphaMax = 0.2f;
            float xMin = -3.0f;
            float xMax = 3.0f;
            float yMin = -1.0f;
            float yMax = 4.5f;

            // Set inital position, alpha and scale.
            var scale = UnityEngine.Random.Range(scaleMin, scaleMax);
            var scaleVector = new Vector3(scale, scale, scale);
            prefab.transform.localScale = scaleVector;

            var x = UnityEngine.Random.Range(xMin, xMax);
            var y = UnityEngine.Random.Range(yMin, yMax);
            prefab.transform.position = new Vector3(x, y, 0f);

            if (sprite != null)
            {
                // A fade with zero duration sets the starting alpha at once. Prefabs without a
                // SpriteRenderer are faded through their transform instead.
                yield return StartCoroutine(sprite.FadeTo(UnityEngine.Random.Range(alphaMin, alphaMax), 0f, easeType));
            }
            else
            {
                yield return StartCoroutine(prefab.transform.FadeTo(UnityEngine.Random.Range(alphaMin, alphaMax), 0f, easeType));
            }

            // Because this checks IsRunning, a copy only stops looping after its current cycle
            // ends and the wait returns.
            while (IsRunning)
            {
                // Small wait time between moves.
                yield return WaitFor.Seconds(UnityEngine.Random.Range(2, 6));

                // Start animating scaling, alpha and position.
                scale = UnityEngine.Random.Range(scaleMin, scaleMax);
                // The three tweens run at the same time. Each is stored so the loop can wait for
                // it later.
                var scaler = StartCoroutine(Auto.ScaleTo(prefab.transform, new Vector3(scale, scale, scale), duration, easeType));

                Coroutine fader;

                if (sprite != null)
                {
                    fader = StartCoroutine(sprite.FadeTo(UnityEngine.Random.Range(alphaMin, alphaMax), duration, easeType));
                }
                else
                {
                    fader = StartCoroutine(prefab.transform.FadeTo(UnityEngine.Random.Range(alphaMin, alphaMax), duration, easeType));
                }

                x = UnityEngine.Random.Range(xMin, xMax);
                y = UnityEngine.Random.Range(yMin, yMax);
                var mover = StartCoroutine(Auto.MoveTo(prefab.transform, new Vector2(x, y), duration, easeType));

                // Wait for animations to finish before starting again.
                yield return scaler;
                // Waiting on all three keeps the next cycle from starting while any tween is still
                // running.
                yield return fader;
                yield return mover;
            }
        }
    }
}
