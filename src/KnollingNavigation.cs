using Core.Objects.Scripts;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Lets a directional press activate the selected item on the table, since these items respond to
/// selection rather than to a submit press.
/// </summary>
public class KnollingNavigation : MonoBehaviour
{
    [SerializeField] private KnollingPresenter knollingPresenter;
    [SerializeField] private KnollingView knollingView;
    
    [Header("Buttons")]
    [SerializeField] private GameObject postcardButton;
    [SerializeField] private GameObject watchButton;
    [SerializeField] private GameObject matchboxButton;
    [SerializeField] private GameObject glassesButton;
    [SerializeField] private GameObject popupCloseButton;

    private Player player;
    
    private void Awake()
    {

        // Registers the watch as the object NavigationMain treats as the continue target on this
        // screen.
        NavigationMain.Instance.KnollingContinueGO = watchButton.gameObject;
        player = ReInput.players.GetPlayer(0); //Checks player zero input
    }

    private void LateUpdate()
    {
        // Nothing happens unless a direction is held this frame.
        if (!GetDirectionalInput()) return;
        
        // Uses the non-short-circuit &, so GetPopupPressed is always called, even when the close
        // button is not selected.
        if (EventSystem.current.currentSelectedGameObject == popupCloseButton & knollingPresenter.GetPopupPressed())
        {
            knollingView.OnPopupClicked();
        }
        
        //Continues on after pressing on a selected button
        //Note: Blocks from being able to reopen popup
        if (EventSystem.current.currentSelectedGameObject == postcardButton && !knollingPresenter.GetPostcardPressed())
        {
            knollingView.OnPostcardClicked();
        }

        if (EventSystem.current.currentSelectedGameObject == watchButton && !knollingPresenter.GetWatchPressed())
        {
            knollingView.OnWatchClicked();
        }

        if (EventSystem.current.currentSelectedGameObject == matchboxButton && !knollingPresenter.GetMatchboxPressed())
        {
            knollingView.OnMatchboxClicked();
        }

        if (EventSystem.current.currentSelectedGameObject == glassesButton && !knollingPresenter.GetGlassesPressed())
        {
            knollingView.OnGlassesClicked();
        }
    }
    
    
    /// <summary>
    /// An axis only counts when it is past 0.1 and stronger than the other axis; a diagonal of 0.5
    /// on both axes counts as no direction.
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
}
