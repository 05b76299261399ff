// Stand-in for UnityEngine.UI's InputField (Unity engine, not served by any registry): its text, shown in textComponent, raising onValueChanged; onEndEdit is raised by whoever ends the edit.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = "";

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();

        public Text textComponent { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                if (textComponent != null)
                    textComponent.text = m_Text;
                onValueChanged.Invoke(m_Text);
            }
        }
    }
}
