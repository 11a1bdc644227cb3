// Stand-in for UnityEngine.UI.Slider and Scrollbar (Unity UI): a clamped value raising onValueChanged; the move keys step it.
using System;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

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

        /// <summary>
        /// Unity's Set also takes a flag that skips the callback and rounds when wholeNumbers is
        /// on; neither exists here.
        /// </summary>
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

        // As Unity's for a left-to-right slider: left or right with no neighbour that way steps the
        // value by a tenth of the range; other moves navigate.
        public override void OnMove(AxisEventData eventData)
        {
            bool left = eventData.moveDir == MoveDirection.Left;
            if (IsActive() && IsInteractable() && (left || eventData.moveDir == MoveDirection.Right)
                && (left ? FindSelectableOnLeft() : FindSelectableOnRight()) == null)
            {
                Set(value + (left ? -0.1f : 0.1f) * (m_MaxValue - m_MinValue));
                return;
            }
            base.OnMove(eventData);
        }

        protected internal override string Describe()
        {
            return enabled ? "[Slider " + value.ToString("0.00", CultureInfo.InvariantCulture) + "]" : null;
        }
    }

    /// <summary>
    /// Unlike Unity's Scrollbar, this one has no size or numberOfSteps, so the value is read back
    /// unrounded, and the move keys only navigate instead of stepping the value.
    /// </summary>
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
