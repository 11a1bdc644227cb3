// Stand-in for TMPro's TMP_Asset and TMP_FontAsset (TextMesh Pro): a font is only a named asset headless.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }
}
