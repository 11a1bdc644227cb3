// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): drags move the content; LateUpdate raises onValueChanged when it moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        /// <summary>
        /// Nothing here reads it: Unity's ScrollRect scales mouse-wheel scrolling by it in
        /// OnScroll, which this stub lacks.
        /// </summary>
        [SerializeField]
        private float m_ScrollSensitivity = 1f;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [System.NonSerialized]
        private bool _dragging;

        [System.NonSerialized]
        private Vector2 _pointerStartPosition;

        [System.NonSerialized]
        private Vector2 _contentStartPosition;

        [System.NonSerialized]
        private Vector2 _prevPosition;

        [System.NonSerialized]
        private Vector4 _prevSizes;

        [System.NonSerialized]
        private bool _hasPrevPosition;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public float scrollSensitivity
        {
            get => m_ScrollSensitivity;
            set => m_ScrollSensitivity = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        /// <summary>
        /// The class implements no drag handler interfaces, unlike Unity's ScrollRect, so the event
        /// system never sends these; only direct calls run them.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            // Unity converts the pointer into the view's local space here; this stub keeps screen
            // positions, so the content moves by the raw position delta.
            _pointerStartPosition = eventData.position;
            _contentStartPosition = m_Content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            // Unity clamps or rubber-bands by movementType; this stub moves the content with no
            // limit.
            SetContentAnchoredPosition(_contentStartPosition + (eventData.position - _pointerStartPosition));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            _dragging = false;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (m_Content == null)
            {
                return;
            }
            if (!m_Horizontal)
            {
                position.x = m_Content.anchoredPosition.x;
            }
            if (!m_Vertical)
            {
                position.y = m_Content.anchoredPosition.y;
            }
            m_Content.anchoredPosition = position;
        }

        // No inertia or elasticity headless. As Unity: a change of the content's position or of the
        // content's or view's size since the last LateUpdate (and the first one) raises onValueChanged.
        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            Vector2 position = m_Content.anchoredPosition;
            Rect contentRect = m_Content.rect;
            Rect viewRectangle = viewRect != null ? viewRect.rect : new Rect();
            var sizes = new Vector4(contentRect.width, contentRect.height, viewRectangle.width, viewRectangle.height);
            if (!_hasPrevPosition || position.x != _prevPosition.x || position.y != _prevPosition.y ||
                sizes.x != _prevSizes.x || sizes.y != _prevSizes.y || sizes.z != _prevSizes.z || sizes.w != _prevSizes.w)
            {
                _prevPosition = position;
                _prevSizes = sizes;
                _hasPrevPosition = true;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        // The content's and the view's extent on an axis, in the view's local space (view from -size*pivot),
        // with the content grown to the view's size around its pivot when smaller, as Unity's bounds do.
        private void GetBounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            var view = viewRect;
            Rect viewRectangle = view != null ? view.rect : new Rect();
            viewSize = axis == 0 ? viewRectangle.width : viewRectangle.height;
            float viewPivot = view != null ? (axis == 0 ? view.pivot.x : view.pivot.y) : 0.5f;
            viewMin = -viewSize * viewPivot;

            float anchorMin = axis == 0 ? m_Content.anchorMin.x : m_Content.anchorMin.y;
            float anchorMax = axis == 0 ? m_Content.anchorMax.x : m_Content.anchorMax.y;
            float pivot = axis == 0 ? m_Content.pivot.x : m_Content.pivot.y;
            float anchored = axis == 0 ? m_Content.anchoredPosition.x : m_Content.anchoredPosition.y;
            Rect contentRectangle = m_Content.rect;
            contentSize = axis == 0 ? contentRectangle.width : contentRectangle.height;

            // Unity measures the content from its world corners in the view's space, so scale,
            // rotation and any parent between count; this stub assumes the content sits straight
            // under the view, unscaled.
            float anchorLow = viewMin + viewSize * anchorMin;
            float anchorHigh = viewMin + viewSize * anchorMax;
            float pivotPosition = anchorLow + (anchorHigh - anchorLow) * pivot + anchored;
            contentMin = pivotPosition - contentSize * pivot;

            if (contentSize < viewSize)
            {
                float excess = viewSize - contentSize;
                contentMin -= excess * pivot;
                contentSize = viewSize;
            }
        }

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            GetBounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            GetBounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float hiddenLength = contentSize - viewSize;
            float contentBoundsMinPosition = viewMin - value * hiddenLength;
            float delta = contentBoundsMinPosition - contentMin;
            if (Mathf.Abs(delta) <= 0.01f)
            {
                return;
            }
            Vector2 position = m_Content.anchoredPosition;
            if (axis == 0)
            {
                position.x += delta;
            }
            else
            {
                position.y += delta;
            }
            m_Content.anchoredPosition = position;
        }
    }
}
