// Stand-in for DOTween's DOTween, DOVirtual, TweenSettingsExtensions and TweenExtensions (DOTween, Demigiant, not served by any registry): the running tweens, advanced every frame by a hidden runner object, and the calls that set up and control them.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public interface IDOTweenInit { }

    public class DOTween : IDOTweenInit
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;

        public static IDOTweenInit Init()
        {
            Runner();
            return new DOTween();
        }

        /// <summary>Kills the tweens whose id or target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId)
        {
            int killed = 0;
            foreach (var tween in tweens.ToArray())
            {
                if (tween.active && (Equals(tween.id, targetOrId) || Equals(tween.target, targetOrId)))
                {
                    tween.Kill();
                    killed++;
                }
            }
            return killed;
        }

        internal static void Add(Tween tween)
        {
            Runner();
            tweens.Add(tween);
        }

        /// <summary>The hidden object that advances the tweens; made on first use, again if destroyed, kept across scene loads.</summary>
        internal static DOTweenComponent Runner()
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            return runner;
        }

        /// <summary>One frame: every live tween advances by the frame's delta (unscaled for independent ones).</summary>
        internal static void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.active || tween.isComplete)
                {
                    continue;
                }
                if (tween.target is Object unityObject && unityObject == null)
                {
                    tween.active = false; // its target was destroyed
                    continue;
                }
                tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>The runner went away (scene reset or quit): its tweens go with it.</summary>
        internal static void Clear(DOTweenComponent destroyed)
        {
            if (runner != destroyed)
            {
                return;
            }
            foreach (var tween in tweens)
            {
                tween.active = false;
            }
            tweens.Clear();
        }
    }

    /// <summary>DOTween's own component on the hidden "[DOTween]" object.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update();
        }

        private void OnDestroy()
        {
            DOTween.Clear(this);
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay seconds (unscaled if ignoreTimeScale).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new Tweener(null, delay) { onComplete = callback, isIndependentUpdate = ignoreTimeScale };
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            t.id = objectId;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops: how many times it plays (-1 for ever).</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops; // loopType: Restart is the only one
            return t;
        }

        /// <summary>With false the tween stays alive after it completes, until killed.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is and removes it.</summary>
        public static void Kill(this Tween t)
        {
            if (t != null)
            {
                t.active = false;
            }
        }

        /// <summary>To yield in a coroutine: resumes once the tween has completed or been killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return DOTween.Runner().StartCoroutine(WaitFor(t));
        }

        private static IEnumerator WaitFor(Tween t)
        {
            while (t.active && !t.isComplete)
            {
                yield return null;
            }
        }
    }
}
