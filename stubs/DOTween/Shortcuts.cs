// Stand-in for DOTween's shortcut extensions (DOTween, Demigiant, not served by any registry): DOLocalMove/DOScale/DORotate/DOPunchScale/DOShake* on Transform, DOAnchorPos on RectTransform, DOFade on CanvasGroup and Graphic (Image, Text, TMP_Text).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v,
                endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v,
                endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>WorldAxisAdd (the only mode): adds endValue (Euler angles), turning around the world axes.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return new TweenerCore<Quaternion, Vector3, VectorOptions>(target, () => target.rotation, q => target.rotation = q,
                endValue, duration, (start, end, t) => Quaternion.Euler(end.x * t, end.y * t, end.z * t) * start);
        }

        /// <summary>
        /// Punches localScale towards start + punch and back, vibrato times, dying out; elasticity
        /// (0..1) is how far it swings past the start the other way. Ends where it started.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new TransformTweener(target, duration, () => target.localScale, (start, t) =>
            {
                float swing = MathF.Sin(MathF.PI * vibrato * t) * (1f - t);
                if (swing < 0f)
                {
                    swing *= elasticity;
                }
                target.localScale = start + punch * swing;
            });
        }

        /// <summary>Shakes localScale by up to strength in random directions, vibrato times a second; ends where it started.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var shake = new Shake(duration, strength, vibrato, randomness, fadeOut);
            return new TransformTweener(target, duration, () => target.localScale, (start, t) => target.localScale = start + shake.At(t));
        }

        /// <summary>Shakes localPosition by up to strength in random directions, vibrato times a second; ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var shake = new Shake(duration, strength, vibrato, randomness, fadeOut);
            return new TransformTweener(target, duration, () => target.localPosition, (start, t) =>
            {
                var p = start + shake.At(t);
                target.localPosition = snapping ? new Vector3(MathF.Round(p.x), MathF.Round(p.y), MathF.Round(p.z)) : p;
            });
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, () => target.alpha, v => target.alpha = v,
                endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        /// <summary>Fades the graphic's color alpha (Image, Text, TMP_Text).</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, c => target.color = c,
                new Color(0f, 0f, 0f, endValue), duration,
                (a, b, t) => { var c = target.color; c.a = a.a + (b.a - a.a) * t; return c; });
        }
    }

    /// <summary>A tween over a transform value captured at start, applied by a function of (start, progress), not eased.</summary>
    internal sealed class TransformTweener : Tweener
    {
        private readonly Func<Vector3> getStart;
        private readonly Action<Vector3, float> apply;
        private Vector3 start;

        internal TransformTweener(Transform target, float duration, Func<Vector3> getStart, Action<Vector3, float> apply)
            : base(target, duration)
        {
            this.getStart = getStart;
            this.apply = apply;
        }

        internal override void Startup()
        {
            start = getStart();
        }

        internal override void Apply(float t)
        {
            apply(start, t);
        }
    }

    /// <summary>
    /// The offsets of a shake: about vibrato a second, each in the plane of x and y, turned
    /// roughly half a circle (plus or minus randomness degrees) from the one before, shrinking
    /// to nothing if fadeOut; the last is zero.
    /// </summary>
    internal sealed class Shake
    {
        private static readonly System.Random random = new System.Random();
        private readonly Vector3[] points;

        internal Shake(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = Math.Max(2, (int)MathF.Round(vibrato * duration));
            points = new Vector3[count];
            float angle = (float)random.NextDouble() * 360f;
            for (int i = 0; i < count - 1; i++)
            {
                float size = strength * (fadeOut ? (count - 1 - i) / (float)(count - 1) : 1f);
                float radians = angle * MathF.PI / 180f;
                points[i] = new Vector3(MathF.Cos(radians) * size, MathF.Sin(radians) * size, 0f);
                angle += 180f + ((float)random.NextDouble() * 2f - 1f) * randomness;
            }
        }

        internal Vector3 At(float t)
        {
            float segment = t * points.Length;
            int i = Math.Min((int)segment, points.Length - 1);
            var from = i == 0 ? Vector3.zero : points[i - 1];
            return from + (points[i] - from) * Math.Min(segment - i, 1f);
        }
    }
}
