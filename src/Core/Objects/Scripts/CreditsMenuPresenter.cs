/*
 * Runs the credits screen. Content blocks are built once in Awake, the view starts at the top, and
 * the content crawls upward each frame until the player reaches the bottom. Opening fades in
 * before free scrolling is allowed. Closing fades out, resets the crawl state and stops foley
 * loops. It then either returns through Option1 or, inside the credits scene state, announces the
 * close and advances.
 */
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Control.Directors;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Core.Objects.Scripts
{
    public class CreditsMenuPresenter : MonoBehaviour
    {
        #region Variables
        #region Serialized Variables
        [SerializeField] private GameObject _crossButton;
        [SerializeField] private CreditsContainer _creditsContainer;
        [SerializeField] private RectTransform _content;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private FadeScript _fadeScript;
        [SerializeField] private LayoutElement _initialSpacer;
        #endregion

        #region PublicVariables
        /// <summary>
        /// Set in LateUpdate when the crawl should stop, and cleared whenever the view leaves the
        /// bottom 1%.
        /// </summary>
        public bool completedCrawling=false;
        private bool freelyScrolling=false; //player can scroll
        public float crawlSpeed;
        #endregion

        #region Private Variables
        private GameObject _menuMatchBox;

        private float _scrollPositionBefore = 0;
        private float _scrollPositionAfter = 0;
        #endregion
        #endregion

        #region UnityFunctions
        private void Start()
        {
            // Pushes the first block down; for example, 1080 px / 2.2 ≈ 491 px of space appears
            // before the credits.
            _initialSpacer.minHeight = Screen.height /2.2f;
        }

        private void Awake()
        {
            // Found by name and may be null; Close reselects it only when it exists.
            _menuMatchBox = GameObject.Find("MenuItem_MatchBox");

            //create the content blocks
            _creditsContainer.InstantAllBlocks(_content);
        }

        private void OnEnable()
        {
            AnalyticsEvent.ScreenVisit("Credits");

            Open();
            EventSystem.current.SetSelectedGameObject(_crossButton);
        }
        #endregion

        #region Public and Private Functions
        private void Open()
        {
            // 1 is the top of a vertical ScrollRect.
            _scrollRect.verticalNormalizedPosition = 1;

            //if the fader exists, fade in and then let the player scroll
            if (_fadeScript)
            {
                _fadeScript.FadeIn(() => { freelyScrolling = true; });
            }
            else
                freelyScrolling = true;
        }

        public void Close()
        {
            if (_fadeScript)
            {
                _fadeScript.FadeOut(FinaliseClose);
            }
            else
                FinaliseClose();

            // Focus moves to the matchbox right away, before the fade ends.
            if (_menuMatchBox)
            {
                EventSystem.current.SetSelectedGameObject(_menuMatchBox);
            }
        }

        private void FinaliseClose()
        {
            
            completedCrawling = false;
            freelyScrolling = false;
            _scrollPositionBefore = 0;
            _scrollPositionAfter = 0;
            Singleton<AudioManager>.Instance.StopLoopsByType(AudioSourceType.Foley);

            // Outside the credits state the director takes Option1. Inside it, the CreditsClosed
            // event fires before Next.
            if (Singleton<SceneDirector>.Instance.CurrentState.name != "CreditsState")
            {
                Singleton<SceneDirector>.Instance.Option1();
            }
            else
            {
                Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.CreditsClosed);
                Singleton<SceneDirector>.Instance.Next();
                
            }
        }

        //made it lateUpdate so that scrollbar repositions each frame
        private void LateUpdate()
        {
            // Above 0.01 normalized, where 0 is the bottom, the crawl resumes, so scrolling back
            // up restarts it.
            if (_scrollRect.verticalNormalizedPosition > 0.01)
            {
                completedCrawling = false;
            }
            if (completedCrawling) return;

            // This frame's position is compared with the last frame's to detect the view moving
            // upward.
            _scrollPositionBefore = _scrollPositionAfter;
            _scrollPositionAfter = _scrollRect.verticalNormalizedPosition;

            _content.transform.Translate(crawlSpeed * Time.deltaTime * Vector3.up);
            // Stops once the view rises while near the bottom and scrolling is allowed, for
            // example from 0.004 to 0.006. The next frame keeps it stopped because 0.006 ≤ 0.01.
            if (_scrollPositionBefore < _scrollPositionAfter && freelyScrolling)
            {
                completedCrawling = true;
            }
        }

        #endregion
    }
}
