/*
 * Drives the map screen: enabling it opens the map, which blurs the location, loads the act's map
 * prefab through Addressables when the act has changed, animates the viewport in and lists
 * potential routes as clickable lines. Selecting a line shows its note, scrolls to it and wires
 * its chosen event to TakeRoute, which fills field-report values and opens the report or closes
 * the map. FinaliseClosed hands the chosen route to MainDirector or moves the scene back or
 * forward, then deactivates the object. Flagged routes get a 0.5 trigger that breaks out
 * mid-animation, and ResumeMapAfterBreakout brings the map back.
 */
using Core.Arch;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Control.Directors;
using Core.Extensions;
using Core.Extensions.TMProExtensions;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using DG.Tweening;
using Ink.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Core.Arch.Enums;


namespace Core.Control.Controllers
{
    public partial class MapController : BaseController
    {
        #region Fields

        //for the editor
        public bool Test;
        /// <summary>
        /// Parent of the instantiated act map; ActivateContentForAct treats its first child as the
        /// loaded map and destroys it before loading a different act.
        /// </summary>
        [SerializeField] private Transform _mapContent;
        /// <summary>
        /// Line scripts for the current potential routes, rebuilt by UpdatePotentialLines in the
        /// order of DataModel.PotentialRoutes; index 0 is what auto-play selects, and the
        /// parameterless SwitchRoute cycles through it.
        /// </summary>
        private List<LineScript> potentialRouteLines = new List<LineScript>();
        /// <summary>
        /// Act whose map prefab sits under _mapContent; 0 means none is loaded, so the first open
        /// skips the destroy step.
        /// </summary>
        private int _currentlyLoadedAct;
        public Canvas Canvas;
        public MapScrollScript scrollScript;
        public RectTransform viewPortRect;
        public RectTransform mapRollTransitionRect;
        public MapRiskBoxScript riskBox;
        public InkTextMeshProUGUI NoteBoxTMP;
        public AudioClip audioClipOpen, audioClipClose;
        public Map Map;

        //bools
        private bool _isOpen;
        /// <summary>
        /// Set while TakeRouteRoutine runs so further TakeRoute calls are ignored; cleared by Open
        /// and FinaliseClosed.
        /// </summary>
        private bool _isTakingRoute;
        private LineScript selectedLine;
        private List<Route> previousRouteOptions;
        /// <summary>
        /// Index into potentialRouteLines of the highlighted line, set by a click and advanced with
        /// wrap-around by the parameterless SwitchRoute.
        /// </summary>
        private int potentialRouteHighlightIndex;
        /// <summary>
        /// Scratch vector used by CloseInstant to zero only the Y scale of the viewport.
        /// </summary>
        private Vector3 tempVector;
        /// <summary>
        /// Highest screen Y among the relevant lines from GetTargetScreenPositionFromLineScript;
        /// the scroll target is its negative. It starts far negative so the first Mathf.Max takes
        /// the first real line.
        /// </summary>
        private float targetPotentialRouteViewY;
        public static MapController Instance;
        /// <summary>
        /// Static phase of the map shared with other code: Opening, Open, Busy while a route is
        /// taken, Closing, Closed.
        /// </summary>
        public static ControllerStates myState;
        /// <summary>
        /// Route given to MainDirector when the map finishes closing; null at close means no route
        /// was chosen, so the scene steps back or forward instead.
        /// </summary>
        private Route chosenRoute = null;
        /// <summary>
        /// Choice saved by ResumeMapAfterBreakout and requested by FinaliseClosed after a break-out
        /// close.
        /// </summary>
        private Choice choiceToResumeAfterBreakout;

        #endregion
        #region Events

        /// <summary>
        /// Raised when the map finishes opening and whenever the selection changes.
        /// </summary>
        public event Action OnMapStateUpdated;
        /// <summary>
        /// Invoked on every finished open or close, and also when Open, Close or CloseInstant
        /// refuse to run.
        /// </summary>
        public UnityEvent MapStateChangeEvent;

        #endregion

        #region Properties

