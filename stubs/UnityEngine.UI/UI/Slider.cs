// Stand-in for UnityEngine.UI.Slider and Scrollbar (Unity UI): a clamped value raising onValueChanged; the move keys step it.
using System;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private Direction m_Direction = Direction.LeftToRight;

        [SerializeField]
        private float m_MinValue;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private bool m_WholeNumbers;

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
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value);
        }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        private float StepSize => m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;

        private bool Horizontal => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;

        private bool Reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(newValue);
            }
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left when Horizontal && FindSelectableOnLeft() == null:
                    Set(Reverse ? value + StepSize : value - StepSize);
                    break;
                case MoveDirection.Right when Horizontal && FindSelectableOnRight() == null:
                    Set(Reverse ? value - StepSize : value + StepSize);
                    break;
                case MoveDirection.Up when !Horizontal && FindSelectableOnUp() == null:
                    Set(Reverse ? value - StepSize : value + StepSize);
                    break;
                case MoveDirection.Down when !Horizontal && FindSelectableOnDown() == null:
                    Set(Reverse ? value + StepSize : value - StepSize);
                    break;
                default:
                    base.OnMove(eventData);
                    break;
            }
        }

        public override Selectable FindSelectableOnLeft()
        {
            return navigation.mode == Navigation.Mode.Automatic && Horizontal ? null : base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            return navigation.mode == Navigation.Mode.Automatic && Horizontal ? null : base.FindSelectableOnRight();
        }

        public override Selectable FindSelectableOnUp()
        {
            return navigation.mode == Navigation.Mode.Automatic && !Horizontal ? null : base.FindSelectableOnUp();
        }

        public override Selectable FindSelectableOnDown()
        {
            return navigation.mode == Navigation.Mode.Automatic && !Horizontal ? null : base.FindSelectableOnDown();
        }

        protected internal override string Describe()
        {
            return enabled ? "[Slider " + value.ToString("0.00", CultureInfo.InvariantCulture) + "]" : null;
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private Direction m_Direction = Direction.LeftToRight;

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private int m_NumberOfSteps;

        [SerializeField]
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get
            {
                float val = m_Value;
                if (m_NumberOfSteps > 1)
                {
                    val = Mathf.Round(val * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                }
                return val;
            }
            set => Set(Mathf.Clamp01(value));
        }

        private float StepSize => m_NumberOfSteps > 1 ? 1f / (m_NumberOfSteps - 1) : 0.1f;

        private bool Horizontal => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;

        private bool Reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        private void Set(float input, bool sendCallback = true)
        {
            float currentValue = value;
            m_Value = input;
            if (currentValue == value)
            {
                return;
            }
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(value);
            }
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left when Horizontal && FindSelectableOnLeft() == null:
                    Set(Mathf.Clamp01(Reverse ? value + StepSize : value - StepSize));
                    break;
                case MoveDirection.Right when Horizontal && FindSelectableOnRight() == null:
                    Set(Mathf.Clamp01(Reverse ? value - StepSize : value + StepSize));
                    break;
                case MoveDirection.Up when !Horizontal && FindSelectableOnUp() == null:
                    Set(Mathf.Clamp01(Reverse ? value - StepSize : value + StepSize));
                    break;
                case MoveDirection.Down when !Horizontal && FindSelectableOnDown() == null:
                    Set(Mathf.Clamp01(Reverse ? value + StepSize : value - StepSize));
                    break;
                default:
                    base.OnMove(eventData);
                    break;
            }
        }

        public override Selectable FindSelectableOnLeft()
        {
            return navigation.mode == Navigation.Mode.Automatic && Horizontal ? null : base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            return navigation.mode == Navigation.Mode.Automatic && Horizontal ? null : base.FindSelectableOnRight();
        }

        public override Selectable FindSelectableOnUp()
        {
            return navigation.mode == Navigation.Mode.Automatic && !Horizontal ? null : base.FindSelectableOnUp();
        }

        public override Selectable FindSelectableOnDown()
        {
            return navigation.mode == Navigation.Mode.Automatic && !Horizontal ? null : base.FindSelectableOnDown();
        }

        protected internal override string Describe()
        {
            return enabled ? "[Scrollbar " + value.ToString("0.00", CultureInfo.InvariantCulture) + "]" : null;
        }
    }
}
