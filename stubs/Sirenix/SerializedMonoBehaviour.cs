// Stand-in for Odin's SerializedMonoBehaviour and SerializedScriptableObject (Sirenix.OdinInspector).
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