        public bool isOpen => _isOpen;
        public bool isTakingRoute => _isTakingRoute;
        /// <summary>
        /// When true, FinaliseOpen selects and takes the first potential line without input, and
        /// TakeRouteRoutine does not wait for the line animation.
        /// </summary>
        private bool _autoPlaySelectingFirstRoute = false;
        private bool _inTransition;
        public bool inTransition => _inTransition;
        /// <summary>
        /// True from EarlyRouteBreakOut until FinaliseClosed; makes FinaliseClosed request the
        /// saved choice instead of the route, because BreakOutRoutine has already requested the
        /// route.
        /// </summary>
        internal bool isHoldingForPostcard;
        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Publishes this component as the static Instance and caches the current map from the data
        /// model.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            Map = DataModel.Instance.CurrentMap;
        }

        /// <summary>
        /// Each activation counts a screen visit, subscribes Close to the global CloseMap event and
        /// starts opening; FinaliseClosed deactivates the object, so the next activation opens the
        /// map again.
        /// </summary>
        private void OnEnable()
        {
            AnalyticsEvent.ScreenVisit("Map");
            GlobalEvents.Instance.AddListener(GlobalEvent.CloseMap, Close); 
            Open();
        }

        private void OnDisable()
        {
            myState = ControllerStates.Closed; //failsafe to bugs when it's accidently left unlocked. First done for light socks in Airpor
            // Removes the CloseMap listener added in OnEnable, so a disabled map does not answer
            // it.
            GlobalEvents.Instance.RemoveListener(GlobalEvent.CloseMap);
        }

        #endregion
        public LineScript GetSelectedLine() => selectedLine;
        /// <summary>
        /// Starts the act load coroutine and marks visited lines taken; that coroutine always ends
        /// in PostLoadSecondHalfOfOpen, so the open tween, sound and FinaliseOpen also run again.
        /// </summary>
        public void UpdateMap(List<Route> newRoutesUnlocked = null)
        {
            StartCoroutine(ActivateContentForAct());
            UpdateVisitedLines();
        }
        /// <summary>
        /// Uses AtLocation's act when a location is set, otherwise CurrentAct. A matching loaded
        /// act just finishes the open; otherwise the old map is destroyed and the prefab named from
        /// story type and act is loaded, e.g. type X with act 2 gives "ActMapX2".
        /// </summary>
        private IEnumerator ActivateContentForAct()
        {
            int act = DataModel.Instance.CurrentAct;
            if (DataModel.Instance.AtLocation != null) 
                act = DataModel.Instance.AtLocation.ActNumber;
            
            if (act == _currentlyLoadedAct)
            {
                CheckForAnimations();
                PostLoadSecondHalfOfOpen();
                yield break;
            }

                

            //unload old
            if (_currentlyLoadedAct > 0)
            {
                Destroy(_mapContent.GetChild(0).gameObject);
            }

            //Load New
            var mapPrefabToLoad = "ActMap" +
                                  DataModel.Instance.CurrentGameStoryType +
                                  act;
            // The coroutine yields on the handle, so the instantiate below only runs after the
            // async load has finished.
            var handle = Addressables.LoadAssetAsync<GameObject>(mapPrefabToLoad);
            yield return handle;
            Instantiate(handle.Result, _mapContent);
            // Frees assets no longer referenced, such as those of the map just destroyed.
            Resources.UnloadUnusedAssets();
            _currentlyLoadedAct = act;
            CheckForAnimations();
            PostLoadSecondHalfOfOpen();
        }


