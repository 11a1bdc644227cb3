/*
 * Loads a persistent message canvas through Addressables on first use and shows one message box on
 * it. The box either closes on a timer or is held behind an overlay until its button is clicked.
 * The static Instantiate collects callers while the load runs and calls each once the presenter is
 * found. Show fills the view, picks open and close sounds, opens the box and may schedule Close.
 * The view's button event closes the box and then runs the caller's action. Only one close timer
 * is kept, so a new message cancels the previous one's timer.
 */
using System;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Core.Objects.Scripts
{

    [RequireComponent(typeof(MessageView))]
    public class MessagePresenter : MonoBehaviour
    {
        /// <summary>
        /// Presenter found in the loaded canvas; set when the load completes and cleared when it is
        /// destroyed.
        /// </summary>
        static MessagePresenter _Instance;

        /// <summary>
        /// Set by the first load request so later callers join the pending load instead of starting
        /// another.
        /// </summary>
        private static bool _startedInstantiation;

        // The callers waiting for the canvas while it loads.
        private static Action _onInstantiated;
        
        [SerializeField]
        private MessageView _view;

        /// <summary>
        /// Action for the current message's button; each Show replaces it, including with null.
        /// </summary>
        private event Action _clickAction;

        private AudioClip _openAudio;
        private AudioClip _closeAudio;

        [SerializeField]
        private AudioClip _defaultClickAudio;
        [SerializeField]
        private AudioClip _defaultOpenAudio;
        [SerializeField]
        private AudioClip _defaultCloseAudio;
        [SerializeField]
        private Sprite _defaultDebugSprite;

        /// <summary>
        /// Pending auto-close call for the message currently shown.
        /// </summary>
        private Tween waitForCloseTween;
        
        public static void Instantiate(Action onComplete)
        {
            if (_Instance != null)
            {
                onComplete?.Invoke();
                return;
            }

            if (_startedInstantiation)
            {
                // While loading is underway, further callers wait for the same load.
                _onInstantiated += onComplete;
                return;
            }

            _startedInstantiation = true;
            _onInstantiated = onComplete;

            AsyncOperationHandle<GameObject> instantiationHandle =
                Addressables.InstantiateAsync("MessageSystemCanvas");

            // The canvas is kept across scene loads, and inactive children are searched as well.
            // Pending callbacks are taken and cleared before invoking, so each runs once, and
            // calls made from inside them find _Instance set and run at once.
            instantiationHandle.Completed += handle =>
            {
                GameObject creation = handle.Result;
                DontDestroyOnLoad(creation);

                _Instance = creation.GetComponentInChildren<MessagePresenter>(true);
                Action waiting = _onInstantiated;
                _onInstantiated = null;
                waiting?.Invoke();
            };
        }
        
        void OnDestroy()
        {
            _Instance = null;
        }

        void OnEnable()
        {
            _view.ButtonClickEvent += OnButtonClicked;
        }

        void OnDisable()
        {
            _view.ButtonClickEvent -= OnButtonClicked;
        }

        /// <summary>
        /// Sets up the message box with the given text and sprite, while playing
        /// open audio. After, animates the box closed after disappearTimer seconds have passed.
        /// </summary>
        public static void ShowTimed(string headerText, string mainText, string delimiter, float disappearTimer = 3, Sprite medalSprite = null, AudioClip showAudio = null)
        {
            // The call waits until the canvas is loaded; with default arguments the box closes
            // after three seconds.
            Instantiate(() =>_Instance.Show(headerText, mainText, delimiter, medalSprite, openAudio: showAudio, disappearTimer: disappearTimer));
        }

        /// <summary>
        /// Darkens the rest of the screen and sets up the message box with the given text and sprite,
        /// while playing open audio. Blocks interaction until the button on the message box is pressed,
        /// which causes the message box to close.
        /// </summary>
        public static void ShowWithOverlayHold(string headerText, string mainText, string delimiter, Action buttonAction = null, Sprite medalSprite = null, AudioClip showAudio = null, AudioClip clickAudio = null)
        {
            // Arguments are positional here: clickAudio fills Show's closeAudio, and 30 is the
            // disappear timer, so even a held message closes after thirty seconds.
            Instantiate(() => _Instance.Show(headerText, mainText, delimiter, medalSprite, buttonAction, showAudio, clickAudio, 30, true));
        }
        
        void Show(string headerText, string mainText, string delimiter, Sprite medalSprite = null,  Action buttonAction = null, AudioClip openAudio = null, AudioClip closeAudio = null, float? disappearTimer = null, bool showOverlay = false)
        {
            // Kill(false) stops the earlier message's timer without running Close, so the new
            // message is not shut by it.
            if (waitForCloseTween != null)
            {
                waitForCloseTween.Kill(false);
                waitForCloseTween = null;
            }

            _view.SetMessageText(headerText, mainText, delimiter);
            _view.SetShowOverlay(showOverlay);
            _view.SetMedalImage(medalSprite);

            _clickAction = buttonAction;

            // Without an explicit close sound, an overlay message plays the click sound when it
            // closes and a timed one plays the close sound.
            if (closeAudio == null)
            {
                // show with overlay - close sound is button sound
                if (showOverlay == true)
                {
                    _closeAudio = _defaultClickAudio;
                }
                else
                {
                    _closeAudio = _defaultCloseAudio;
                }
            }
            else
            {
                _closeAudio = closeAudio;
            }
            
            if (openAudio == null)
            {
                _openAudio = _defaultOpenAudio;
            }
            else
            {
                _openAudio = openAudio;
            }

            Open();

            // A null timer leaves the box open until its button is clicked.
            if (disappearTimer.HasValue)
            {
                waitForCloseTween = DOVirtual.DelayedCall((float)disappearTimer, Close);
            }
        }
        
        private void Close()
        {
            // Both the timer and the button can reach Close; the open check makes whichever comes
            // second play no sound and do nothing.
            if (_view.open == false)
            {
                return;
            }

            // Closing by button cancels the pending timer.
            if (waitForCloseTween != null)
            {
                waitForCloseTween.Kill(false);
                waitForCloseTween = null;
            }
            Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _closeAudio, 1);
            _view.Close();

        }

        void Open()
        {
            // Reactivates the whole canvas when the presenter is inactive, so a box opened after
            // the canvas was switched off still appears.
            if (isActiveAndEnabled == false)
            {
                transform.root.gameObject.SetActive(true);
            }

            Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _openAudio, 1);
            _view.Open();
        }

        void OnButtonClicked()
        {
            // Closing first lets the action open another message without that new message being
            // closed straight away.
            Close();

            _clickAction?.Invoke();
        }
    }
}
