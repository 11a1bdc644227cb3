// Stand-in for UnityEngine.EventSystems.BaseRaycaster (Unity UI); the host click needs no raycast.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
