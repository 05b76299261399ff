using DG.Tweening;
using BRIREVAN.Events;
using UnityEngine;
using Color = UnityEngine.Color;

namespace BRIREVAN.UI
{
    /// <summary>
    /// RectTransformSpin class.
    /// Attach to a RectTransform element in the hierarchy
    /// and it will spin the element when it's enabled.
    /// </summary>
    public class RectTransformSpin : BehaviourBase
    {
        public float duration = 1.0f;
        public int loops = 1;

        public void OnEnable()
        {
            Log.Debug($"RecTransformSpin.OnEnable()");
            var _rectTransform = GetComponent<RectTransform>();
            // Each loop adds a full clockwise turn about the world Z axis; the tween id is the
            // transform, so callers can kill it with DOTween.Kill(rectTransform).
            _rectTransform.DORotate(new Vector3(0, 0, -360), duration, RotateMode.WorldAxisAdd).SetLoops(loops, LoopType.Restart).SetId(_rectTransform);
        }
    }
}
