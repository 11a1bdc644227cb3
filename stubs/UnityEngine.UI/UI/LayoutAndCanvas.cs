// Stand-in for UnityEngine.UI's LayoutElement, CanvasScaler and GraphicRaycaster (Unity UI): settings only, no layout pass.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        private float m_MinHeight = -1f;

        public virtual float minHeight
        {
            get => m_MinHeight;
            set => m_MinHeight = value;
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Unity also has ConstantPhysicalSize, and Expand and Shrink match modes; this stub only
        /// stores settings and scales nothing.
        /// </summary>
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
        }

        [SerializeField]
        private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;

        [SerializeField]
        private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;

        public ScaleMode uiScaleMode
        {
            get => m_UiScaleMode;
            set => m_UiScaleMode = value;
        }

        public ScreenMatchMode screenMatchMode
        {
            get => m_ScreenMatchMode;
            set => m_ScreenMatchMode = value;
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
