/*
 * Holds references to shared UI controls and assigns explicit up, down, left and right navigation
 * for a page's buttons from their positions. ConfigurePageNavigation takes each button's position,
 * or its override's, projects it to screen space for tappable content when a camera is set, sorts
 * every other button into direction buckets relative to it through DecideQuadrants, and links the
 * nearest in each bucket through ConfigureNavigation. Screens such as the map and pause menu read
 * the shared button fields, so these must be assigned before those screens call in.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Core.Arch;
using Core.Objects.Scripts;
using DG.Tweening;
using Rewired;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Navigation = UnityEngine.UI.Navigation;

public class NavigationMain : Singleton<NavigationMain>
{
    [HideInInspector]public Button JournalButton;
    [HideInInspector]public Button MapButton;
    [HideInInspector]public Button PauseButton;
    [HideInInspector]public LocationNavigation locationNavigation;
    [HideInInspector]public ControlButtonsPresenter controlButtonsPresenter;
    [HideInInspector]public Button glassesCase;
    [HideInInspector]public Camera _camera;
    [HideInInspector] public GameObject KnollingContinueGO;

    /// <summary>
    /// Bucket ids produced by DecideQuadrants and tested in ConfigurePageNavigation.
    /// </summary>
    private int UP = 0, DOWN = 1, LEFT = 2, RIGHT = 3;

    /// <summary>
    /// All three shared buttons must be assigned before this is called.
    /// </summary>
    public void SetControlButtonsInteractable(bool b)
    {
        Singleton<NavigationMain>.Instance.JournalButton.interactable = b;
        Singleton<NavigationMain>.Instance.MapButton.interactable = b;
        Singleton<NavigationMain>.Instance.PauseButton.interactable = b;
    }

    /// <summary>
    /// Compares every pair of buttons, so cost grows with the square of the count. The override
    /// list must be aligned by index with sceneButtons and at least as long; null means no
    /// overrides. The ref only passes the list in, the list itself is not replaced.
    /// </summary>
    public void ConfigurePageNavigation(ref List<Button> sceneButtons, List<Transform> positionOverrides = null)
    {
        if (positionOverrides == null)
        {
            positionOverrides = new List<Transform>();
            foreach(Button button in sceneButtons) {
                positionOverrides.Add(null);
            }
        }
        
        int buttonCount = sceneButtons.Count;
        for (int i = 0; i < buttonCount; i++)
        {
            Button bottomButt = null, topButt = null;
            Button leftButt = null, rightButt = null;

            List<(Button button, Vector3 pos)> up = new List<(Button button, Vector3 pos)>(), 
                down = new List<(Button button, Vector3 pos)>(), 
                left = new List<(Button button, Vector3 pos)>(), 
                right = new List<(Button button, Vector3 pos)>();
            
            Button workingButton = sceneButtons[i];
            Vector3 currWorldPos = workingButton.transform.position;
            if (positionOverrides[i] != null) {
                currWorldPos = positionOverrides[i].position;
            }
            
            // Only buttons carrying TappableContentScript are projected to screen space; the rest
            // keep their transform or override position, and distances compare the values as they
            // stand.
            if (workingButton.GetComponent<TappableContentScript>() && _camera != null)
            {
                currWorldPos = _camera.WorldToScreenPoint(currWorldPos);
            }

            for (int j = 0; j < buttonCount; j++) {
                Button currButton = sceneButtons[j];

                if (workingButton == currButton) {
                    continue;
                }
            

                Vector3 currButtonWorldPos = currButton.transform.position;
                if (positionOverrides[j] != null) {
                    currButtonWorldPos = positionOverrides[j].position;
                }

                if (currButton.GetComponent<TappableContentScript>() && _camera != null)
                {
                    currButtonWorldPos = _camera.WorldToScreenPoint(currButtonWorldPos);
                }

                // A button can fall into two buckets: one up and to the right goes into both UP
                // and RIGHT, so it may be linked in either direction. One at exactly the same
                // position falls into none.
                List<int> quadrantsToAssign = DecideQuadrants(currWorldPos, currButtonWorldPos);
                if (quadrantsToAssign.Contains(UP))
                {
                    up.Add((currButton, currButtonWorldPos));
                }
                if (quadrantsToAssign.Contains(DOWN))
                {
                    down.Add((currButton, currButtonWorldPos));
                }
                if (quadrantsToAssign.Contains(LEFT))
                {
                    left.Add((currButton, currButtonWorldPos));
                }
                if (quadrantsToAssign.Contains(RIGHT))
                {
                    right.Add((currButton, currButtonWorldPos));
                }
            }
            
            // A bucket with no candidates yields null, leaving that direction without a target.
            FindClosestButton(ref currWorldPos, ref up, ref topButt);
            FindClosestButton(ref currWorldPos, ref down, ref bottomButt);
            FindClosestButton(ref currWorldPos, ref left, ref leftButt);
            FindClosestButton(ref currWorldPos, ref right, ref rightButt);
            
            ConfigureNavigation(ref workingButton, topButt, bottomButt, leftButt, rightButt);
        }
    }

    /// <summary>
    /// Linear scan for the smallest squared 2D distance; on ties the earliest entry wins because
    /// the comparison is strict.
    /// </summary>
    void FindClosestButton(ref Vector3 currentButtonPos, ref List<(Button button, Vector3 pos)> quadrant, ref Button direction)
    {
        if (quadrant.Count == 0)
        {
            direction = null;
            return;
        }

        double closestDist = double.MaxValue;

        for (int i = 0; i < quadrant.Count; i++)
        {
            var otherButtonPos = quadrant[i].pos;
            var dist = SquaredDistanceBetweenIgnoreZ(ref currentButtonPos, ref otherButtonPos);
            if (closestDist > dist)
            {
                closestDist = dist;
                direction = quadrant[i].button;
            }
        }
    }

    /// <summary>
    /// Squared distance is enough for ranking, so no square root is taken; z is dropped because
    /// projected positions carry camera depth there.
    /// </summary>
    double SquaredDistanceBetweenIgnoreZ(ref Vector3 first, ref Vector3 second)
    {
        double horPart = Math.Pow(first.x - second.x, 2);
        double verPart = Math.Pow(first.y - second.y, 2);
        return horPart + verPart;
    }

    /// <summary>
    /// Classifies second by the signs of its offset from first. Example: first (0,0) and second
    /// (3,-2) give RIGHT and DOWN.
    /// </summary>
    List<int> DecideQuadrants(Vector3 first, Vector3 second)
    {
        List<int> quadrantIndex = new List<int>();

        Vector2 first2d = new Vector2(first.x, first.y);
        Vector2 second2d = new Vector2(second.x, second.y);
        
        TransformCoordinateSystem(ref first2d, ref second2d);

        float x = second2d.x;
        float y = second2d.y;
        
        if (x < 0)
        {
            quadrantIndex.Add(LEFT);
        }
        if (x > 0)
        {
            quadrantIndex.Add(RIGHT);
        }
        if (y < 0)
        {
            quadrantIndex.Add(DOWN);
        }
        if (y > 0)
        {
            quadrantIndex.Add(UP);
        }

        return quadrantIndex;
    }

    /// <summary>
    /// Moves the origin to first; first becomes zero and only second's offset is used afterwards.
    /// </summary>
    void TransformCoordinateSystem(ref Vector2 first, ref Vector2 second)
    {
        second -= first;
        first -= first;
    }

    /// <summary>
    /// A mode other than Explicit is applied with no targets; in Explicit mode a null direction
    /// means no move that way. A null button is logged and skipped.
    /// </summary>
    public void ConfigureNavigation(ref Button button, Selectable up, Selectable down, Selectable left, Selectable right, Navigation.Mode mode = Navigation.Mode.Explicit)
    {
        if (button == null)
        {
            Debug.Log("button is null");
            return;
        }
        
        Navigation navigation = new Navigation();
        if (mode != Navigation.Mode.Explicit )
        {
            navigation.mode = mode;
        }
        else
        {
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnUp = up;
            navigation.selectOnDown = down;
            navigation.selectOnLeft = left;
            navigation.selectOnRight = right;
        }
        button.navigation = navigation;
    }
    
    /// <summary>
    /// Same rules as the Button overload, applied to a Slider.
    /// </summary>
    public void ConfigureNavigation(ref Slider slider, Selectable up, Selectable down, Selectable left, Selectable right, Navigation.Mode mode = Navigation.Mode.Explicit)
    {
        if (slider == null)
        {
            Debug.Log("button is null");
            return;
        }
        
        Navigation navigation = new Navigation();
        if (mode != Navigation.Mode.Explicit )
        {
            navigation.mode = mode;
        }
        else
        {
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnUp = up;
            navigation.selectOnDown = down;
            navigation.selectOnLeft = left;
            navigation.selectOnRight = right;
        }
        slider.navigation = navigation;
    }

    /// <summary>
    /// Builds a name list with a trailing separator, so two buttons A and B give "[A, B, ]".
    /// </summary>
    public string ListToString(List<Button> listOfButtons)
    {
        string s = "[";
        foreach (Button b in listOfButtons) {
            s += b.name + ", ";
        }

        s += "]";
        return s;
    }
}
