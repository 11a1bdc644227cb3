/*
 * Keeps controller focus on a single newspaper button that has no navigation targets. It reapplies
 * this when the newspaper finishes opening, when all control-button options close, and on any
 * frame where a button is pressed while something else is selected.
 */
using Core.Arch;
using Core.Control.Controllers;
using Core.Objects.Scripts;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Navigation = UnityEngine.UI.Navigation;

public class NewspaperNavigation : MonoBehaviour
{
    [SerializeField] private Button newspaperButton;
    [SerializeField] private NewspaperController newspaperController;
    private ControlButtonsPresenter controlButtonsPresenter;
    private Player _player;

    private Button journalButton, mapButton, pauseButton;

    private void Awake()
    {
        // Fetched in Awake because Update reads it every frame.
        _player = ReInput.players.GetPlayer(0);
    }

    private void OnEnable()
    {
        journalButton = Singleton<NavigationMain>.Instance.JournalButton;
        mapButton = Singleton<NavigationMain>.Instance.MapButton;
        pauseButton = Singleton<NavigationMain>.Instance.PauseButton;
        // OnDisable unsubscribes from this same instance, so it must still be assigned then.
        controlButtonsPresenter = Singleton<NavigationMain>.Instance.controlButtonsPresenter;

        newspaperController.OnNewspaperOpenComplete += ConfigureNewspaperNavigation;

        controlButtonsPresenter.OnAllOptionsClosed += ConfigureNewspaperNavigation;
    }

    private void OnDisable()
    {
        newspaperController.OnNewspaperOpenComplete -= ConfigureNewspaperNavigation;
        
        controlButtonsPresenter.OnAllOptionsClosed -= ConfigureNewspaperNavigation;
    }

    private void Update()
    {
        // Restores focus whenever input arrives while the newspaper button is not the selection.
        if (_player.GetAnyButton()
            && EventSystem.current.currentSelectedGameObject != newspaperButton.gameObject)
        {
            ConfigureNewspaperNavigation();
        }
    }

    private void ConfigureNewspaperNavigation()
    {
        // Explicit mode with all four targets null, so directional input cannot move focus off the
        // button.
        Singleton<NavigationMain>.Instance.ConfigureNavigation(ref newspaperButton, null, null, null, null, Navigation.Mode.Explicit);
        EventSystem.current.SetSelectedGameObject(newspaperButton.gameObject);
    }
    
}
