// Stand-in for TMPro.TMP_Dropdown (TextMesh Pro): options and a clamped value raising onValueChanged; the caption shows the chosen option.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Unlike TMP, there is no SetValueWithoutNotify and no caption image, so every change made
    /// through value raises onValueChanged.
    /// </summary>
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private TMP_Text m_CaptionText;

        [SerializeField]
        private int m_Value;

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();

        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public TMP_Text captionText
        {
            get => m_CaptionText;
            set
            {
                m_CaptionText = value;
                RefreshShownValue();
            }
        }

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set => SetValue(value);
        }

        // As TMP while playing: the same value or no options is ignored, else the value is clamped to the options.
        private void SetValue(int input)
        {
            if (input == m_Value || options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            m_OnValueChanged.Invoke(m_Value);
        }

        private OptionData Selected => options.Count > 0 && m_Value >= 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;

        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
            {
                m_CaptionText.text = Selected?.text ?? string.Empty;
            }
        }

        // Opens the option list in Unity; headless a choice is made with the host's Choose.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
        }

        /// <summary>
        /// TMP has no such member; with option "B" chosen this gives "[Dropdown: B]", and null
        /// while the component is disabled.
        /// </summary>
        protected internal override string Describe()
        {
            if (!enabled)
            {
                return null;
            }
            var selected = Selected;
            return selected != null ? "[Dropdown: " + selected.text + "]" : "[Dropdown]";
        }
    }
}
