// Stand-in for Rewired's RewiredStandaloneInputModule (Guavaman Rewired UI integration): UIHorizontal/UIVertical move the UI selection, UISubmit submits it.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : BaseInputModule
    {
        [SerializeField]
        private string m_HorizontalAxis = "UIHorizontal";

        [SerializeField]
        private string m_VerticalAxis = "UIVertical";

        [SerializeField]
        private string m_SubmitButton = "UISubmit";

        [SerializeField]
        private bool m_MoveOneElementPerAxisPress = true;

        private bool _axisWasHeld;

        public string horizontalAxis
        {
            get => m_HorizontalAxis;
            set => m_HorizontalAxis = value;
        }

        public string verticalAxis
        {
            get => m_VerticalAxis;
            set => m_VerticalAxis = value;
        }

        public string submitButton
        {
            get => m_SubmitButton;
            set => m_SubmitButton = value;
        }

        public bool moveOneElementPerAxisPress
        {
            get => m_MoveOneElementPerAxisPress;
            set => m_MoveOneElementPerAxisPress = value;
        }

        // As the module: a move first (one per press of an axis), else a submit, to the selected object.
        public override void Process()
        {
            var player = ReInput.players.GetPlayer(0);
            float x = player.GetAxisRaw(m_HorizontalAxis);
            float y = player.GetAxisRaw(m_VerticalAxis);
            bool held = x != 0f || y != 0f;
            bool used = false;
            if (held && (!_axisWasHeld || !m_MoveOneElementPerAxisPress))
            {
                used = SendMoveEvent(x, y);
            }
            _axisWasHeld = held;
            if (!used && player.GetButtonDown(m_SubmitButton))
            {
                SendSubmitEvent();
            }
        }
    }
}
