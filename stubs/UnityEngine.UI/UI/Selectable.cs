// Stand-in for UnityEngine.UI.Selectable (Unity UI): interactable state, selection on pointer down, and navigation on move.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour,
        IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Only None and ColorTint exist here; Unity's Transition also has SpriteSwap and
        /// Animation.
        /// </summary>
        public enum Transition
        {
            None,
            ColorTint
        }

        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField]
        private Navigation m_Navigation = Navigation.defaultNavigation;

        [SerializeField]
        private Transition m_Transition = Transition.ColorTint;

        [SerializeField]
        private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private Graphic m_TargetGraphic;

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        public Transition transition
        {
            get => m_Transition;
            set => m_Transition = value;
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            // Unity's setter also refreshes the colour transition on the target graphic after a
            // change, as do its colors and targetGraphic setters; no setter here touches the
            // graphic.
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }

        // As Unity: the own flag, and every enabled CanvasGroup up to one that ignores parent groups.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.enabled && group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        internal static void ResetStatics()
        {
            s_Selectables.Clear();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            base.OnDisable();
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            return FindSelectable(m_Navigation.selectOnLeft, -1f, 0f);
        }

        public virtual Selectable FindSelectableOnRight()
        {
            return FindSelectable(m_Navigation.selectOnRight, 1f, 0f);
        }

        public virtual Selectable FindSelectableOnUp()
        {
            return FindSelectable(m_Navigation.selectOnUp, 0f, 1f);
        }

        public virtual Selectable FindSelectableOnDown()
        {
            return FindSelectable(m_Navigation.selectOnDown, 0f, -1f);
        }

        // Explicit navigation: the set neighbour. Automatic: the interactable, navigable selectable
        // that lies most in that direction, favouring near ones (Unity's score dot / distance²,
        // taken between centres).
        private Selectable FindSelectable(Selectable explicitNeighbour, float dirX, float dirY)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return explicitNeighbour;
            }
            if (m_Navigation.mode != Navigation.Mode.Automatic)
            {
                return null;
            }
            Vector3 from = transform.position;
            float maxScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (var sel in s_Selectables)
            {
                if (sel == this || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None || !sel.IsActive())
                {
                    continue;
                }
                Vector3 to = sel.transform.position;
                float vx = to.x - from.x;
                float vy = to.y - from.y;
                float dot = dirX * vx + dirY * vy;
                if (dot <= 0f)
                {
                    continue;
                }
                float score = dot / (vx * vx + vy * vy);
                if (score > maxScore)
                {
                    maxScore = score;
                    best = sel;
                }
            }
            return best;
        }

        // As Unity's Navigate: the neighbour, if active, becomes the selection.
        public virtual void OnMove(AxisEventData eventData)
        {
            // A move direction of None falls through to FindSelectableOnDown here, while Unity's
            // OnMove does nothing for None.
            Selectable sel = eventData.moveDir == MoveDirection.Left ? FindSelectableOnLeft()
                : eventData.moveDir == MoveDirection.Right ? FindSelectableOnRight()
                : eventData.moveDir == MoveDirection.Up ? FindSelectableOnUp()
                : FindSelectableOnDown();
            if (sel != null && sel.IsActive())
            {
                EventSystem.current.SetSelectedGameObject(sel.gameObject, eventData);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        /// <summary>
        /// This handler and the four below do nothing in this stub; Unity's Selectable uses them to
        /// track pointer-down, hover and selection and to update the transition on the target
        /// graphic.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
