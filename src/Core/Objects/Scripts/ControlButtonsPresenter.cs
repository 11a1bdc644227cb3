/*
 * Keeps the journal, map and pause buttons in step with the states of those screens and turns
 * presses into open or close requests. The screen states are static fields on the controllers.
 * SetupButtonStates reads them on global events, after each press and every half second from a
 * coroutine, and sets each button to disabled, pressed or enabled. A press must pass a gate of
 * blocking screens; it then closes any other open screen, marks its own screen as OpeningRequested
 * and waits up to 1.5 s for the others to close before opening. After each press the presenter
 * raises an open or all-closed event and records which button closed last.
 */
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Utilities;
using Core.Control.Controllers;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Core.Control.Directors;
using Core.Arch.Models;

namespace Core.Objects.Scripts
{
    public class ControlButtonsPresenter : MonoBehaviour
    {
        [SerializeField] private ControlButtonsView _view;

        [SerializeField] private BaseButtonScript _journalButton;
        [SerializeField] private BaseButtonScript _mapButton;
        [SerializeField] private BaseButtonScript _pauseButton;
        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] RectTransform _container;

        Coroutine checkAndChangeRoutine;
        /// <summary>
        /// While true, SetupButtonStates does nothing, so the polling cannot re-enable buttons on a
        /// hidden bar; only ShowAllButtons clears it.
        /// </summary>
        private bool _allButtonsHidden;
        /// <summary>
        /// Shared by all three press handlers. It holds the start time of the pending open request,
        /// which is checked against 1.5 s.
        /// </summary>
        private float timeOpenRequested;
        /// <summary>
        /// 0 is the journal, 1 the map and 2 pause; it holds -1 while any of the three screens is
        /// open. Set in SendOptionsEvents.
        /// </summary>
        public int LastClosedOption = -1;

        public event System.Action OnAllOptionsClosed;
        public event System.Action OnControlOptionOpen;

        private void Awake()
        {
            canvasGroup = transform.GetComponent<CanvasGroup>();
            // The buttons stop changing their own states, so this presenter alone decides between
            // disabled, pressed and enabled.
            _journalButton.disableAutomaticStateChange = _mapButton.disableAutomaticStateChange = _pauseButton.disableAutomaticStateChange = true;
        }

