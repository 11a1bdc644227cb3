/*
 * Each time it is enabled, the pause menu listens for the close-pause-menu event, shows the
 * location name and slides in from off-screen. Meanwhile the shared state moves from Opening to
 * Open. Resume only raises a resume-pressed event; the actual close happens in InternalResume when
 * the close event arrives. Save and quit fades its button and then tears down the game state
 * before advancing the scene.
 */
using System;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Control.Controllers;
using Core.Control.Directors;
using Core.Extensions.TMProExtensions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Analytics;
using UnityEngine.UI; 

namespace Core.Objects.Scripts
{
    public class PauseMenuScript : MonoBehaviour
    {
        [SerializeField] private RectTransform _centrePosition;
        [SerializeField] private Image _resumePinkSquare;
        [SerializeField] private Image _saveAndQuitPinkSquare;
        [SerializeField] private RectTransform _pauseMenuRectTransform;

        [SerializeField] private InkTextMeshProUGUI _locationName; 
        
        public event Action OnPauseMenuOpenComplete;

        private const float _moveDuration = 0.5f;
        private const float _holeDuration = 0.3f;

        private Vector3 _originalAnchoredPosition;
        
        private void OnEnable() 
        {
            AnalyticsEvent.ScreenVisit("Pause");

            // Reset on each enable, so every opening allows one resume and one save-and-quit.
            HasSandQOnce = false;
            HasResumedOnce = false;

            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.ClosePauseMenu, InternalResume);
            
            _locationName.SetInkText(Singleton<DataModel>.Instance.GetInkVar<string>(Singleton<DataModel>.Instance.AtLocation.InkVarName));
            
            myState = ControllerStates.Opening;
            
            // Three screen widths to the left, for example x = -5760 on a 1920-wide screen.
            // MoveMenuOut later returns the menu to this point.
            _pauseMenuRectTransform.anchoredPosition = Vector2.left * Screen.width * 3f;
            _originalAnchoredPosition = _pauseMenuRectTransform.anchoredPosition;
            
            MoveMenuIn(delegate
            {
                // Promotes to Open only if nothing changed the state during the slide, such as a
                // disable that set it to Closed.
                if (myState == ControllerStates.Opening)
                    myState = ControllerStates.Open;
                
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.OnOptionFinishedOpening);
                OnPauseMenuOpenComplete?.Invoke();
            });
        }

        private void OnDisable()
        {
            myState = ControllerStates.Closed;
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.ClosePauseMenu);
        }

        /// <summary>
        /// Static, so every instance shares it; disable and destroy set it back to Closed.
        /// </summary>
        public static ControllerStates myState;
        private bool HasSandQOnce = false;
        private bool HasResumedOnce = false;

        private void OnDestroy()
        {
            myState = ControllerStates.Closed;
        }

        private void MoveMenuIn(TweenCallback onComplete = null)
        {
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.LocationBlurOn);
            _pauseMenuRectTransform.DOAnchorPosX(_centrePosition.anchoredPosition.x, _moveDuration).SetEase(Ease.OutExpo).OnComplete(onComplete);
        }

        private void MoveMenuOut(TweenCallback onComplete = null)
        {
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.LocationBlurOff);
            // Setting Closing here makes InternalResume drop a second close event that arrives
            // during the slide-out.
            myState = ControllerStates.Closing;
            
            // Fades the resume square over 0.3 seconds, then slides back over 0.5 seconds, then
            // restores the square's alpha instantly so the next opening shows it. The callback
            // runs about 0.8 seconds after this call.
            DOTween.Sequence().Prepend(_resumePinkSquare.DOFade(0, _holeDuration)).Append(_pauseMenuRectTransform.DOAnchorPosX(_originalAnchoredPosition.x, _moveDuration).SetEase(Ease.InSine)).Append(_resumePinkSquare.DOFade(1, 0))
                .OnComplete(onComplete);
        }

        public void Resume()
        {
            // A press during the slide-in would be ignored, as the menu closes only from Open, so
            // it does not use up this opening's one resume.
            if (HasResumedOnce || myState != ControllerStates.Open)
            {
                return;
            }

            HasResumedOnce = true;
            
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.PauseResumePressed);
        }
        
        private void InternalResume()
        {
            if (myState != ControllerStates.Open)
            {
                return;
            }
            
            MoveMenuOut(delegate
            {
                myState = ControllerStates.Closed;
                // The state is Closed before the director leaves the additional scene and before
                // listeners hear about the close.
                Singleton<SceneDirector>.Instance.PreviousFromAdditional();
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.OnOptionFinishedClosing);
            });
        }

        public void SaveAndQuit()
        {
            if (HasSandQOnce)
            {
                return;
            }

            HasSandQOnce = true;
            
            AnalyticsEvent.LevelQuit(Singleton<DataModel>.Instance.AtLocation.Name);

            _saveAndQuitPinkSquare.DOFade(0f, _holeDuration).OnComplete((() =>
            {
                // All of this waits for the 0.3-second button fade. Audio loops fade, game states
                // clear, the last background is released and tappables are destroyed, and only
                // then does the director move on.
                Singleton<AudioManager>.Instance.FadeOutLoopsByType(AudioSourceType.Music, 1);
                Singleton<AudioManager>.Instance.FadeOutLoopsByType(AudioSourceType.Foley, 1);
                
                Singleton<MainDirector>.Instance.ClearGameStates();
                Addressables.Release(Singleton<DataModel>.Instance.LastBackgroundHandle);
                LocationController.Instance.DestroyTappables();
                Singleton<SceneDirector>.Instance.Next(false);
            }));
        }
        
        public void OpenDebugMenu()
        {
            // Does nothing outside debug builds.
            if (!Debug.isDebugBuild)
            {
                return;
            }
            
            Singleton<MainDirector>.Instance.OpenDebugMenu();
        }
    }
}