        /// <summary>
        /// Refused while transitioning or already open, apart from raising MapStateChangeEvent.
        /// Otherwise it resets the selection, flags, risk box, note box and scroll position, then
        /// starts the load; PostLoadSecondHalfOfOpen and FinaliseOpen complete the open.
        /// </summary>
        public void Open()
        {
            if (_inTransition || _isOpen)
            {
                MapStateChangeEvent?.Invoke();
                return;
            }
                

            myState = ControllerStates.Opening;
            _isOpen = true;
            _isTakingRoute = false;
            _inTransition = true;
            selectedLine = null;
            riskBox.Reset();
            riskBox.Open();
            scrollScript.enabled = false;
            scrollScript.content.anchoredPosition = Vector3.zero;
            NoteBoxTMP.rectTransform.parent.localScale = Vector3.one;
            // The note box stays hidden until SetCurrentSelectedRoute shows it with a route's
            // text.
            NoteBoxTMP.transform.parent.gameObject.SetActive(false);
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOn);
            StartCoroutine(ActivateContentForAct());
        }

        private void PostLoadSecondHalfOfOpen()
        {
            // The viewport grows from zero Y scale over 0.75 s after a 0.125 s delay, ending at
            // 0.875 s; FinaliseOpen is scheduled at 0.8 s, just before the tween ends.
            viewPortRect.DOScaleY(1f, 0.75f).From(Vector3.right).SetEase(Ease.OutBack).SetDelay(0.125f);
            DOVirtual.DelayedCall(0.8f, FinaliseOpen);
            AudioManager.Instance.PlayClipOnSource(AudioSourceType.UIEffect, audioClipOpen);
            UpdateVisitedLines();
        }

        /// <summary>
        /// Once the field report is done, the map closes without the close animation.
        /// </summary>
        internal void OnFieldReportComplete()
        {
            CloseInstant();   
        }

        /// <summary>
        /// Enables scrolling and clears _inTransition, rebuilds the potential lines and scrolls to
        /// them, then sets the Open state and announces that the map is ready.
        /// </summary>
        private void FinaliseOpen()
        {
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOn);
            scrollScript.enabled = true;
            _inTransition = false;
            // Must come before ScrollToPotentialLineOrTaken, which reads the list and target Y
            // built here; it may also call Close when no line exists, and Close is accepted
            // because _inTransition was just cleared.
            UpdatePotentialLines();
            MapStateChangeEvent?.Invoke();
            ScrollToPotentialLineOrTaken();
            myState = ControllerStates.Open;
            GlobalEvents.Instance.Invoke(GlobalEvent.OnOptionFinishedOpening);

            #region QA Checkers

            // Test hook that raises a dedicated global event when one particular location offers
            // one particular route link.
            if (DataModel.Instance.AtLocation.Name == "Lugano")
            {
                if (DataModel.Instance.PotentialRoutes.Exists(x => x.InkLink == "LuganoByPolice"))
                {
                    GlobalEvents.Instance.Invoke(GlobalEvent.LuganoPoliceRoute);
                }
            }
            #endregion
            GlobalEvents.Instance.Invoke(GlobalEvent.MapReady);
            OnMapStateUpdated?.Invoke();

            // Auto-play picks the first line: a line without trigger points is taken at once,
            // while any other goes straight into the break-out sequence.
            if (_autoPlaySelectingFirstRoute)
            {
                if (potentialRouteLines.Count > 0)
                {
                    SetCurrentSelectedRoute(potentialRouteLines[0]);
                    
                    // If there are no breakout points, just take the route immediately
                    if(potentialRouteLines[0].eventTriggerPoints.Length == 0)
                        TakeRoute();
                    // Otherwise, breakout.
                    else
                        EarlyRouteBreakOut();
                }
            }
        }

        /// <summary>
        /// With potential lines, scrolls over 0.2 s to the target already computed by
        /// UpdatePotentialLines. Otherwise it marks each non-null visited line taken and scrolls to
        /// the highest one.
        /// </summary>
        private void ScrollToPotentialLineOrTaken()
        {
            if (potentialRouteLines.Count > 0)
            {
                scrollScript.AutoScrollTo(-targetPotentialRouteViewY, .2f);
                return;
            }

            targetPotentialRouteViewY = -10000f;
            foreach (var route in DataModel.Instance.VisitedRoutes)
            {
                if(route == null)
                    continue;
                
                if (route.lineScript != null)
                {
                    route.lineScript.SetState(LineState.Taken,true);
                    
                    targetPotentialRouteViewY =
                                    Mathf.Max(targetPotentialRouteViewY, GetTargetScreenPositionFromLineScript(route.lineScript));
                }
            }

            scrollScript.AutoScrollTo(-targetPotentialRouteViewY, .2f);
        }

        /// <summary>
        /// Top edge of the line's rect, scaled by the parent's X scale. Example: anchored y 300,
        /// rect yMax 50 and parent scale 2 give (300 + 50) * 2 = 700, which callers negate into a
        /// scroll target of -700.
        /// </summary>
        public float GetTargetScreenPositionFromLineScript(LineScript lineScript)
        {
            return (lineScript.rectTran.anchoredPosition.y + lineScript.rectTran.rect.yMax) * lineScript.rectTran.parent.localScale.x;
        }
        
        /// <summary>
        /// Closes without animation by flattening the viewport's Y scale and calling FinaliseClosed
        /// right away. It is refused while transitioning or already closed, apart from raising
        /// MapStateChangeEvent.
        /// </summary>
        public void CloseInstant()
        {
            if (_inTransition || _isOpen == false)
            {
                MapStateChangeEvent?.Invoke();
                return;
            }

            myState = ControllerStates.Closing;
            _inTransition = true;
            scrollScript.enabled = false;
            scrollScript.content.anchoredPosition = Vector3.zero;
            tempVector = viewPortRect.localScale;
            tempVector.y = 0f;
            viewPortRect.localScale = tempVector;
            FinaliseClosed();
        }

        /// <summary>
        /// Animated close, refused while transitioning, inactive or already closed. A Busy state
        /// from taking a route is kept rather than overwritten with Closing, and FinaliseClosed
        /// runs when the 0.75 s viewport tween completes.
        /// </summary>
        public void Close()
        {
            if (_inTransition || !(gameObject.activeSelf) || _isOpen == false)
            {
                 MapStateChangeEvent?.Invoke();
                 return;
            }

            if (myState != ControllerStates.Busy)
            {
                myState = ControllerStates.Closing;
            }

            _inTransition = true;
            scrollScript.enabled = false;
            AudioManager.Instance.PlayClipOnSource(AudioSourceType.UIEffect, audioClipClose);
            scrollScript.content.DOAnchorPos(Vector3.zero, 0.5f, false);
            viewPortRect.DOScaleY(0f, 0.75f).SetEase(Ease.InBack).OnComplete(FinaliseClosed);
            NoteBoxTMP.rectTransform.parent.DOScale(Vector3.zero, 0.5f);
            riskBox.Close();
        }

        /// <summary>
        /// Resets the flags and state, then picks what follows. A chosen route is logged to
        /// analytics and either given to MainDirector or, after a break-out, replaced by the saved
        /// choice. With no route, the scene goes back when the player opened the map and forward
        /// when it opened automatically.
        /// </summary>
        private void FinaliseClosed()
        {  
            _isOpen = false;
            _inTransition = false;
            _isTakingRoute = false;
            NoteBoxTMP.rectTransform.parent.localScale = Vector3.zero;
            // Pivot X of 1 is the resting position that ResumeBreakOutRoutine also restores;
            // BreakOutRoutine slides it to 0.
            riskBox.rectTransform.pivot = Vector2.right;
            myState = ControllerStates.Closed;
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOff);
            MapStateChangeEvent?.Invoke();

            if(chosenRoute != null)
            {
                AnalyticsEvent.LevelComplete("Location", new Dictionary<string, object> {
                    { "LocationName", DataModel.Instance.AtLocation.Name }
                });

                GlobalEvents.Instance.Invoke(GlobalEvent.OnMapCloseAuto);
                
                // HOLD ON! Here begins the hack for adding a postcard break in the middle of a map animation.
                if (isHoldingForPostcard)
                {
                    isHoldingForPostcard = false;
                    
                    if(choiceToResumeAfterBreakout != null)
                    {
                        MainDirector.Instance.RequestChoice(choiceToResumeAfterBreakout);
                        choiceToResumeAfterBreakout = null;
                    }
                }
                else
                {
                    MainDirector.Instance.RequestTakeRoute(chosenRoute);
                }
                // Cleared so a later close without a choice takes the back or next branch.
                chosenRoute = null;
            }
            //player is changing their mind so go back
            else if (DataModel.Instance.MapAutomaticallyOpened == false)
            {
                //go back to wherever they were
                SceneDirector.Instance.PreviousFromAdditional();
            }
            else
            {
                SceneDirector.Instance.Next();
            }

            // The automatic-open flag covers only a single opening of the map.
            DataModel.Instance.MapAutomaticallyOpened = false;
            GlobalEvents.Instance.Invoke(GlobalEvent.OnOptionFinishedClosing);
            // Deactivation runs OnDisable, which forces the Closed state and removes the CloseMap
            // listener.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Click handler bound to each potential line's button: selects the clicked line, stores
        /// its index for the cycling overload and resets every other line to Potential.
        /// </summary>
        public void SwitchRoute(LineScript lineScript)
        {
            GlobalEvents.Instance.Invoke(GlobalEvent.ChangeRoute);
            for (int ii = 0; ii < potentialRouteLines.Count; ii++)
            {
                if (potentialRouteLines[ii] == lineScript)
                {
                    SetCurrentSelectedRoute(potentialRouteLines[ii]);
                    potentialRouteHighlightIndex = ii;
                }
                else
                {
                    potentialRouteLines[ii].SetState(LineState.Potential);
                }
            }
            OnMapStateUpdated?.Invoke();
        }

        /// <summary>
        /// Selecting the line that is already selected does nothing. Otherwise it marks the line
        /// Selected, shows its ink text, scrolls to it, updates the risk box and makes its
        /// OnLineChosen event call TakeRoute and then CheckForAnimations.
        /// </summary>
        public void SetCurrentSelectedRoute(LineScript lineScript)
        {
            if(selectedLine == lineScript)
                return;
            
            selectedLine = lineScript;
            lineScript.SetState(LineState.Selected, false, true);
            // Any exception while showing the note text is swallowed, so scrolling and event
            // wiring below still happen.
            try
            {
                NoteBoxTMP.transform.parent.gameObject.SetActive(true);
                NoteBoxTMP.SetInkText(lineScript.route.Data.Text);
                NoteBoxTMP.rectTransform.DOScale(Vector3.one, 0.3f).From(Vector3.one * .5f).SetEase(Ease.OutQuad);
            }
            catch
            {
                //ignored
            }

            targetPotentialRouteViewY = GetTargetScreenPositionFromLineScript(selectedLine);
            scrollScript.AutoScrollTo(-targetPotentialRouteViewY, 0.2f);
            
            
            // Clearing first keeps repeated selections of the line from stacking duplicate
            // TakeRoute listeners.
            selectedLine.OnLineChosen.RemoveAllListeners();
            selectedLine.OnLineChosen.AddListener(TakeRoute);
            selectedLine.OnLineChosen.AddListener(CheckForAnimations);
            riskBox.SetRiskDisplayForRoute(selectedLine);
            OnMapStateUpdated?.Invoke();
        }

        /// <summary>
        /// Every potential line whose state ranks below Taken in LineState becomes Remote; taken
        /// lines keep their state.
        /// </summary>
        public void ScrubAllUnusedRoutes()
        {
            for (int ii = 0; ii < potentialRouteLines.Count; ii++)
            {
                LineScript lineScript = potentialRouteLines[ii];
                if (lineScript.lineState < LineState.Taken)
                {
                    lineScript.SetState(LineState.Remote);
                }
            }
        }

        /// <summary>
        /// Moves the highlight to the next line and wraps past the end, e.g. with 3 lines index 2
        /// becomes 0; the new line is selected and all the others reset to Potential.
        /// </summary>
        public void SwitchRoute()
        {
            potentialRouteHighlightIndex++;
            if (potentialRouteHighlightIndex >= potentialRouteLines.Count)
                potentialRouteHighlightIndex = 0;
            
            Debug.Log("Switching Route " + potentialRouteHighlightIndex);
            for (int ii = 0; ii < potentialRouteLines.Count; ii++)
            {
                if (ii == potentialRouteHighlightIndex)
                {
                    SetCurrentSelectedRoute(potentialRouteLines[ii]);
                }
                else
                {
                    potentialRouteLines[ii].SetState(LineState.Potential);
                }
            }        
        }

        #region Route Taking
        /// <summary>
        /// The _isTakingRoute guard means repeated chosen events start only one routine.
        /// </summary>
        public void TakeRoute()
        {
            if (_isTakingRoute)
                return;
            Debug.Log("Take route");
            StartCoroutine(TakeRouteRoutine());
        }

        /// <summary>
        /// If the player is breaking out of the map for an event
        /// (e.g. the post card event) then we can use this command
        /// to resume the map animation via a blur.
        /// </summary>
        /// <param name="choiceToTriggerOnResume"></param>
        public void ResumeMapAfterBreakout(Choice choiceToTriggerOnResume)
        {
            // With no selected line, nothing resumes and the choice is not stored.
            if (selectedLine != null)
            {
                choiceToResumeAfterBreakout = choiceToTriggerOnResume;
                StartCoroutine(ResumeBreakOutRoutine());
            }
        }

        /// <summary>
        /// Timeline: one frame, about 0.5 s of blur, a 1.5 s tween of map, note box and risk box
        /// back to their resting values waited out for about 1.05 s, then the canvas returns to
        /// overlay with the blur reapplied, about 1 s more, and finally the line is unpaused.
        /// </summary>
        IEnumerator ResumeBreakOutRoutine()
        {
            var delay = 1f;
            
            // Wait one frame so we don't blur as soon as the end trigger is activated
            yield return null;
            
            // Turn on the blur
            BlurController.InstantChanges = true;
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOn);
            
            // Add a little delay to let the blur settle
            delay = 0.5f;
            while (delay > 0f)
            {
                yield return null;
                delay -= Time.deltaTime;
            }
            
            // Turn off the blur
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOff);

            // Bring back the risk box and the map
            delay = 1.5f;
            scrollScript.GetComponent<RectTransform>().DOScale(Vector3.one, delay).SetEase(Ease.InOutQuad);
            NoteBoxTMP.rectTransform.parent.DOScale(Vector3.one, delay * 0.5f).SetDelay(delay * 0.5f);
            riskBox.rectTransform.DOPivotX(1, delay * 0.5f).SetDelay(delay * 0.5f);
            
            // Wait for those moves to finish
            delay = 1.05f;
            while (delay > 0f)
            {
                yield return null;
                delay -= Time.deltaTime;
            }
            
            // Re-setup the blur and prep it to blur on the map canvas
            BlurController.InstantChanges = true;
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOff);
            yield return null;
            // Undoes the camera-space setup made by BreakOutRoutine.
            Canvas.worldCamera = null;
            Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            yield return null;
            BlurController.InstantChanges = true;
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOn);
            
            // Wait a little bit longer so that the PC renders behind pen before unlocking the input
            delay += 1f;
            while (delay > 0f)
            {
                yield return null;
                delay -= Time.deltaTime;
            }
            
            // The line was paused by EarlyRouteBreakOut, and only now can its animation continue.
            selectedLine.paused = false;
        }
        
        /// <summary>
        /// Called by the 0.5 trigger that AddBreakOutEventsToRouteIfNeeded adds, or directly by
        /// auto-play. It pauses the selected line, finds the potential route with the same InkLink
        /// and flags the hold, so FinaliseClosed requests the saved choice instead of the route.
        /// </summary>
        public void EarlyRouteBreakOut()
        {
            Debug.Log("Breaking out the route early");
            isHoldingForPostcard = true;
            
            selectedLine.paused = true;
            // If no potential route shares the link, chosenRoute becomes null.
            chosenRoute = DataModel.Instance.PotentialRoutes.FirstOrDefault(r => r.InkLink == selectedLine.route.InkLink);
            StartCoroutine(BreakOutRoutine());
        }

        /// <summary>
        /// Over 2 s the map zooms to 2x, the note box shrinks and the risk box pivot slides to 0.
        /// After 0.25 s the blur is switched off. It then waits until about 1.25 s remain, moves
        /// the canvas into camera space with the blur back on, waits out the rest and requests the
        /// route.
        /// </summary>
        IEnumerator BreakOutRoutine()
        {
            var delay = 2f;
            scrollScript.GetComponent<RectTransform>().DOScale(Vector3.one * 2, delay).SetEase(Ease.InOutQuad);
            NoteBoxTMP.rectTransform.parent.DOScale(Vector3.zero, delay * 0.5f);
            riskBox.rectTransform.DOPivotX(0, delay * 0.5f).SetDelay(delay * 0.5f);

            var waitForBlurToEnd = 0.25f;
            while (waitForBlurToEnd > 0f)
            {
                yield return null;
                waitForBlurToEnd -= Time.deltaTime;
            }
            
            BlurController.InstantChanges = true;
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOff);
            yield return null;

            // Give the scroll a little extra time to get outside the blur, then pop the blur back in with a new setup
            // that blurs the event scene
            delay -= waitForBlurToEnd;
            while (delay > 1.25f)
            {
                yield return null;
                delay -= Time.deltaTime;
            }
            
            Canvas.worldCamera = Camera.current;
            Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOn);

            // Wait a little extra so the blur can settle before the event shows
            delay -= 0.25f;
            while (delay > 0f)
            {
                yield return null;
                delay -= Time.deltaTime;
            }
            
            MainDirector.Instance.RequestTakeRoute(chosenRoute);
        }
        
        /// <summary>
        /// Sets Busy, starts the line's taken animation with 1f as the fourth argument, scrubs the
        /// other lines and, unless auto-playing, waits for the animation. It then records the route
        /// and fills FieldReportController's static date, from and to texts from ink variables.
        /// </summary>
        IEnumerator TakeRouteRoutine()
        {
            myState = ControllerStates.Busy;
            _isTakingRoute = true;
            selectedLine.SetState(LineState.Taken, false, false, 1f);
            riskBox.SetRiskDisplayForRoute(selectedLine);
            riskBox.StartTrackingLine();
            ScrubAllUnusedRoutes();

            if (!_autoPlaySelectingFirstRoute)
            {
                while (selectedLine.animating)
                {
                    yield return null;
                }
            }

            chosenRoute = selectedLine.route;
            FieldReportController.TranslatedPaperData = DataModel.Instance.GetTodaysDate();
            FieldReportController.TranslatedFromRoute =
                DataModel.Instance.GetInkVar<string>(DataModel.Instance.AtLocation.InkVarName);
           // RISKY, RECKLESS and DANGEROUS each read their own ink variable; every other level,
           // UNKNOWN included, reads SafeRisk.
           switch (chosenRoute.Data.threatLevel)
            {
                case RouteData.ThreatLevels.RISKY:
                    FieldReportController.TranslatedToRoute = DataModel.Instance.GetInkVar<string>("RiskyRisk");

                    break;
                case RouteData.ThreatLevels.RECKLESS:
                    FieldReportController.TranslatedToRoute = DataModel.Instance.GetInkVar<string>("RecklessRisk");

                    break;
                case RouteData.ThreatLevels.DANGEROUS:
                    FieldReportController.TranslatedToRoute = DataModel.Instance.GetInkVar<string>("DangerousRisk");
                    break;
                default:
                    FieldReportController.TranslatedToRoute = DataModel.Instance.GetInkVar<string>("SafeRisk");

                    break;
            }

            DataModel.Instance.currentFieldReportData.AddRoute(chosenRoute);
            // this is done because since the wrong laptop carriage removes the need for makign a report,
            // i need to check that this check does not kick in to ensure it is skipped
            if (chosenRoute.Data.threatLevel != RouteData.ThreatLevels.UNKNOWN   || 
                DataModel.Instance.currentFieldReportData.reportItems.Count > 0)
            {
                
                // The report is opened in the callback, after its instance exists; when it
                // completes, OnFieldReportComplete closes the map instantly.
                FieldReportController.InstanceCreateIfNull(()=>
                {
                    FieldReportController.Instance.Open();
                });
            }
            else
            {
                // Close keeps the Busy state, and FinaliseClosed then requests chosenRoute.
                Close();
            }
        }
        
        /// <summary>
        /// This takes the chosen route and looks for an event to break out for.
        /// The "breakOut" bools are used by the post card event.
        /// </summary>
        /// <param name="route"></param>
        private void AddBreakOutEventsToRouteIfNeeded(Route route)
        {
            // Starts from the route's own flag. A named condition variable overrides it: a
            // non-empty string value breaks out when it contains the target text, otherwise the
            // same variable read as an ink list breaks out when it has an item of that name, and
            // in any other case there is no break-out.
            var desiredBreakOutBehaviour = route.breakOutOfRouteOnMap;
            
            if (string.IsNullOrEmpty(route.breakOutIfInkVarName) == false)
            {
                var inkVarString = DataModel.Instance.GetInkVar<string>(route.breakOutIfInkVarName, true);
                var inkVarInkList = DataModel.Instance.GetInkVar<InkList>(route.breakOutIfInkVarName, true);

                if (string.IsNullOrEmpty(inkVarString) == false)
                {
                    // This just needs to find the provided ink value in the correct line.
                    desiredBreakOutBehaviour = inkVarString.Contains(route.breakOutIfInkVarContains);
                }
                else if(inkVarInkList.ContainsItemNamed(route.breakOutIfInkVarContains))
                {
                    desiredBreakOutBehaviour = true;
                }
                else
                {
                    desiredBreakOutBehaviour = false;
                }
            }

            if (desiredBreakOutBehaviour)
            {
                if (route.lineScript.eventTriggerPoints.Length > 0)
                {
                    // A line that already has a 0.5 trigger, for example from an earlier opening,
                    // is left unchanged, so repeated openings add at most one.
                    for (int i = 0; i < route.lineScript.eventTriggerPoints.Length; i++)
                    {
                        if (Mathf.Approximately(route.lineScript.eventTriggerPoints[i].triggerPoint, .5f))
                        {
                            // This line already has a 0.5 event, so let's skip
                            return;
                        }
                    }
                    // Otherwise we're just adding to pre-existing events
                }
                
                // If this line has no events, create a new array for it.
                System.Array.Resize(ref route.lineScript.eventTriggerPoints, route.lineScript.eventTriggerPoints.Length + 1);
                
                // Setup a new 0.5 event to break out of the event
                var eventTriggerPoint = new LineScript.EventAndTriggerPoint();
                eventTriggerPoint.triggerPoint = .5f;
                eventTriggerPoint.myEvent = new UnityEvent();
                // The new trigger calls EarlyRouteBreakOut when the line reaches trigger point
                // 0.5.
                eventTriggerPoint.myEvent.AddListener(EarlyRouteBreakOut);

                // The resize added an empty last slot, which is filled here before sorting.
                route.lineScript.eventTriggerPoints[route.lineScript.eventTriggerPoints.Length - 1] = eventTriggerPoint;

                // If the array has more than one member, sort it so the 0.5 event stays in line
                if (route.lineScript.eventTriggerPoints.Length > 1)
                {
                    // Sorts ascending by trigger point, e.g. [0.8, 0.2, 0.5] becomes [0.2, 0.5,
                    // 0.8].
                    System.Array.Sort(route.lineScript.eventTriggerPoints, delegate(LineScript.EventAndTriggerPoint a, LineScript.EventAndTriggerPoint b)
                    {
                        return a.triggerPoint.CompareTo(b.triggerPoint);
                    });
                }
            }
        }

        #endregion
        #region Updating Map
        /// <summary>
        /// Rebuilds potentialRouteLines from PotentialRoutes and skips routes without a line
        /// script. Each line gets its route back-reference, a Potential state, one click listener,
        /// break-out triggers if needed, and a part in the highest-line scroll target.
        /// </summary>
        private void UpdatePotentialLines()
        {
            targetPotentialRouteViewY = -100000f;
            potentialRouteLines.Clear();
            var count = 0;

            foreach (var route in DataModel.Instance.PotentialRoutes)
            {
                if (route.lineScript != null)
                {
                    route.lineScript.route = route;
                    potentialRouteLines.Add(route.lineScript);
                    // The fourth argument is count, so included lines get 0, 1, 2 and so on;
                    // skipped routes do not advance it.
                    route.lineScript.SetState(LineState.Potential, false, true, count * 1f);
                    // Cleared first because the same line scripts persist across openings and
                    // would otherwise collect listeners.
                    route.lineScript.myButton.onClick.RemoveAllListeners();
                    // The lambda captures the foreach variable, which C# makes fresh for each
                    // iteration, so each button selects its own line.
                    route.lineScript.myButton.onClick.AddListener(delegate { SwitchRoute(route.lineScript); });


                    targetPotentialRouteViewY =
                        Mathf.Max(targetPotentialRouteViewY, GetTargetScreenPositionFromLineScript(route.lineScript));
                    
                    AddBreakOutEventsToRouteIfNeeded(route);
                    count++;
                }
                else
                {
                    Debug.Log("The route file did not have a lineScript object. This could be a timing issue");
                }
            }

            // If routes exist but none has a line, the first route is chosen and the map closes,
            // so FinaliseClosed still requests it.
            if (count == 0)
            {
                Debug.LogWarning("No Potential lines map lines on the map.");
                if (DataModel.Instance.PotentialRoutes.Count > 0)
                {
                    Debug.LogWarning("DataModel.Instance.PotentialRoutes has some though so I'm auto choosing the first");
                    chosenRoute = DataModel.Instance.PotentialRoutes[0];
                    Close();
                }
            }
            
        }

        private void UpdateVisitedLines()
        {
            foreach (var route in DataModel.Instance.VisitedRoutes)
            {
                // Null-conditional calls skip null routes and routes that have no line script.
                route?.lineScript?.SetState(LineState.Taken, true);
            }
        }
        #endregion

        /// <summary>
        /// Returns the live list rather than a copy; its contents change whenever
        /// UpdatePotentialLines runs.
        /// </summary>
        public List<LineScript> GetPotentialRouteLines()
        {
            return potentialRouteLines;
        }
    }
}
