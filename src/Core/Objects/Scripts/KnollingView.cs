/*
 * Turns parameterless UI callbacks into C# events: each public On...Clicked method raises its own
 * event when it has subscribers and does nothing otherwise. KnollingPresenter subscribes to most
 * of these events in OnEnable and removes them in OnDisable, so clicks reach it only while it is
 * enabled.
 */
using System;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class KnollingView : MonoBehaviour
    {
        /// <summary>
        /// Raised by OnPopupClicked; the presenter handles it as the popup's close button.
        /// </summary>
        public event Action PopupCloseClicked;
        public event Action PostcardClicked;
        public event Action WatchClicked;
        public event Action WatchBClicked;
        public event Action MatchboxClicked;
        public event Action GlassesClicked;
        public event Action MenuTextButtonClicked;
        public event Action BackgroundButtonClicked;
        public event Action QuitButtonClicked;

        public void OnPopupClicked()
        {
            PopupCloseClicked?.Invoke();
        }
        
        public void OnPostcardClicked()
        {
            PostcardClicked?.Invoke();
        }
        
        public void OnWatchClicked()
        {
            WatchClicked?.Invoke();
        }

        public void OnWatchBClicked()
        {
            WatchBClicked?.Invoke();
        }

        public void OnMatchboxClicked()
        {
            MatchboxClicked?.Invoke();
        }
        
        public void OnGlassesClicked()
        {
            GlassesClicked?.Invoke();
        }
        
        public void OnMenuTextButtonClicked()
        {
            MenuTextButtonClicked?.Invoke();
        }
        
        public void OnBackgroundButtonClicked()
        {
            BackgroundButtonClicked?.Invoke();
        }
        
        public void OnQuitButtonClicked()
        {
            QuitButtonClicked?.Invoke();
        }
    }
}
