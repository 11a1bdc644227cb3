// Stand-in for TMPro's text layout data (TextMesh Pro): TMP_TextInfo, TMP_CharacterInfo, TMP_MeshInfo and their enums.
using System;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        /// <summary>
        /// TMP also defines Bold, Italic and further style bits; only Normal exists here.
        /// </summary>
        Normal = 0x0,
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        Colors32 = 0x10,
    }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
        public UnityEngine.Color32 color;
    }

    public struct TMP_MeshInfo
    {
        public UnityEngine.Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];

        public TMP_TextInfo()
        {
            meshInfo[0].colors32 = new UnityEngine.Color32[0];
        }
    }
}
