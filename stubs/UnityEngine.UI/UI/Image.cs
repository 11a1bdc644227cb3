// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI): show a sprite or texture; the screen lists them.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [System.NonSerialized]
        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get => activeSprite;
            set
            {
                if (m_OverrideSprite == value)
                {
                    return;
                }
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        private Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : sprite;

        protected internal override string Describe()
        {
            var shown = activeSprite;
            if (!enabled || shown == null || color.a <= 0f)
            {
                return null;
            }
            return "[Image " + shown.name + "]";
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        [SerializeField]
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (m_Texture == value)
                {
                    return;
                }
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set
            {
                // Unity's setter returns early when the rect is unchanged; this stub always calls
                // SetVerticesDirty, which does nothing here.
                m_UVRect = value;
                SetVerticesDirty();
            }
        }

        protected internal override string Describe()
        {
            if (!enabled || m_Texture == null || color.a <= 0f)
            {
                return null;
            }
            return "[RawImage " + m_Texture.name + "]";
        }
    }
}
