// Stand-in for AutoMotion's easing (AutoMotion plug-in, not served by any registry): the global Easer delegate, EaseType and Ease.FromType with the real curves.
/// <summary>Maps the elapsed fraction of an animation (0..1) to the fraction of the way done.</summary>
public delegate float Easer(float t);

namespace AutoMotion
{
    /// <summary>Linear is 0, so default(EaseType) is linear.</summary>
    public enum EaseType
    {
        Linear,
        InQuad,
        EaseInOutQuad,
        Punch
    }

    public static class Ease
    {
        public static readonly Easer Linear = t => t;

        public static readonly Easer InQuad = t => t * t;

        public static readonly Easer InOutQuad = t => t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;

        /// <summary>Shoots past the end (about 1.36 at t = 0.4), swings back below it and settles on 1.</summary>
        public static readonly Easer Punch = t => 1f - System.MathF.Cos(2.5f * System.MathF.PI * t) * (1f - t) * (1f - t);

        public static Easer FromType(EaseType type)
        {
            switch (type)
            {
                case EaseType.InQuad: return InQuad;
                case EaseType.EaseInOutQuad: return InOutQuad;
                case EaseType.Punch: return Punch;
                default: return Linear;
            }
        }
    }
}
