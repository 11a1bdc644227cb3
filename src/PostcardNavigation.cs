/*
 * Drives controller and keyboard focus on the postcard screen. It tracks which of four areas has
 * focus (stamp carousel, scroll view, continue button or menu buttons) and turns Rewired UI axis
 * and submit input into focus moves, manual scrolling and stamp actions in LateUpdate. Events from
 * the postcard controller, scroll rect, stamp carousel and control buttons presenter move focus
 * and switch the postcardReady gate on or off. After handling input for the current area,
 * LateUpdate checks the tracked area against the EventSystem selection and the scroll position,
 * then plays a scale bump on the focused element. OnEnable subscribes through the presenter that
 * Awake looks up.
 */
using System.Collections;
using Core.Arch;
using Core.Control.Controllers;
using Core.Objects.Scripts;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PostcardNavigation : MonoBehaviour
{
    /// <summary>
    /// Scene references wired in the inspector; SelectPostcardArea selects the button fields, while
    /// continueGO is checked for activeSelf and selection.
    /// </summary>
    [SerializeField] private StampCarousel stampCarousel;
    [SerializeField] private PostcardController postcardController;
    [SerializeField] private GameObject continueGO;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button stampCarButton;
    [SerializeField] private Button scrollViewButton;
    [SerializeField] private PostcardScrollRect postcardScrollRect;
    [SerializeField] private RectTransform content;
    
    /// <summary>
    /// Found by object name in Awake rather than assigned in the inspector, because OnEnable needs
    /// it before any input is read.
    /// </summary>
    private ControlButtonsPresenter controlButtonsPresenter;
    private LocationNavigation locationNavigation;
    private Button journalButton;
    private CanvasGroup journalButtonCanvas;
    private Button mapButton;
    private Button pauseButton;

    /// <summary>
    /// Gate for all of LateUpdate. It is set by PostcardOpen and ConfigureAfterAllOptionsClose, and
    /// cleared on disable, when the postcard finishes closing, or when a control option opens.
    /// </summary>
    private bool postcardReady;
    /// <summary>
    /// Logical focus area. It can drift from the EventSystem's real selection, for example after a
    /// pointer click, and LateUpdate corrects it every frame.
    /// </summary>
    private SelectablePostcardArea currentSelectedPostcardArea;
    private Player player;

    /// <summary>
    /// Per-direction latches so a held direction fires a focus move only once. They are cleared
    /// only when the matching raw axis reads exactly zero.
    /// </summary>
    private bool upInputPressed;
    private bool downInputPressed;
    private bool rightInputPressed;
    private bool leftInputPressed;

    /// <summary>
    /// Bump coroutine handles. A non-null handle means a bump was already started during the
    /// current focus, even after the coroutine has finished.
    /// </summary>
    private Coroutine ScrollContentAnimationCo;
    private Coroutine StampAnimationCo;
    
    private void Awake()
    {
        // The three menu buttons belong to the shared NavigationMain singleton, not to this
        // prefab.
        journalButton = Singleton<NavigationMain>.Instance.JournalButton;    
        mapButton = Singleton<NavigationMain>.Instance.MapButton;    
        pauseButton = Singleton<NavigationMain>.Instance.PauseButton;    
        
        journalButtonCanvas = journalButton.GetComponent<CanvasGroup>();
        // GameObject.Find returns null when no object of that name exists, so GetComponent would
        // then throw here.
        controlButtonsPresenter = GameObject.Find("ControlButtons").GetComponent<ControlButtonsPresenter>();

        // All input is read from Rewired player 0.
        player = ReInput.players.GetPlayer(0);
    }

    private void OnEnable()
    {
        // OnPostcardCloseComplete has two handlers: one closes the input gate and the other hands
        // navigation back to the location. OnDisable removes each subscription made here.
        postcardController.OnContinueButtonActive += SwitchSelectionToContinue;
        postcardController.OnPostcardOpenComplete += PostcardOpen;
        postcardController.OnPostcardCloseComplete += SetPostcardNotReady;    
        postcardController.OnPostcardCloseComplete += ConfigureLocationOnPostcardClose;
        
        controlButtonsPresenter.OnControlOptionOpen += SetPostcardNotReady;
        
        postcardScrollRect.OnPostcardScrolled += SwitchSelectionToScrollView;
        
        stampCarousel.OnStampCarouselInteracted += SwitchSelectionToStampCarousel;
        
        controlButtonsPresenter.OnAllOptionsClosed += ConfigureAfterAllOptionsClose;
        
        // Looked up again on every enable, not cached in Awake.
        locationNavigation = GameObject.Find("LocationNavigator").GetComponent<LocationNavigation>();
        
        // Input stays ignored until the postcard reports that it has opened. The stamp carousel is
        // the default area until then.
        postcardReady = false;
        currentSelectedPostcardArea = SelectablePostcardArea.StampCar;

        // The menu buttons get no neighbours here, so movement between them and back into the
        // postcard is done by hand in LateUpdate.
        Singleton<NavigationMain>.Instance.ConfigureNavigation(ref journalButton, null, null, null, null, Navigation.Mode.Explicit);
        Singleton<NavigationMain>.Instance.ConfigureNavigation(ref mapButton, null, null, null, null, Navigation.Mode.Explicit);
        Singleton<NavigationMain>.Instance.ConfigureNavigation(ref pauseButton, null, null, null, null, Navigation.Mode.Explicit);
    }

    private void OnDisable()
    {
        postcardController.OnContinueButtonActive -= SwitchSelectionToContinue;
        postcardController.OnPostcardOpenComplete -= PostcardOpen;
        postcardController.OnPostcardCloseComplete -= SetPostcardNotReady;
        postcardController.OnPostcardCloseComplete -= ConfigureLocationOnPostcardClose;

        controlButtonsPresenter.OnControlOptionOpen -= SetPostcardNotReady;
        
        postcardScrollRect.OnPostcardScrolled -= SwitchSelectionToScrollView;
        
        stampCarousel.OnStampCarouselInteracted -= SwitchSelectionToStampCarousel;
        
        controlButtonsPresenter.OnAllOptionsClosed -= ConfigureAfterAllOptionsClose;
        
        postcardReady = false;
    }

    /// <summary>
    /// Logs the tracked area and the EventSystem selection once a second, forever, until the
    /// coroutine is stopped.
    /// </summary>
    IEnumerator DebugCurrentSel()
    {
        while (true)
        {
            Debug.Log("Currently selected postcard area: " + currentSelectedPostcardArea);
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                Debug.Log("Currently selected gameobject: null");
            }
            else
            {
                Debug.Log("Currently selected gameobject: " + EventSystem.current.currentSelectedGameObject.name);
            }
                
            yield return new WaitForSeconds(1f);
        }
    }
    
    /// <summary>
    /// Restores the menu button setup that OnEnable applied and reopens the input gate after the
    /// last control option closes.
    /// </summary>
    private void ConfigureAfterAllOptionsClose()
    {
        Singleton<NavigationMain>.Instance.ConfigureNavigation(ref journalButton, null, null, null, null, Navigation.Mode.Explicit);
        Singleton<NavigationMain>.Instance.ConfigureNavigation(ref mapButton, null, null, null, null, Navigation.Mode.Explicit);
        Singleton<NavigationMain>.Instance.ConfigureNavigation(ref pauseButton, null, null, null, null, Navigation.Mode.Explicit);

        SetPostcardReady();
    }
    
    private void SwitchSelectionToContinue()
    {
        SelectPostcardArea(SelectablePostcardArea.Continue);
    }

    private void SwitchSelectionToScrollView()
    {
        SelectPostcardArea(SelectablePostcardArea.ScrollView);
    }

    private void SwitchSelectionToStampCarousel()
    {
        SelectPostcardArea(SelectablePostcardArea.StampCar);
    }

    /// <summary>
    /// When the text already fits or is scrolled to the end (IsAtEnd at its 0.1 default), focus
    /// starts on the stamp carousel. Otherwise it starts on the scroll view so the reader scrolls
    /// first.
    /// </summary>
    private void PostcardOpen()
    {
        if (postcardScrollRect.IsAtEnd())
        {
            SelectPostcardArea(SelectablePostcardArea.StampCar);
        }
        else
        {
            SelectPostcardArea(SelectablePostcardArea.ScrollView);
        }
        SetPostcardReady();
    }

    private void SetPostcardReady()
    {
        postcardReady = true;
    }
    
    private void SetPostcardNotReady()
    {
        postcardReady = false;
    }

    private void ConfigureLocationOnPostcardClose()
    {
        locationNavigation.ConfigureLocationNavigation();
    }
    
    private void SetSelectedGameObject(GameObject go)
    {
        EventSystem.current.SetSelectedGameObject(go);
    }

    private GameObject GetSelectedGameObject()
    {
        return EventSystem.current.currentSelectedGameObject;
    }

    /// <summary>
    /// If nothing is selected and go is null, this also returns true.
    /// </summary>
    private bool IsGameObjectSelected(GameObject go)
    {
        return go == GetSelectedGameObject();
    }
    
    private bool IsPostcardAreaSelected(SelectablePostcardArea selArea)
    {
        return currentSelectedPostcardArea == selArea;
    }
    
    /// <summary>
    /// Moves the EventSystem selection and the tracked area together. MenuButtons always lands on
    /// the journal button, even one that cannot be interacted with; LateUpdate then sends such
    /// focus back to the scroll view.
    /// </summary>
    private void SelectPostcardArea(SelectablePostcardArea newSel)
    {
        if (newSel == SelectablePostcardArea.MenuButtons)
        {
            SetSelectedGameObject(journalButton.gameObject);
            currentSelectedPostcardArea = newSel;
        }
        else if (newSel == SelectablePostcardArea.ScrollView)
        {
            SetSelectedGameObject(scrollViewButton.gameObject);
            currentSelectedPostcardArea = newSel;
        }
        else if (newSel == SelectablePostcardArea.Continue)
        {
            SetSelectedGameObject(continueButton.gameObject);
            currentSelectedPostcardArea = newSel;
        }
        else if (newSel == SelectablePostcardArea.StampCar)
        {
            SetSelectedGameObject(stampCarButton.gameObject);
            currentSelectedPostcardArea = newSel;
        }
    }

    /// <summary>
    /// Runs in four steps: per-area input, then correcting the tracked area from the real
    /// selection, then scroll-position rules, then the bump animations. Only one direction can win
    /// in a frame, because each Get*Input call requires its axis to outweigh the other.
    /// </summary>
    private void LateUpdate()
    {
        if (!postcardReady)
        {
            return;
        }
        
        // On the stamp carousel, up and down step through stamps once per push, and right moves
        // focus to the scroll view.
        if (IsPostcardAreaSelected(SelectablePostcardArea.StampCar))
        {
            if (GetUpInput())
            {
                if (!upInputPressed)
                {
                    stampCarousel.Prev();
                }
                upInputPressed = true;
            }
            else if (GetDownInput())
            {
                if (!downInputPressed)
                {
                    stampCarousel.Next();
                }
                downInputPressed = true;
            }
            else if (GetRightInput())
            {
                if (!rightInputPressed)
                {
                    SelectPostcardArea(SelectablePostcardArea.ScrollView);
                }
                rightInputPressed = true;
            }
            else if (player.GetButtonDown("UISubmit"))
            {
                stampCarousel.RequestOnStampPressed();
            }

            // Releasing needs an exact zero. A stick resting at 0.05 is below the 0.1 deadzone, so
            // it does not count as up, but it is not zero either, so upInputPressed stays set and
            // the next push is ignored.
            if (player.GetAxisRaw("UIVertical") == 0)
            {
                upInputPressed = false;
                downInputPressed = false;
            }
            
            if (player.GetAxisRaw("UIHorizontal") == 0)
            {
                rightInputPressed = false;
                leftInputPressed = false;
            }
        }
        else if (IsPostcardAreaSelected(SelectablePostcardArea.ScrollView))
        {
            // Scrolling is not latched: it moves content by ScrollSpeed world units every frame
            // the direction is held, so the speed depends on frame rate (about 630 units a second
            // at 60 fps). ClearAutoScroll stops a running auto-scroll from pulling the content
            // back.
            if (GetUpInput())
            {
                content.position =
                    new Vector2(content.position.x, content.position.y - ScrollSpeed);
                postcardScrollRect.ClearAutoScroll();
            }
            else if (GetDownInput())
            {
                // Pressing down at the end moves focus to Continue only when Continue is shown.
                // Otherwise it keeps pushing the content, and the ScrollRect's own movement
                // handling decides where it ends up.
                if (postcardScrollRect.IsAtEnd())
                {
                    if (continueGO.activeSelf)
                    {
                        SelectPostcardArea(SelectablePostcardArea.Continue);
                    }
                    else
                    {
                        content.position =
                            new Vector2(content.position.x, content.position.y + ScrollSpeed);
                        postcardScrollRect.ClearAutoScroll();
                    }
                }
                else
                {
                    content.position =
                        new Vector2(content.position.x, content.position.y + ScrollSpeed);
                    postcardScrollRect.ClearAutoScroll();
                }
            }
            else if (GetRightInput())
            {
                // Right goes to the menu only while the journal button's CanvasGroup is not fully
                // transparent.
                if (IsMenuButtonsVisible() && !rightInputPressed)
                {
                    SelectPostcardArea(SelectablePostcardArea.MenuButtons);
                }
                rightInputPressed = true;
            }
            else if (GetLeftInput())
            {
                // Left reaches the stamp carousel only with Continue hidden and the scroll within
                // 15 units of the end. The latch is set only inside this branch, so a left push
                // that fails the test does not block a later one.
                if (!continueGO.activeSelf && postcardScrollRect.IsAtEnd(15f))
                {
                    if (!leftInputPressed)
                    {
                        SelectPostcardArea(SelectablePostcardArea.StampCar);
                    }
                    leftInputPressed = true;
                }
            }
            else if (player.GetButtonDown("UISubmit"))
            {
                // Submit in the scroll view asks the postcard controller to choose the current
                // stamp.
                postcardController.RequestChoosecurrentStamp();
            }
            
            if (player.GetAxisRaw("UIVertical") == 0)
            {
                upInputPressed = false;
                downInputPressed = false;
            }
            
            if (player.GetAxisRaw("UIHorizontal") == 0)
            {
                rightInputPressed = false;
                leftInputPressed = false;
            }
        }
        else if (IsPostcardAreaSelected(SelectablePostcardArea.Continue))
        {
            // Keeps the EventSystem selection on Continue while this area is tracked.
            if (!IsGameObjectSelected(continueGO))
            {
                SelectPostcardArea(SelectablePostcardArea.Continue);
            }
            
            // From Continue, up returns to the scroll view and right goes to the menu buttons.
            // Down and left do nothing.
            if (GetUpInput())
            {
                if (!upInputPressed)
                {
                    SelectPostcardArea(SelectablePostcardArea.ScrollView);
                }
                upInputPressed = true;
            }
            else if (GetRightInput())
            {
                if (IsMenuButtonsVisible() && !rightInputPressed)
                {
                    SelectPostcardArea(SelectablePostcardArea.MenuButtons);
                }

                rightInputPressed = true;
            }

            if (player.GetAxisRaw("UIVertical") == 0)
            {
                upInputPressed = false;
                downInputPressed = false;
            }
            
            if (player.GetAxisRaw("UIHorizontal") == 0)
            {
                rightInputPressed = false;
                leftInputPressed = false;
            }
        }
        else if (IsPostcardAreaSelected(SelectablePostcardArea.MenuButtons))
        {
            // Within the menu, the currently selected button decides how left and right move. A
            // move skips a button that cannot be interacted with, or does not happen at all.
            if (IsGameObjectSelected(journalButton.gameObject))
            {
                if (GetLeftInput())
                {
                    if (!leftInputPressed)
                    {
                        SelectPostcardArea(SelectablePostcardArea.ScrollView);
                    }
                    leftInputPressed = true;
                }
                else if (GetDownInput())
                {
                    if (!downInputPressed)
                    {
                        SelectPostcardArea(SelectablePostcardArea.ScrollView);
                    }
                    downInputPressed = true;

                }
                else if (GetRightInput())
                {
                    if (!rightInputPressed)
                    {
                        // Right from the journal button tries the map first and then pause. If
                        // neither can be interacted with, focus stays, but the latch is still set.
                        if (mapButton.IsInteractable())
                        {
                            SetSelectedGameObject(mapButton.gameObject);
                        }
                        else if(pauseButton.IsInteractable())
                        {
                            SetSelectedGameObject(pauseButton.gameObject);
                        }
                    }
                    rightInputPressed = true;
                }
            }
            else if(IsGameObjectSelected(mapButton.gameObject))
            {
                if (GetLeftInput())
                {
                    if (!leftInputPressed && journalButton.IsInteractable())
                    {
                        SetSelectedGameObject(journalButton.gameObject);
                    }
                    leftInputPressed = true;
                }
                else if (GetRightInput())
                {
                    if (!rightInputPressed && pauseButton.IsInteractable())
                    {
                        SetSelectedGameObject(pauseButton.gameObject);
                    }
                    rightInputPressed = true;
                }
            }
            else if(IsGameObjectSelected(pauseButton.gameObject))
            {
                if (GetLeftInput())
                {
                    if (!leftInputPressed)
                    {
                        if (mapButton.IsInteractable())
                        {
                            SetSelectedGameObject(mapButton.gameObject);
                        }
                        else if(journalButton.IsInteractable())
                        {
                            SetSelectedGameObject(journalButton.gameObject);
                        }
                    }

                    leftInputPressed = true;
                }
            }

            // Down returns to the scroll view from any menu button. When the journal button
            // already handled down above, the latch is already set, so this does not run a second
            // time in the same frame.
            if (GetDownInput())
            {
                if (!downInputPressed)
                {
                    SelectPostcardArea(SelectablePostcardArea.ScrollView);
                }
                downInputPressed = true;
            }

            
            if (player.GetAxisRaw("UIVertical") == 0)
            {
                upInputPressed = false;
                downInputPressed = false;
            }
            
            if (player.GetAxisRaw("UIHorizontal") == 0)
            {
                rightInputPressed = false;
                leftInputPressed = false;
            }
        }
        
        // Corrects the tracked area from the real selection, for example when Continue was picked
        // by pointer or by another script.
        if (IsGameObjectSelected(continueGO))
        {
            SelectPostcardArea(SelectablePostcardArea.Continue);
        }
        
        // Selecting any menu button by other means switches the tracked area to MenuButtons
        // without changing the selection.
        if (IsGameObjectSelected(journalButton.gameObject) ||
            IsGameObjectSelected(mapButton.gameObject) ||
            IsGameObjectSelected(pauseButton.gameObject))
        {
            currentSelectedPostcardArea = SelectablePostcardArea.MenuButtons;
        }

        // A menu button that cannot be interacted with cannot keep focus, so focus falls back to
        // the scroll view.
        if (IsGameObjectSelected(journalButton.gameObject) && !journalButton.IsInteractable())
        {
            SelectPostcardArea(SelectablePostcardArea.ScrollView);
        }
        
        if (IsGameObjectSelected(mapButton.gameObject) && !mapButton.IsInteractable())
        {
            SelectPostcardArea(SelectablePostcardArea.ScrollView);
        }
        
        if (IsGameObjectSelected(pauseButton.gameObject) && !pauseButton.IsInteractable())
        {
            SelectPostcardArea(SelectablePostcardArea.ScrollView);
        }

        // The stamp carousel stays focused only within 15 units of the end. A running navigation
        // auto-scroll is excepted so focus does not bounce away while the content is still moving
        // toward the end.
        if (IsPostcardAreaSelected(SelectablePostcardArea.StampCar))
        {
            if (!postcardScrollRect.IsAtEnd(15f) && !postcardScrollRect.navAutoScrolling)
            {
                SelectPostcardArea(SelectablePostcardArea.ScrollView);
            }
        }

        // Continue has the same 15-unit rule but no auto-scroll exception.
        if (IsPostcardAreaSelected(SelectablePostcardArea.Continue))
        {
            if (!postcardScrollRect.IsAtEnd(15f))
            {
                SelectPostcardArea(SelectablePostcardArea.ScrollView);
            }
        }

        // ScrollView and Continue share the content bump, so moving between them does not reset
        // its handle.
        AnimateButtonOnce(ref ScrollContentAnimationCo,
            IsPostcardAreaSelected(SelectablePostcardArea.ScrollView) ||
            IsPostcardAreaSelected(SelectablePostcardArea.Continue), content);

        AnimateButtonOnce(ref StampAnimationCo, IsPostcardAreaSelected(SelectablePostcardArea.StampCar), stampCarousel.transform);
    }

    /// <summary>
    /// Starts one bump on the first frame with directional input while the condition holds. The
    /// handle stays non-null after the coroutine ends, so there is no repeat until focus leaves and
    /// the handle is set back to null. Setting it to null does not stop a bump that is still
    /// running.
    /// </summary>
    private void AnimateButtonOnce(ref Coroutine co, bool condition, Transform transform)
    {
        if (condition)
        {
            // if we don't have a running routine and we're pressing something
            if (co == null && GetDirectionalInput())
            {
                co = StartCoroutine(BumpAnimation(transform));
            }
        }
        else
        {
            co = null;
        }
    }

    /// <summary>
    /// Waits 0.1 s, then grows x and y scale by 0.005 six times (0.03 in total) and shrinks them
    /// back by the same steps, so the scale ends where it started. The z scale is untouched because
    /// scaleInc.z is 0.
    /// </summary>
    private IEnumerator BumpAnimation(Transform target)
    {
        float waitStart = 0.1f;
        yield return new WaitForSeconds(waitStart);
        
        int numSteps = 6;
        float timeBetweenSteps = 0.01f;
        float amountIncremented = 0.005f;
        Vector3 scaleInc = new Vector3(amountIncremented, amountIncremented);
        
        for (int i = 0; i < numSteps; ++i)
        {
            target.localScale += scaleInc;
            yield return new WaitForSeconds(timeBetweenSteps);
        }
        for (int i = 0; i < numSteps; ++i)
        {
            target.localScale -= scaleInc;
            yield return new WaitForSeconds(timeBetweenSteps);
        }
    }

    private bool GetDirectionalInput()
    {
        // True for any single dominant direction past its deadzone. The bump uses this to start on
        // a push.
        return GetUpInput() || GetDownInput() || GetLeftInput() || GetRightInput();
    }
    
    /// <summary>
    /// Each direction needs its axis past the deadzone and larger in size than the other axis. On
    /// an exact diagonal, such as 0.5 and 0.5, no direction is reported. Down and left use negative
    /// deadzones.
    /// </summary>
    private bool GetUpInput(float deadzone = 0.1f)
    {
        return player.GetAxisRaw("UIVertical") > deadzone && Mathf.Abs(player.GetAxisRaw("UIVertical")) > Mathf.Abs(player.GetAxisRaw("UIHorizontal"));
    }
    private bool GetDownInput(float deadzone = -0.1f)
    {
        return player.GetAxisRaw("UIVertical") < deadzone && Mathf.Abs(player.GetAxisRaw("UIVertical")) > Mathf.Abs(player.GetAxisRaw("UIHorizontal"));
    }
    private bool GetRightInput(float deadzone = 0.1f)
    {
        return player.GetAxisRaw("UIHorizontal") > deadzone && Mathf.Abs(player.GetAxisRaw("UIHorizontal")) > Mathf.Abs(player.GetAxisRaw("UIVertical"));
    }
    private bool GetLeftInput(float deadzone = -0.1f)
    {
        return player.GetAxisRaw("UIHorizontal") < deadzone && Mathf.Abs(player.GetAxisRaw("UIHorizontal")) > Mathf.Abs(player.GetAxisRaw("UIVertical"));
    }

    /// <summary>
    /// Treats the menu as visible whenever the journal button's canvas alpha is not exactly zero.
    /// </summary>
    private bool IsMenuButtonsVisible()
    {
        return journalButtonCanvas.alpha != 0;
    }

    private enum SelectablePostcardArea
    {
        MenuButtons,
        ScrollView,
        Continue,
        StampCar
    }

    /// <summary>
    /// World units moved per frame while up or down is held in the scroll view.
    /// </summary>
    private float ScrollSpeed = 10.5f;
}
