// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): selection, its input module run each frame, and a host click delivered as Unity's input module does.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [System.NonSerialized]
        private GameObject _currentSelected;

        [System.NonSerialized]
        private bool _selectionGuard;

        /// <summary>
        /// Unity keeps the hovered chain on each pointer's PointerEventData; this stub keeps one
        /// chain on the EventSystem, since each host click makes new event data.
        /// </summary>
        [System.NonSerialized]
        private List<GameObject> _hovered = new List<GameObject>();

        [System.NonSerialized]
        private GameObject _pointerEnter;

        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
            set
            {
                // Unity's setter logs an error for an EventSystem it has not registered; this stub
                // ignores such a value silently.
                int index = s_EventSystems.IndexOf(value);
                if (index > 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject => _currentSelected;

        public bool alreadySelecting => _selectionGuard;

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            _selectionGuard = true;
            if (selected == _currentSelected)
            {
                _selectionGuard = false;
                return;
            }
            ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.deselectHandler);
            _currentSelected = selected;
            ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.selectHandler);
            _selectionGuard = false;
        }

        // As Unity's EventSystem.Update: the current system lets its input module (on the same object) process input.
        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            // Unity ticks every module and chooses one by ShouldActivateModule; this stub runs the
            // first active, enabled module.
            foreach (var module in GetComponents<BaseInputModule>())
            {
                if (module.isActiveAndEnabled)
                {
                    module.Process();
                    break;
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        internal static void ResetStatics()
        {
            s_EventSystems.Clear();
        }

        // A left mouse click on go, as StandaloneInputModule handles one: move over it (exit/enter),
        // deselect if the pressed object is not the selected one, pointer down (Selectable selects
        // itself there), pointer up, and click on the press target if it is also the click handler.
        internal static bool HostClick(GameObject go)
        {
            var eventSystem = current;
            if (eventSystem == null)
            {
                Debug.LogWarning("Click on " + (go != null ? go.name : "null") + ": no active EventSystem.");
                return false;
            }
            if (go == null || !go.activeInHierarchy || !BlocksRaycasts(go))
            {
                return false;
            }
            // Unlike StandaloneInputModule, no raycast picks the target, and press, release and
            // click come in one call, with no drag, drop or click count.
            var pointerEvent = new PointerEventData(eventSystem) { button = PointerEventData.InputButton.Left };
            eventSystem.HandlePointerExitAndEnter(pointerEvent, go);

            var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
            if (selectHandler != eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(null, pointerEvent);
            }
            var pressed = ExecuteEvents.ExecuteHierarchy(go, pointerEvent, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            }

            ExecuteEvents.Execute(pressed, pointerEvent, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (pressed != null && pressed == clickHandler)
            {
                ExecuteEvents.Execute(pressed, pointerEvent, ExecuteEvents.pointerClickHandler);
            }
            return true;
        }

        // A CanvasGroup with blocksRaycasts off on the object or a parent lets the ray pass through.
        private static bool BlocksRaycasts(GameObject go)
        {
            // Unlike Unity's GraphicRaycaster, this check ignores Graphic.raycastTarget, canvases
            // and position; only CanvasGroups up the parents decide.
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts)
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

        private void HandlePointerExitAndEnter(PointerEventData eventData, GameObject newEnterTarget)
        {
            if (_pointerEnter == newEnterTarget && _pointerEnter != null)
            {
                return;
            }
            var newChain = new List<GameObject>();
            for (var t = newEnterTarget != null ? newEnterTarget.transform : null; t != null; t = t.parent)
            {
                newChain.Add(t.gameObject);
            }
            _hovered = _hovered ?? new List<GameObject>();
            foreach (var old in _hovered.ToArray())
            {
                if (!newChain.Contains(old))
                {
                    ExecuteEvents.Execute(old, eventData, ExecuteEvents.pointerExitHandler);
                    _hovered.Remove(old);
                }
            }
            _pointerEnter = newEnterTarget;
            foreach (var go in newChain)
            {
                if (!_hovered.Contains(go))
                {
                    ExecuteEvents.Execute(go, eventData, ExecuteEvents.pointerEnterHandler);
                    _hovered.Add(go);
                }
            }
        }
    }
}
