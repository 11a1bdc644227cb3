// Stand-in for Rewired's RewiredStandaloneInputModule (Guavaman Rewired UI integration): UIHorizontal/UIVertical move the UI selection, UISubmit submits it.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : BaseInputModule
    {
        // As the module with the project's action names: a move event to the selected object, then a
        // submit event to it (no handler uses the event up). A host press lasts one frame, so each
        // frame with an axis pressed is a new press: one element per press.
        public override void Process()
        {
            var eventSystem = GetComponent<EventSystem>();
            var player = ReInput.players.GetPlayer(0);
            var moveDir = DetermineMoveDirection(player.GetAxisRaw("UIHorizontal"), player.GetAxisRaw("UIVertical"));
            if (moveDir != MoveDirection.None)
            {
                var axisEventData = new AxisEventData(eventSystem) { moveDir = moveDir };
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
            }
            if (player.GetButtonDown("UISubmit"))
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
            }
        }

        // As Unity's BaseInputModule.DetermineMoveDirection with its 0.6 dead zone.
        private static MoveDirection DetermineMoveDirection(float x, float y)
        {
            if (x * x + y * y < 0.6f * 0.6f)
            {
                return MoveDirection.None;
            }
            if (Mathf.Abs(x) > Mathf.Abs(y))
            {
                return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            }
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }
    }
}
