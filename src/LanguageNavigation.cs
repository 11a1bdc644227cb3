using System.Collections.Generic;
using Core.Objects.Scripts;
using Core.ScriptableObjects;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scrolls the language list so that the button selected by keyboard or gamepad stays in view.
/// </summary>
public class LanguageNavigation : MonoBehaviour
{
    [SerializeField] private Scrollbar scrollbar;
    [SerializeField] private GameObject scrollContent;
    [SerializeField] private LanguageMenuView languageMenuView;
    [SerializeField] private Button closeButton;
    
    private GameObject curr;
    private List<Button> languages;
    private float numLanguages;
    
    private Player player;
    private bool isReady;
    
    private void Awake()
    {
        player = ReInput.players.GetPlayer(0); //Checks player zero input
    }

    private void OnEnable()
    {
        languageMenuView.OnLanguagesSetupComplete += SetupLanguageNav;
    }

    private void OnDisable()
    {
        languageMenuView.OnLanguagesSetupComplete -= SetupLanguageNav;
    }

    /// <summary>
    /// Runs once the language menu has built its buttons; needs at least one, since languages[0] is
    /// read with no check.
    /// </summary>
    private void SetupLanguageNav()
    {
        languages = new List<Button>(scrollContent.GetComponentsInChildren<Button>());

        numLanguages = languages.Count;
        
        var nav = closeButton.navigation;
        nav.selectOnLeft = languages[0];
        closeButton.navigation = nav;
        
        curr = EventSystem.current.currentSelectedGameObject;
        if (curr != null)
        {
            float save = 0;
            for (int i = 0; i < numLanguages; i++) //search through languages to see which your on
            {
                if (languages[i].gameObject == curr) 
                {
                    save = i;
                    break;
                }
            }

            // Index divided by count minus one gives 0 to 1; with 5 languages, index 2 gives 0.5.
            // A single language stays at the top.
            float desiredValue = numLanguages > 1 ? save / (numLanguages - 1) : 0;

            // The scrollbar runs from 1 at the top, hence 1 minus the fraction; lerping by 0.75
            // closes three quarters of the gap each call.
            scrollbar.value = Mathf.Lerp(scrollbar.value, 1 - desiredValue, .75f);
        }

        isReady = true;
    }

    private void LateUpdate()
    {
        if (!isReady) return;

        // Scrolling with the mouse wheel clears the selection, so the scroll position is not
        // pulled back to the selected button.
        if (Input.GetAxisRaw("Mouse ScrollWheel") != 0) EventSystem.current.SetSelectedGameObject(null);

        if (GetUpInput() || GetDownInput() || GetRightInput() || GetLeftInput())
        {
            curr = EventSystem.current.currentSelectedGameObject;

            if (curr != null)
            {
                // If the selection is not a language button (e.g. the close button), the index
                // stays 0 and the list scrolls to the top.
                float save = 0;
                for (int i = 0; i < numLanguages; i++) //search through languages to see which your on
                {
                    if (languages[i].gameObject == curr)
                    {
                        save = i;
                        break;
                    }
                }

                float desiredValue = numLanguages > 1 ? save / (numLanguages - 1) : 0;

                scrollbar.value = Mathf.Lerp(scrollbar.value, 1 - desiredValue, .75f);
            }
        }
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
}
