using DG.Tweening;
using BRIREVAN.Events;
using UnityEngine;
using Color = UnityEngine.Color;

namespace BRIREVAN.UI
{
    /// <summary>
    /// RectTransformSlideIn class.
    /// Attach to a RectTransform element in the hierarchy
    /// and it will slide in the element when it's enabled.
    /// </summary>
    /// https://answers.unity.com/questions/873078/using-recttransform-anchoredposition-and-sizedelta.html
    public class RectTransformSlideIn : BehaviourBase
    {
        public Vector2 startPos;
        public float duration = 1.0f;
        public Ease ease = Ease.InOutQuad;

        public void OnEnable()
        {
            Log.Debug($"RectTransformSlideIn.OnEnable()");
            var _rectTransform = GetComponent<RectTransform>();
            _rectTransform.localPosition = startPos;
            // Both local and anchored position are set to startPos, and the two tweens below move
            // both back to zero over the same duration and ease.
            _rectTransform.anchoredPosition = startPos;
            // Tweens are not killed on disable, so a fast disable and enable can leave two sets
            // running on the same transform.
            _rectTransform.DOAnchorPos(Vector2.zero, duration).SetEase(ease);
            _rectTransform.DOLocalMove(Vector2.zero, duration).SetEase(ease);
        }
    }
}
