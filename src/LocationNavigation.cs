/*
 * Sets up navigation for the location screen. Awake registers its journal, map and pause buttons
 * with NavigationMain. The navigation list is rebuilt from the location's created tappables,
 * followed by those buttons, both when tappables are created and when every option menu closes.
 * Each tappable button also gets an entry in a parallel transform list: its highlighter's position
 * override, or null. The two lists therefore have to stay the same length. While isTransitioning
 * is set, rebuilds only clear the selection. LateUpdate plays a short scale bump on a selected
 * main button when directional input arrives.
 */
using Core.Arch;
using Core.Control.Controllers;
using Core.Control.Directors;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LocationNavigation : MonoBehaviour
{
    [SerializeField] private LocationController locationController;
    [SerializeField] private ControlButtonsPresenter controlButtonsPresenter;
    [SerializeField] private Button journalButton;
    /// <summary>
    /// Fetched in Awake; an alpha of 0 keeps ConfigureLocationNavigation from selecting an
    /// invisible journal button.
    /// </summary>
    private CanvasGroup journalButtonCanvas;
    [SerializeField] private Button mapButton;
    [SerializeField] private Button pauseButton;

    /// <summary>
    /// Non-null means a bump has already started during the current selection. The handle is
    /// cleared on deselection, not when the coroutine ends, so each button bumps at most once per
    /// selection.
    /// </summary>
    private Coroutine JournalAnimation;
    private Coroutine MapAnimation;
    private Coroutine PauseAnimation;
    /// <summary>
    /// Set and cleared through IsTransitioning and NotTransitioning; while true, both configure
    /// methods only clear the selection.
    /// </summary>
    private bool isTransitioning;

    private Player player;

    private void Awake()
    {
        // Published here so other navigation scripts, such as JournalNavigation in its OnEnable,
        // can read these buttons from NavigationMain.
        NavigationMain.Instance.JournalButton = journalButton;
        NavigationMain.Instance.MapButton = mapButton;
        NavigationMain.Instance.PauseButton = pauseButton;
        journalButtonCanvas = journalButton.GetComponent<CanvasGroup>();

        player = ReInput.players.GetPlayer(0); //Checks player zero input
    }


    private void OnEnable()
    {
        // Both events trigger a full rebuild; the option variant also restores selection to the
        // option that was closed last.
        locationController.OnTappablesCreated += ConfigureLocationNavigation;
        controlButtonsPresenter.OnAllOptionsClosed += ConfigureLocationNavigationOption;
        NavigationMain.Instance.locationNavigation = this;
        NavigationMain.Instance.controlButtonsPresenter = controlButtonsPresenter;
    }

    private void Update()
    {
        // If location screen currently selected object is null, then refresh nav
        if (Input.anyKey && EventSystem.current.currentSelectedGameObject == null &&
            SceneDirector.Instance.CurrentState.name == "LocationState")
        {
            ConfigureLocationNavigation();
        }
    }

    IEnumerator debugger()
    {
        while (true)
        {
            yield return new WaitForSeconds(.5f);
        }
    }

    private void OnDisable()
    {
        locationController.OnTappablesCreated -= ConfigureLocationNavigation;
        controlButtonsPresenter.OnAllOptionsClosed -= ConfigureLocationNavigationOption;
    }

    private bool IsGameObjectSelected(GameObject go) => EventSystem.current.currentSelectedGameObject == go;

    private void LateUpdate()
    {
        // Each button uses its own coroutine handle, so up to three bumps can be running at once.
        AnimateButtonOnce(ref JournalAnimation, IsGameObjectSelected(journalButton.gameObject),
            journalButton.transform, 0.01f);
        AnimateButtonOnce(ref MapAnimation, IsGameObjectSelected(mapButton.gameObject),
            mapButton.transform, 0.01f);
        AnimateButtonOnce(ref PauseAnimation, IsGameObjectSelected(pauseButton.gameObject),
            pauseButton.transform, 0.01f);
    }

    /// <summary>
    /// A bump starts only when the button is selected, no bump has started yet, and directional
    /// input is held on the same frame. Deselecting clears the handle without stopping a bump that
    /// is already running.
    /// </summary>
    private void AnimateButtonOnce(ref Coroutine co, bool condition, Transform transform, 
        float amountIncremented = 0.05f)
    {
        if (condition)
        {
            if (co == null && GetDirectionalInput())
            {
                co = StartCoroutine(BumpAnimation(transform, amountIncremented));
            }
        }
        else
        {
            co = null;
        }
    }

    /// <summary>
    /// Waits 0.1 s, then grows x and y scale over six steps and shrinks them over six more. With
    /// 0.01, the scale peaks 0.06 above its start and then returns to it; z is never touched.
    /// </summary>
    private IEnumerator BumpAnimation(Transform target, float amountIncremented = .05f)
    {
        var waitTime = 0.1f;
        var numSteps = 6; int i = 0;
        float timeBetweenSteps = 0.01f;

        yield return new WaitForSeconds(waitTime);
        
        var scaleInc = new Vector3(amountIncremented, amountIncremented, 0);

        while (i < numSteps)
        {
            target.localScale += scaleInc;
            yield return new WaitForSeconds(timeBetweenSteps);
            i++;
        }

        i = 0;
        while (i < numSteps)
        {
            target.localScale -= scaleInc;
            yield return new WaitForSeconds(timeBetweenSteps);
            i++;
        }

    }
    
    /// <summary>
    /// True when one of the four directions passes its ±0.1 deadzone and outweighs the other axis.
    /// For example, horizontal 0.3 with vertical 0.5 counts as up, not right.
    /// </summary>
    private bool GetDirectionalInput()
    {
        return GetUpInput() || GetDownInput() || GetLeftInput() || GetRightInput();
    }

    private bool GetUpInput(float deadzone = 0.1f)
    {
        // atleast greater than up deadzone and more vertical than horizontal
        return player.GetAxisRaw("UIVertical") > deadzone //atleast greater than up deadzone  
               && Mathf.Abs(player.GetAxisRaw("UIVertical")) > Mathf.Abs(player.GetAxisRaw("UIHorizontal"));
    }

    private bool GetDownInput(float deadzone = -0.1f)
    {
        // atleast less than down deadzone and more vertical than horizontal
        return player.GetAxisRaw("UIVertical") < deadzone //atleast less than down deadzone 
               && Mathf.Abs(player.GetAxisRaw("UIVertical")) > Mathf.Abs(player.GetAxisRaw("UIHorizontal"));
    }

    private bool GetRightInput(float deadzone = 0.1f)
    {
        // atleast greater than right deadzone and more horizontal than vertical
        return player.GetAxisRaw("UIHorizontal") > deadzone
               && Mathf.Abs(player.GetAxisRaw("UIHorizontal")) > Mathf.Abs(player.GetAxisRaw("UIVertical"));
    }

    private bool GetLeftInput(float deadzone = -0.1f)
    {
        // atleast less than left deadzone and more horizontal than vertical
        return player.GetAxisRaw("UIHorizontal") < deadzone //atleast less than left deadzone 
               && Mathf.Abs(player.GetAxisRaw("UIHorizontal")) > Mathf.Abs(player.GetAxisRaw("UIVertical"));
    }

    /// <summary>
    /// Maps 0 to the journal button, 1 to the map button and 2 to the pause button; any other value
    /// falls back to the journal button.
    /// </summary>
    GameObject GetLastClosedOption(int i)
    {
        if (i == 0) return journalButton.gameObject;
        if (i == 1) return mapButton.gameObject;
        if (i == 2) return pauseButton.gameObject;
        return journalButton.gameObject;
    }

    // Configures the navigation once all option menus have been closed
    // and selects the button of the option that was closed last
    private void ConfigureLocationNavigationOption()
    {

        if (isTransitioning)
        {
            EventSystem.current.SetSelectedGameObject(null);
            return;
        }
        
        // In NewspaperState nothing is rebuilt, so the existing navigation and selection stay as
        // they are.
        if (SceneDirector.Instance.CurrentState.name == "NewspaperState") return;
        
        
        // Replaced on every rebuild; it holds only the enabled tappable buttons, in creation
        // order.
        currentTappables = new List<Button>();
        
        List<Button> buttonsToConfig = new List<Button>();

        List<Transform> transformsToLineUp = new List<Transform>();

        foreach (var t in locationController.CreatedTappables)
        {
            // Tappables that were destroyed are skipped.
            if (t == null) continue;
            
            Button tap = t.GetComponentInChildren<Button>();
            if (tap != null && tap.enabled)
            {
                buttonsToConfig.Add(tap);
                currentTappables.Add(tap);
                
                // Every button added above gets exactly one transform entry here, either the
                // position override or null, so both lists keep matching indices.
                HighlighterConfig highlighterConfig = tap.gameObject.GetComponent<HighlighterConfig>();

                if (highlighterConfig != null)
                {
                    GameObject pOverride = highlighterConfig.PositionOverrideObject;
                    if (pOverride != null)
                    {
                        transformsToLineUp.Add(pOverride.transform);
                    }
                    else
                    {
                        transformsToLineUp.Add(null);
                    }
                }
                else
                {
                    transformsToLineUp.Add(null);
                }

            }
        }

        buttonsToConfig.Add(journalButton);
        if (mapButton.enabled) buttonsToConfig.Add(mapButton);
        buttonsToConfig.Add(pauseButton);

        transformsToLineUp.Add(null);
        // These entries mirror the three main buttons, including the enabled check on the map
        // button, so the two lists stay the same length.
        if (mapButton.enabled) transformsToLineUp.Add(null);
        transformsToLineUp.Add(null);

        NavigationMain.Instance.ConfigurePageNavigation(ref buttonsToConfig, transformsToLineUp);
        // Selection returns to whichever option button was reported closed last by
        // ControlButtonsPresenter.
        EventSystem.current.SetSelectedGameObject(GetLastClosedOption(controlButtonsPresenter.LastClosedOption));
    }
    


    /// <summary>
    /// Unlike the option variant, this always includes the map button, runs in any scene state, and
    /// selects the first list entry.
    /// </summary>
    public void ConfigureLocationNavigation()
    {

        if (isTransitioning)
        {
            EventSystem.current.SetSelectedGameObject(null);
            return;
        }
        
        currentTappables = new List<Button>();

        List<Button> buttonsToConfig = new List<Button>();

        List<Transform> transformsToLineUp = new List<Transform>();

        foreach (var t in locationController.CreatedTappables)
        {
            if (t == null) continue;

            Button tap = t.GetComponentInChildren<Button>();
            if (tap != null && tap.enabled)
            {
                buttonsToConfig.Add(tap);
                currentTappables.Add(tap);
                
                HighlighterConfig highlighterConfig = tap.gameObject.GetComponent<HighlighterConfig>();

                if (highlighterConfig != null)
                {
                    GameObject pOverride = highlighterConfig.PositionOverrideObject;
                    if (pOverride != null)
                    {
                        transformsToLineUp.Add(pOverride.transform);
                    }
                    else
                    {
                        transformsToLineUp.Add(null);
                    }
                }
                else
                {
                    transformsToLineUp.Add(null);
                }        
            }
        }

        buttonsToConfig.Add(journalButton);
        buttonsToConfig.Add(mapButton);
        buttonsToConfig.Add(pauseButton);
        
        transformsToLineUp.Add(null);
        transformsToLineUp.Add(null);
        transformsToLineUp.Add(null);
        
        NavigationMain.Instance.ConfigurePageNavigation(ref buttonsToConfig, transformsToLineUp);

        // Reads the list after the by-reference call. With no enabled tappables, the first entry
        // is the journal button; if that button is fully transparent, selection is cleared
        // instead.
        var startingPoint = buttonsToConfig[0].gameObject;
        if (journalButtonCanvas.alpha == 0 && buttonsToConfig[0] == journalButton)
        {
            startingPoint = null;
        }
        EventSystem.current.SetSelectedGameObject(startingPoint);
    }

    /// <summary>
    /// Called from outside to pause navigation rebuilds; NotTransitioning resumes them.
    /// </summary>
    public void IsTransitioning()
    {
        isTransitioning = true;
    }

    public void NotTransitioning()
    {
        isTransitioning = false;
    }

    /// <summary>
    /// Starts empty and is replaced with a fresh list by each configure method.
    /// </summary>
    List<Button> currentTappables = new List<Button>();
    List<Coroutine> coroutines = new List<Coroutine>();
}
