// Stand-in for the UnityEngine.UI.Extensions namespace (Unity UI Extensions package): imported by src, nothing in it used.
namespace UnityEngine.UI.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