        private void OnEnable()
        {
            // These listeners re-check button states whenever an option, the map or a postcard
            // opens or closes. The pause/resume event is handled like a pause button press.
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.OnOptionFinishedClosing, SetupButtonStates);
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.OnOptionFinishedOpening, SetupButtonStates);
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.PauseResumePressed, HandlePauseButtonPressed);
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.OnMapOpenAuto, SetupButtonStates);
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.OnMapCloseAuto, SetupButtonStates);

            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.OnPostcardOpen, SetupButtonStates);
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.OnPostcardClose, SetupButtonStates);

            _view.JournalButtonPressed += HandleJournalButtonPressed;
            _view.MapButtonPressed += HandleMapButtonPressed;
            _view.PauseButtonPressed += HandlePauseButtonPressed;

            // Kept so OnDisable can stop the poll.
            checkAndChangeRoutine = StartCoroutine(CheckAndChangeButtonStates());
        }

        private void OnDisable()
        {
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.OnOptionFinishedClosing);
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.OnOptionFinishedOpening);

            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.PauseResumePressed);
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.OnMapOpenAuto);
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.OnMapCloseAuto);

            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.OnPostcardOpen);
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.OnPostcardClose);

            _view.JournalButtonPressed -= HandleJournalButtonPressed;
            _view.MapButtonPressed -= HandleMapButtonPressed;
            _view.PauseButtonPressed -= HandlePauseButtonPressed;

            if (checkAndChangeRoutine != null)
            {
                StopCoroutine(checkAndChangeRoutine);
                checkAndChangeRoutine = null;
            }
        }

        /// <summary>
        /// Fades the bar out and stops input on it. SetupButtonStates calls this with
        /// callSetupButtonStates false; otherwise its map-busy branch would call back into this
        /// method without end.
        /// </summary>
        public void HideAllButtons(float time = 0.1f, bool callSetupButtonStates = true)
        {
            if (callSetupButtonStates)
            {
                // Refreshes the button states before the hidden flag is set, because
                // SetupButtonStates returns early once the flag is true.
                SetupButtonStates();
            }

            _allButtonsHidden = true;
            // A show fade still running would otherwise bring the bar back after this one ends.
            canvasGroup.DOKill();
            canvasGroup.DOFade(0, time);
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }

        public void ShowAllButtons(float time = 1.5f)
        {
            // The flag is cleared before the refresh on the next line so that the refresh is not
            // skipped. Input is re-enabled at once, while the fade runs over time.
            _allButtonsHidden = false;
            SetupButtonStates();
            canvasGroup.DOFade(1, time);
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Re-runs SetupButtonStates about every 0.5 s by counting down frame deltas. With a time
        /// scale of 0, deltaTime is 0 and the countdown does not advance. The loop ends only
        /// through StopCoroutine in OnDisable.
        /// </summary>
        private IEnumerator CheckAndChangeButtonStates()
        {
            float waitTime = 0.5f;
            while(true)
            {
                waitTime = 0.5f;
                while (waitTime > 0)
                {
                    yield return null;
                    waitTime -= Time.deltaTime;

                }

                SetupButtonStates();
            }
        }

        /// <summary>
        /// Derives each button's state from the static controller states. Each setter is called
        /// only when the button is not already in that state, so the half-second poll does not
        /// re-apply states.
        /// </summary>
        private void SetupButtonStates()
        {
            if(_allButtonsHidden)
            {
                return;
            }

            // A busy map hides the whole bar over 1.5 s. After that, _allButtonsHidden makes later
            // calls return at once until ShowAllButtons runs.
            if (MapController.myState == ControllerStates.Busy)
            {
                HideAllButtons(1.5f, false);
                return;
            }

            // A background transition counts as busy only when a LocationController instance
            // exists.
            bool newspaperTransition = LocationController.Instance != null ? LocationController.Instance.BackgroundTransition.inTransition : false;
            bool someoneIsBusy = TappableScript.ATappableIsPlaying || newspaperTransition || MapController.myState == ControllerStates.Busy;
            // Map and journal are disabled while anything is busy or while a postcard or newspaper
            // is not Closed; the pause button below depends only on the busy check.
            if (someoneIsBusy || PostcardController.myState != ControllerStates.Closed || NewspaperController.myState != ControllerStates.Closed)
            {
                if (_mapButton.ReturnState() != ButtonState.Disabled)
                {
                    _mapButton.SetToDisabled();
                }
                if (_journalButton.ReturnState() != ButtonState.Disabled)
                {
                    _journalButton.SetToDisabled();
                }
            }
            else
            {
                // Any state ordered after Closing in ControllerStates counts as open here and gets
                // the pressed look.
                if (MapController.myState > ControllerStates.Closing)
                {
                    if (_mapButton.ReturnState() != ButtonState.Pressed)
                    {
                        _mapButton.SetToPressed();
                    }
                }
                else
                {
                    if (_mapButton.ReturnState() != ButtonState.Enabled)
                    {
                        _mapButton.SetToEnabled();
                    }
                }

                if (JournalPresenter.myState > ControllerStates.Closing)
                {
                    if (_journalButton.ReturnState() != ButtonState.Pressed)
                    {
                        _journalButton.SetToPressed();
                    }
                }
                else
                {
                    if (_journalButton.ReturnState() != ButtonState.Enabled)
                    {
                        _journalButton.SetToEnabled();
                    }
                }
            }

            // Pause stays usable over a postcard or newspaper, unlike map and journal.
            if (someoneIsBusy)
            {
                if (_pauseButton.ReturnState() != ButtonState.Disabled)
                {
                    _pauseButton.SetToDisabled();
                }
            }
            else
            {
                if (PauseMenuScript.myState > ControllerStates.Closing)
                {
                    if (_pauseButton.ReturnState() != ButtonState.Pressed)
                    {
                        _pauseButton.SetToPressed();
                    }
                }
                else
                {
                    if (_pauseButton.ReturnState() != ButtonState.Enabled)
                    {
                        _pauseButton.SetToEnabled();
                    }
                }
            }
        }

        /// <summary>
        /// Gate for every press. It returns false while a field report or act title is showing or a
        /// tappable is playing, and for map and journal over a postcard or newspaper. While the map
        /// is busy or the background is in transition, only pause may fire, and only when the
        /// postcard is Busy.
        /// </summary>
        private bool CanControlButtonsFire(BaseButtonScript buttonFiring)
        {
            if (FieldReportController.Instance != null && FieldReportController.Instance.isActiveAndEnabled)
            {
                return false;
            }

            if (MapController.myState == ControllerStates.Busy)
            {
                // The only exception to a busy map is the pause button while the postcard is Busy.
                if (buttonFiring != _pauseButton || PostcardController.myState != ControllerStates.Busy)
                {
                    return false;
                }
            }

            if (TappableScript.ATappableIsPlaying)
            {
                return false;
            }

            if (ActTitleController.Instance != null && ActTitleController.Instance.isActiveAndEnabled)
            {
                return false;
            }

            // we can't open these up on the post card or newspaper
            if (buttonFiring == _mapButton || buttonFiring == _journalButton)
            {
                if (PostcardController.myState > ControllerStates.Closed)
                {
                    return false;
                }

                if (NewspaperController.myState > ControllerStates.Closed)
                {
                    return false;
                }
            }

            // you can't open the journal while the map is busy
            if (buttonFiring == _journalButton && MapController.myState == ControllerStates.Busy)
            {
                return false;
            }

            if (LocationController.Instance != null && LocationController.Instance.BackgroundTransition.inTransition == true)
            {
                if(buttonFiring != _pauseButton || PostcardController.myState != ControllerStates.Busy)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Toggles the journal, ignoring presses while the journal is in any state other than
        /// Closed or Open.
        /// </summary>
        private void HandleJournalButtonPressed()
        {
            if (JournalPresenter.myState != ControllerStates.Closed && JournalPresenter.myState != ControllerStates.Open)
            {
                return;
            }

            if (!CanControlButtonsFire(_journalButton))
            {
                return;
            }

            if (JournalPresenter.myState == ControllerStates.Closed)
            {
                // Only one open request may be pending at a time, because the three handlers share
                // timeOpenRequested.
                if (HasAnyButtonRequestedOpening())
                {
                    return;
                }

                // we are opening
                CloseCurrentOption();

                _journalButton.SetToPressed();

                JournalPresenter.myState = ControllerStates.OpeningRequested;
                timeOpenRequested = Time.time;
                // Waits until 1.5 s have passed or the map, pause menu and postcard are all
                // Closed. For example, with a request at t = 10 and the map closed by t = 10.4,
                // the journal state is entered. If the map is still open at t = 11.5, the request
                // is dropped.
                Singleton<AsyncUtil>.Instance.WaitFor(() => { return Time.time - timeOpenRequested > 1.5f || (MapController.myState == ControllerStates.Closed && PauseMenuScript.myState == ControllerStates.Closed && PostcardController.myState == ControllerStates.Closed);    }, 
                    () =>
                    {
                        // The elapsed check is repeated because the predicate returns true in both
                        // cases. Only a request still marked OpeningRequested is reset, so a state
                        // set meanwhile by another caller is left alone.
                        if (Time.time - timeOpenRequested > 1.5f)
                        {
                            if (JournalPresenter.myState == ControllerStates.OpeningRequested)
                            {
                                JournalPresenter.myState = ControllerStates.Closed;
                            }
                        }
                        else
                        {
                            Singleton<SceneDirector>.Instance.EnterJournalState(true);
                        }
                    });

            }
            else
            {
                // we are closing
                _journalButton.SetToEnabledVisualsOnly();
                // The button is reset only visually; the journal closes through the broadcast
                // CloseJournal event.
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.CloseJournal);
            }

            // 0 identifies the journal in LastClosedOption.
            SendOptionsEvents(0);
        }

        /// <summary>
        /// True while any of the three screens is in Opening or OpeningRequested.
        /// </summary>
        private bool HasAnyButtonRequestedOpening()
        {
            return MapController.myState == ControllerStates.Opening || JournalPresenter.myState == ControllerStates.Opening || PauseMenuScript.myState == ControllerStates.Opening ||
                     MapController.myState == ControllerStates.OpeningRequested || JournalPresenter.myState == ControllerStates.OpeningRequested || PauseMenuScript.myState == ControllerStates.OpeningRequested;
        }

        /// <summary>
        /// Toggles the map. Opening works like the journal's path and finishes by calling OpenMap
        /// with additional set.
        /// </summary>
        private void HandleMapButtonPressed()
        {
            // safety for trying to double it
            if (MapController.myState == ControllerStates.Closing || MapController.myState == ControllerStates.Opening || MapController.myState == ControllerStates.Busy)
            {
                return;
            }

            if (!CanControlButtonsFire(_mapButton))
            {
                return;
            }

            if (MapController.myState == ControllerStates.Closed)
            {
                if (HasAnyButtonRequestedOpening())
                {
                    return;
                }

                // we are opening the map
                CloseCurrentOption();

                _mapButton.SetToPressed();

                MapController.myState = ControllerStates.OpeningRequested;
                timeOpenRequested = Time.time;
                // Uses the same 1.5 s wait as the journal, here waiting for the journal, pause
                // menu and postcard to be Closed.
                Singleton<AsyncUtil>.Instance.WaitFor(() => { return Time.time - timeOpenRequested > 1.5f || (JournalPresenter.myState == ControllerStates.Closed && PauseMenuScript.myState == ControllerStates.Closed && PostcardController.myState == ControllerStates.Closed); }, 
                    () =>
                    {
                        if (Time.time - timeOpenRequested > 1.5f)
                        {
                            // if there was blocker
                            if (MapController.myState == ControllerStates.OpeningRequested)
                            {
                                MapController.myState = ControllerStates.Closed;
                            }
                        }
                        else
                        {
                            Singleton<DataModel>.Instance.OpenMap(additional: true);
                        }
                    });
            }
            else
            {
                // Reached in every map state that is not Closed and was not filtered above,
                // OpeningRequested included.
                _mapButton.SetToEnabled();
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.CloseMap);
            }

            SendOptionsEvents(1);    
        }

        /// <summary>
        /// If any of the three screens is past Closing, it records -1 and raises
        /// OnControlOptionOpen. Otherwise all are at or before Closing, so the else-if always
        /// holds: the pressed button's index is recorded and OnAllOptionsClosed is raised. The
        /// buttons are then refreshed.
        /// </summary>
        void SendOptionsEvents(int index)
        {
            if(JournalPresenter.myState > ControllerStates.Closing || MapController.myState > ControllerStates.Closing || PauseMenuScript.myState > ControllerStates.Closing)
            {
                this.LastClosedOption = -1;
                OnControlOptionOpen?.Invoke();
            }
            else if (JournalPresenter.myState <= ControllerStates.Closing || MapController.myState <= ControllerStates.Closing || PauseMenuScript.myState <= ControllerStates.Closing)
            {
                this.LastClosedOption = index;
                OnAllOptionsClosed?.Invoke();
            }

            SetupButtonStates();
        }

        /// <summary>
        /// Toggles the pause menu; it also handles the PauseResumePressed global event. Its wait
        /// below checks only the journal and map, not the postcard.
        /// </summary>
        private void HandlePauseButtonPressed()
        {
            if (PauseMenuScript.myState != ControllerStates.Open && PauseMenuScript.myState != ControllerStates.Closed)
            {
                return;
            }

            if (!CanControlButtonsFire(_pauseButton))
            {
                return;
            }

            if (PauseMenuScript.myState == ControllerStates.Closed)
            {
                if (HasAnyButtonRequestedOpening())
                {
                    return;
                }

                // we are opening
                CloseCurrentOption();

                _pauseButton.SetToPressed();
                PauseMenuScript.myState = ControllerStates.OpeningRequested;
                timeOpenRequested = Time.time;
                Singleton<AsyncUtil>.Instance.WaitFor(() => { return Time.time - timeOpenRequested > 1.5f || (JournalPresenter.myState == ControllerStates.Closed && MapController.myState == ControllerStates.Closed); },
                    () =>
                    {
                        // Timeout and reset work as in the journal handler.
                        if (Time.time - timeOpenRequested > 1.5f)
                        {
                            if (PauseMenuScript.myState == ControllerStates.OpeningRequested)
                            {
                                PauseMenuScript.myState = ControllerStates.Closed;
                            }
                        }
                        else
                        {
                            Singleton<SceneDirector>.Instance.EnterPauseState(true);
                        }
                    });
            }
            else
            {
                // we are closing
                _pauseButton.SetToEnabled();
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.ClosePauseMenu);
            }

            SendOptionsEvents(2);
        }

        /// <summary>
        /// Sends a close event for every screen that is not Closed, including screens
        /// mid-transition, and does not wait for them to finish closing.
        /// </summary>
        private void CloseCurrentOption()
        {
            if (JournalPresenter.myState != ControllerStates.Closed)
            {
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.CloseJournal);
            }

            if (MapController.myState != ControllerStates.Closed)
            {
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.CloseMap);
            }

            if (PauseMenuScript.myState != ControllerStates.Closed)
            {
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.ClosePauseMenu);
            }

        }
    }
}
