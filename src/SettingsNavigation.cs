using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Contextual scrolling for the settings list.
/// Using the mouse scroll wheel clears the current selection.
/// Navigating with the menu axes scrolls the list towards the top when one of
/// the top settings is selected, and towards the bottom for any other entry
/// (apart from the close button).
/// </summary>
public class SettingsNavigation : MonoBehaviour
{
    /// <summary>
    /// Assumes player 0 is the player driving the menus; every axis query below reads from this
    /// player.
    /// </summary>
    [SerializeField] private Scrollbar scrollbar = null;
    
    [SerializeField] private GameObject resolution = null;
    [SerializeField] private GameObject fullscreen = null;
    
    [SerializeField] private GameObject languages = null;
    [SerializeField] private GameObject achievements = null;
    
    [SerializeField] private GameObject cross = null;

    private GameObject curr;
    private Rewired.Player player;
    
    private void Awake()
    {
        player = Rewired.ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// Runs in LateUpdate so the selection read below already reflects this frame's navigation
    /// move.
    /// </summary>
    private void LateUpdate()
    {
        // A mouse wheel scroll clears the selection so controller-driven scrolling stops fighting
        // the wheel.
        if (Input.GetAxisRaw("Mouse ScrollWheel") != 0)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        if (GetUpInput() || GetDownInput() || GetRightInput() || GetLeftInput())
        {
            curr = EventSystem.current.currentSelectedGameObject;

            // Nothing is selected after a wheel scroll or a click on empty space, so the list is
            // left where it is.
            if (curr != null)
            {
                if (curr == resolution || curr == languages || curr == achievements || curr == fullscreen)
                {
                    // Moves a quarter of the remaining distance each frame that input is held,
                    // e.g. 1 → 0.75 → 0.5625, easing toward 0 rather than jumping.
                    scrollbar.value = Mathf.Lerp(scrollbar.value, 0f, 0.25f);
                }
                else if (curr != cross)
                {
                    scrollbar.value = Mathf.Lerp(scrollbar.value, 1f, 0.25f);
                }
            }
        }
    }

    /// <summary>
    /// Counts only when this axis dominates, so a diagonal push registers as a single direction.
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
}
