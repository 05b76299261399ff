// Stand-in for UnityEngine.UI's Slider (Unity engine, not served by any registry): a value clamped to minValue..maxValue, raising onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private float m_Value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float minValue { get; } = 0f;
        public float maxValue { get; set; } = 1f;

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == clamped)
                    return;
                m_Value = clamped;
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
