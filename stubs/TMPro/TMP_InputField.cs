// Stand-in for TMPro.TMP_InputField (TextMesh Pro): a text value raising onValueChanged, mirrored to its text component.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected TMP_Text m_TextComponent;

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        /// <summary>
        /// Unlike TMP, no character limit, content type or validation is applied; the string is
        /// stored as given, and null is stored as empty.
        /// </summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        protected internal override string Describe()
        {
            if (!enabled)
            {
                return null;
            }
            return string.IsNullOrEmpty(m_Text) ? "[Input]" : "[Input \"" + m_Text + "\"]";
        }
    }
}
