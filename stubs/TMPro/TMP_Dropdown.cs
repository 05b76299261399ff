// Stand-in for TextMesh Pro's TMP_Dropdown (Unity package, not served by any registry): options and the chosen value, raising onValueChanged; Show/Hide open and close its list.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        private int m_Value;
        private GameObject m_Dropdown;

        public TMP_Text captionText { get; set; }

        public List<OptionData> options { get; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        /// <summary>
        /// Kept within the options; a change shows the new caption and raises onValueChanged. With
        /// no options the value stays as it is.
        /// </summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0)
                    return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = options.Count > 0 && m_Value >= 0 && m_Value < options.Count ? options[m_Value].text : "";
        }

        /// <summary>Opens the list: a child "Dropdown List" holding a ScrollRect, as in TMP.</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
                return;
            m_Dropdown = new GameObject("Dropdown List");
            m_Dropdown.transform.SetParent(transform, false);
            m_Dropdown.AddComponent<ScrollRect>();
        }

        public void Hide()
        {
            if (m_Dropdown == null)
                return;
            m_Dropdown.SetActive(false);
            Destroy(m_Dropdown);
            m_Dropdown = null;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Show();
        }
    }
}
