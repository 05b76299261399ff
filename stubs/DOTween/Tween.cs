// Stand-in for DOTween's Tween, Tweener, TweenerCore and their option structs (DOTween, Demigiant, not served by any registry): a tween interpolates a value from where it is when it starts to an end value over the stand-in's time.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The named easing curves.</summary>
    public enum Ease
    {
        /// <summary>The default ease (OutQuad).</summary>
        Unset,
        InOutQuad
    }

    public enum LoopType
    {
        Restart
    }

    public enum RotateMode
    {
        /// <summary>Adds the end value (Euler angles) to the rotation around the world axes.</summary>
        WorldAxisAdd
    }

    /// <summary>
    /// A running animation. Started on the first update after it is made (capturing its start
    /// value there), it advances by the frame's delta time times timeScale, applies its eased
    /// progress, loops, and on completion calls its callback and is killed (unless auto-kill is off).
    /// </summary>
    public abstract class Tween
    {
        /// <summary>This tween's own speed factor.</summary>
        public float timeScale = 1f;

        internal object id;
        internal object target;
        internal Ease ease = Ease.Unset;
        internal int loops = 1;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal float duration;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal bool isComplete;

        private bool started;
        private float elapsed;
        private int completedLoops;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.Add(this);
        }

        /// <summary>Captures the start value.</summary>
        internal virtual void Startup() { }

        /// <summary>Sets the animated value for the progress t (0..1) through the current loop.</summary>
        internal virtual void Apply(float t) { }

        internal float Eased(float t)
        {
            return ease == Ease.InOutQuad
                ? (t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f)
                : t * (2f - t); // Unset: OutQuad
        }

        internal void Advance(float deltaTime)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += deltaTime * timeScale;
            if (duration > 0f)
            {
                while (elapsed >= duration && (loops < 0 || completedLoops + 1 < loops))
                {
                    elapsed -= duration; // LoopType.Restart: each loop runs from the start again
                    completedLoops++;
                }
                if (elapsed < duration)
                {
                    Apply(elapsed / duration);
                    return;
                }
            }
            Complete();
        }

        private void Complete()
        {
            Apply(1f);
            isComplete = true;
            onComplete?.Invoke();
            if (autoKill)
            {
                active = false;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration) : base(target, duration) { }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }

    public struct FloatOptions { }

    public struct ColorOptions { }
}

namespace DG.Tweening.Core
{
    /// <summary>Tweens a value of type T1 read by a getter and written by a setter, from its start towards endValue (a T2).</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> getter;
        private readonly Action<T1> setter;
        private readonly Func<T1, T2, float, T1> lerp;
        private readonly T2 endValue;
        private T1 startValue;

        internal TweenerCore(object target, Func<T1> getter, Action<T1> setter, T2 endValue, float duration,
                             Func<T1, T2, float, T1> lerp)
            : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Apply(float t)
        {
            setter(lerp(startValue, endValue, Eased(t)));
        }
    }
}
