// Stand-in for UnityEngine.EventSystems.BaseInputModule (Unity UI): the module on the EventSystem's object that turns input into UI events each frame.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();

        // The navigation axes as a move event to the selected object.
        protected bool SendMoveEvent(float x, float y)
        {
            return EventSystem.HostMove(x, y);
        }

        // The submit button as a submit event to the selected object.
        protected bool SendSubmitEvent()
        {
            return EventSystem.HostSubmit();
        }
    }
}
