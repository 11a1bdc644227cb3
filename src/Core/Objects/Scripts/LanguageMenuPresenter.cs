/*
 * Slides a language menu panel in and out and reports when it is closing. On enable it records an
 * analytics screen visit, listens for the view's close request and opens. Opening tweens both
 * RectTransform anchors together from bottom-centre (0.5, 0) to top-centre (0.5, 1) over half a
 * second with OutExpo easing and dims the backdrop image to alpha 0.2. When the tween ends it
 * calls FinaliseOpen, which lets the view restore keyboard or gamepad focus. Closing reverses the
 * slide, raises OnClosed straight away, and destroys the object once the slide has finished.
 */
using Core.Arch;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts {
    public class LanguageMenuPresenter : MonoBehaviour {
        [SerializeField] private LanguageMenuView _view;
        [SerializeField] private RectTransform _languageBackground;
        [SerializeField] private Image BackgroundFadeOut;
        private const float _tweenDuration = .5f;
        private Vector2 toV2;
        private Vector2 fromV2;
        /// <summary>
        /// Fetched from this same GameObject in Awake; Close disables it, so pointer input stops
        /// reaching the menu while the closing tween runs.
        /// </summary>
        private GraphicRaycaster myCanvasRayCaster;
        /// <summary>
        /// Raised from Close at the start of the closing animation, not after the object is
        /// destroyed.
        /// </summary>
        public event CloseAction OnClosed;
        public delegate void CloseAction();

        private void Awake() {
            myCanvasRayCaster = GetComponent<GraphicRaycaster>();
        }
        private void OnEnable() {

            UnityEngine.Analytics.AnalyticsEvent.ScreenVisit("LanguageMenu");
            _view.CloseButtonPressed += HandleCloseButtonPressed;
            Open();
        }

        private void OnDisable() {

            _view.CloseButtonPressed -= HandleCloseButtonPressed;
        }

        private void HandleCloseButtonPressed() {
            Close();
        }

        private void Open() {


            // Vector3 constants convert to Vector2 here. With x forced to 0.5 this gives from =
            // (0.5, 0) and to = (0.5, 1).
            fromV2 = Vector3.zero;
            toV2 = Vector3.one;
            fromV2.x = toV2.x = .5f;
            _languageBackground.DOAnchorMax(toV2, _tweenDuration)
                .SetEase(Ease.OutExpo).From(fromV2).OnComplete(FinaliseOpen);
            _languageBackground.DOAnchorMin(toV2, _tweenDuration)
                .SetEase(Ease.OutExpo).From(fromV2);



            // The backdrop's alpha starts at 0 and ends at 0.2, so the scene behind stays mostly
            // visible.
            BackgroundFadeOut.DOFade(.2f, _tweenDuration).From(0f);
        }

        private void FinaliseOpen() {
            _view.OnRefocus();
        }
        private void Close() {


            myCanvasRayCaster.enabled = false;
            // The target is (0.5, 0), the same bottom-centre point the panel slid in from.
            toV2 = Vector3.zero;
            toV2.x = .5f;
            _languageBackground.DOAnchorMax(toV2, _tweenDuration).SetEase(Ease.OutExpo);

            // Only the anchorMin tween carries the completion callback. Both tweens have the same
            // length, so the panel is already in place when the object is removed.
            _languageBackground.DOAnchorMin(toV2, _tweenDuration).SetEase(Ease.OutExpo).OnComplete(FinaliseClose);


            BackgroundFadeOut.DOFade(0f, _tweenDuration);
            if (OnClosed != null) {
                OnClosed();
            }
        }
        private void FinaliseClose() {
            // Deactivating first runs OnDisable, which unsubscribes from the view's close event
            // before Destroy.
            gameObject.SetActive(false);


            Destroy(gameObject);
        }
    }
}
