/*
 * Relays the close button's click as a CloseButtonPressed event, which does nothing when there are
 * no subscribers.
 */
using System;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class CreditsMenuView : MonoBehaviour
    {
        public event Action CloseButtonPressed;

        public void OnCloseButtonPressed()
        {
            this.CloseButtonPressed?.Invoke();
        }
    }
}
