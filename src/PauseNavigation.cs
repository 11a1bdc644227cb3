/*
 * Builds position-based navigation for the pause menu once it finishes opening, covering the
 * shared control buttons plus ResumeButton and SAndQButton, then focuses the pause button.
 */
using System.Collections.Generic;
using Core.Arch;
using Core.Control.Controllers;
using Core.Objects.Scripts;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Navigation = UnityEngine.UI.Navigation;

public class PauseNavigation : MonoBehaviour
{
    [SerializeField] private Button SAndQButton;
    [SerializeField] private Button ResumeButton;

    private Button journalButton, mapButton, pauseButton;

    [SerializeField] PauseMenuScript pauseMenuScript;


    private void OnEnable()
    {
        
        journalButton = Singleton<NavigationMain>.Instance.JournalButton;
        mapButton = Singleton<NavigationMain>.Instance.MapButton;
        pauseButton = Singleton<NavigationMain>.Instance.PauseButton;
        
        pauseMenuScript.OnPauseMenuOpenComplete += ConfigurePauseNavigation;
    }

    private void OnDisable()
    {
        pauseMenuScript.OnPauseMenuOpenComplete -= ConfigurePauseNavigation;
    }

    private void ConfigurePauseNavigation()
    {
        List<Button> pauseMenuButtons = new List<Button>();
        pauseMenuButtons.Add(journalButton);
        // The map button joins only when its component is enabled, so a disabled one never becomes
        // a navigation target.
        if (mapButton.enabled)
        {
            pauseMenuButtons.Add(mapButton);
        }
        pauseMenuButtons.Add(pauseButton);
        pauseMenuButtons.Add(ResumeButton);
        pauseMenuButtons.Add(SAndQButton);
        
        // No overrides are passed, so every button is placed by its own transform.
        Singleton<NavigationMain>.Instance.ConfigurePageNavigation(ref pauseMenuButtons);
        
        EventSystem.current.SetSelectedGameObject(pauseButton.gameObject);
    }
}
