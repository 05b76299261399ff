// Stand-in for UnityEngine.UI's ScrollRect (Unity engine, not served by any registry): its normalized scroll position, raising onValueChanged when it moves.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 m_NormalizedPosition;

        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        /// <summary>0..1 on each axis across the scrollable range.</summary>
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (m_NormalizedPosition == value)
                    return;
                m_NormalizedPosition = value;
                onValueChanged.Invoke(m_NormalizedPosition);
            }
        }
    }
}
