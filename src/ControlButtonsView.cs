/*
 * Relays UI button callbacks, wired from input event triggers, to C# events that other code
 * subscribes to; the null-conditional invoke means a press with no subscriber does nothing.
 */
using System;
using UnityEngine;

public class ControlButtonsView : MonoBehaviour
{
    public event Action JournalButtonPressed;

    public event Action MapButtonPressed;

    public event Action PauseButtonPressed;

    // Input Event Trigger Callbacks 
    public void OnJournalButtonPressed()
    {
        JournalButtonPressed?.Invoke();
    }

    public void OnMapButtonPressed()
    {
        MapButtonPressed?.Invoke();
    }

    public void OnPauseButtonPressed()
    {
        PauseButtonPressed?.Invoke();
    }
}
