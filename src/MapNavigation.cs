/*
 * Builds explicit controller navigation for the map screen and gives the selected route button a
 * small scale bump when a direction is pressed. Each time the map controller reports a state
 * change, ConfigureMapNavigation collects one button per potential route line, picks the initial
 * selection, appends the three shared control buttons, and hands that list with matching position
 * overrides to NavigationMain. The same route buttons are kept in currTappableButtons, which
 * LateUpdate scans every frame to start the bump coroutine on whichever one the EventSystem has
 * selected. The shared buttons and the Rewired player are fetched in OnEnable, so NavigationMain
 * must be ready before this component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Arch;
using Core.Control.Controllers;
using Core.Objects.Scripts;
using DG.Tweening;
using Rewired;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Navigation = UnityEngine.UI.Navigation;

public class MapNavigation : MonoBehaviour
{
    [SerializeField] private MapController mapController;
    [SerializeField] private RectTransform mapContent;
    [SerializeField] private Button scrollUp;
    [SerializeField] private Button scrollDown;
    [SerializeField] private MapScrollScript mapScrollScript;

    private Button journalButton, mapButton, pauseButton, dummyJournalButton, dummyMapButton, dummyPauseButton, dummyScrollUpButton, dummyScrollDownButton;

    /// <summary>
    /// Route buttons from the most recent ConfigureMapNavigation call; LateUpdate drops entries
    /// whose objects have been destroyed.
    /// </summary>
    private List<Button> currTappableButtons = new List<Button>();
    private List<Coroutine> coroutines = new List<Coroutine>();
    private List<LineScript> routes = new List<LineScript>();
    private Player player;
    /// <summary>
    /// Handle of the running or last started bump; AnimateButtonOnce starts a new one only while
    /// this is null.
    /// </summary>
    private Coroutine bumpAnimation;
    /// <summary>
    /// Button the selection rested on during the previous LateUpdate pass, used to notice when the
    /// selection moves.
    /// </summary>
    private Button bumpedButton;

    private void OnEnable()
    {
        
        journalButton = Singleton<NavigationMain>.Instance.JournalButton;
        mapButton = Singleton<NavigationMain>.Instance.MapButton;
        pauseButton = Singleton<NavigationMain>.Instance.PauseButton;
        player = ReInput.players.GetPlayer(0);
        
        // Subscribed here and removed in OnDisable, so navigation is rebuilt only while this
        // component is active.
        mapController.OnMapStateUpdated += ConfigureMapNavigation;
    }

    private void OnDisable()
    {
        mapController.OnMapStateUpdated -= ConfigureMapNavigation;
    }

    private void LateUpdate()
    {
        int i = currTappableButtons.Count;
        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        while(--i >= 0)
        {
            Button button = currTappableButtons[i];

            //in case button is just removed, dont animate
            if (button == null)
            {
                currTappableButtons.RemoveAt(i);
                continue;
            }
            
            if (IsGameObjectSelected(button.gameObject))
            {
                // The handle is kept across frames and cleared when the selection leaves the
                // button, so a held direction bumps it once.
                if (bumpedButton != button) bumpAnimation = null;
                bumpedButton = button;
                // An increment of 0.0005 over six steps grows the scale by 0.003 before it shrinks
                // back.
                AnimateButtonOnce(ref bumpAnimation, true, button.transform, 0.0005f);
            }
            else if (bumpedButton == button)
            {
                bumpedButton = null;
            }
        }
    }
    
    /// <summary>
    /// Starts a bump only when the condition holds, no handle is stored and a direction is held
    /// this frame; a false condition clears the handle. The handle is not cleared when the
    /// coroutine ends, so the caller must reset it to allow another bump.
    /// </summary>
    private void AnimateButtonOnce(ref Coroutine co, bool condition, Transform transform, float amountIncremented = .05f)
    {
        if (condition)
        {
            if (co == null && GetAnyDirectionalInput())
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
    /// Waits 0.1 s, then adds the increment to x and y scale six times and subtracts it six times,
    /// 0.01 s apart, so the scale ends where it began if nothing else changed it. Example: with
    /// 0.0005 a scale of 1 peaks at 1.003.
    /// </summary>
    private IEnumerator BumpAnimation(Transform target, float amountIncremented = .05f)
    {
        float startWait = 0.1f;
        int numSteps = 6;
        float timeBetweenSteps = 0.01f;

        yield return new WaitForSeconds(startWait);

        Vector3 scaleInc = new Vector3(amountIncremented, amountIncremented, 0);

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
    
    /// <summary>
    /// Each direction check needs its own axis strictly larger in magnitude than the other, so a
    /// diagonal with equal axes counts as no direction.
    /// </summary>
    private bool GetAnyDirectionalInput()
    {
        return GetUpInput() || GetDownInput() || GetLeftInput() || GetRightInput();
    }

    /// <summary>
    /// Up needs raw UIVertical above the deadzone and larger in magnitude than UIHorizontal;
    /// vertical 0.5 with horizontal 0.3 is up, while 0.5 with 0.6 is right.
    /// </summary>
    private bool GetUpInput(float deadzone = .1f)
    {
        return player.GetAxisRaw("UIVertical") > deadzone
               && Mathf.Abs(player.GetAxisRaw("UIVertical")) > Mathf.Abs(player.GetAxisRaw("UIHorizontal"));
    }

    /// <summary>
    /// The deadzone default is negative here, so the axis must fall below -0.1.
    /// </summary>
    private bool GetDownInput(float deadzone = -.1f)
    {
        return player.GetAxisRaw("UIVertical") < deadzone
               && Mathf.Abs(player.GetAxisRaw("UIVertical")) > Mathf.Abs(player.GetAxisRaw("UIHorizontal"));
    }

    private bool GetRightInput(float deadzone = .1f)
    {
        return player.GetAxisRaw("UIHorizontal") > deadzone
               && Mathf.Abs(player.GetAxisRaw("UIHorizontal")) > Mathf.Abs(player.GetAxisRaw("UIVertical"));
    }

    private bool GetLeftInput(float deadzone = -.1f)
    {
        return player.GetAxisRaw("UIHorizontal") < deadzone
               && Mathf.Abs(player.GetAxisRaw("UIHorizontal")) > Mathf.Abs(player.GetAxisRaw("UIVertical"));
    }
    
    private void SetSelectedGameObject(GameObject go)
    {
        EventSystem.current.SetSelectedGameObject(go);
    }
    
    private GameObject GetSelectedGameObject()
    {
        return EventSystem.current.currentSelectedGameObject;
    }

    private bool IsGameObjectSelected(GameObject go)
    {
        return go == GetSelectedGameObject();
    }

    /// <summary>
    /// mapButtons and overrides are built in parallel, so index k in both must refer to the same
    /// button; every branch adds exactly one override, null when there is no HighlighterConfig or
    /// no override object.
    /// </summary>
    private void ConfigureMapNavigation()
    {
        List<Button> mapButtons = new List<Button>();
        List<Transform> overrides = new List<Transform>();
        List<LineScript> potentialRouteLines = mapController.GetPotentialRouteLines();
        Button selectedPotentialRouteButton = null;

        // Cleared first so LateUpdate only bumps buttons from the current route set.
        currTappableButtons.Clear();
        
        foreach(LineScript potentialRouteLine in potentialRouteLines)
        {
            if (potentialRouteLine.lineState == LineState.Selected)
            {
                // A selected line supplies its button through mapCircleButton, while other lines
                // use a Button on the line object itself.
                selectedPotentialRouteButton = potentialRouteLine.mapCircleButton.GetComponent<Button>();
                mapButtons.Add(selectedPotentialRouteButton);
                currTappableButtons.Add(selectedPotentialRouteButton);
                HighlighterConfig hc = selectedPotentialRouteButton.GetComponent<HighlighterConfig>();
                if (hc != null)
                {
                    if (hc.PositionOverrideObject != null)
                    {
                        overrides.Add(hc.PositionOverrideObject.transform);
                    }
                    else
                    {
                        overrides.Add(null);
                    }
                }
                else
                {
                    overrides.Add(null);
                }
            }
            else
            {
                Button button = potentialRouteLine.GetComponent<Button>();
                mapButtons.Add(button);
                currTappableButtons.Add(button);
                HighlighterConfig hc = button.GetComponent<HighlighterConfig>();
                if (hc != null)
                {
                    if (hc.PositionOverrideObject != null)
                    {
                        overrides.Add(hc.PositionOverrideObject.transform);
                    }
                    else
                    {
                        overrides.Add(null);
                    }
                }
                else
                {
                    overrides.Add(null);
                }
                
                routes.Add(potentialRouteLine.GetComponent<LineScript>());
            }
        }

        // Focus goes to the selected route if there is one, otherwise to the first route in the
        // controller's order; with no routes the current selection is left untouched.
        if (mapButtons.Count != 0)
        {
            if (selectedPotentialRouteButton != null)
            {
                EventSystem.current.SetSelectedGameObject(selectedPotentialRouteButton.gameObject);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(mapButtons[0].gameObject);
            }

        }

        // The shared control buttons are added after the initial focus is chosen, so they never
        // get it here, and each gets a null override to keep both lists aligned.
        mapButtons.Add(journalButton);
        mapButtons.Add(mapButton);
        mapButtons.Add(pauseButton);
        overrides.Add(null);
        overrides.Add(null);
        overrides.Add(null);
        
        Singleton<NavigationMain>.Instance.ConfigurePageNavigation(ref mapButtons, overrides);
    }
}
