// Stand-in for UnityEngine.UI.Slider and Scrollbar (Unity UI): a clamped value raising onValueChanged.
using System;
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        protected float m_Value;

        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get => m_Value;
            set => Set(value);
        }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        protected virtual void Set(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }

        protected internal override string Describe()
        {
            return enabled ? "[Slider " + value.ToString("0.00", CultureInfo.InvariantCulture) + "]" : null;
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set => Set(Mathf.Clamp01(value));
        }

        private void Set(float input)
        {
            float currentValue = value;
            m_Value = input;
            if (currentValue == value)
            {
                return;
            }
            m_OnValueChanged.Invoke(value);
        }

        protected internal override string Describe()
        {
            return enabled ? "[Scrollbar " + value.ToString("0.00", CultureInfo.InvariantCulture) + "]" : null;
        }
    }
}
