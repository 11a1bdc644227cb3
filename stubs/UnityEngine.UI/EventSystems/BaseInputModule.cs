// Stand-in for UnityEngine.EventSystems.BaseInputModule (Unity UI): the module on the EventSystem's object that turns input into UI events each frame.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();
    }
}
