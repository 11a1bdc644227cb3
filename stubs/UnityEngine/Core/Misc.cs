// Stand-in for UnityEngine's ISerializationCallbackReceiver and Event (interfaces/types the game names).
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    // IMGUI's event; only held in a field by the game.
    public sealed class Event
    {
    }
}
