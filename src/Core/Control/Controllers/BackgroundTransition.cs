/*
 * Animates a layered scene out of view and back when the player travels between locations. The
 * foreground, player, midground and background panels slide down to a computed end position, and
 * the next background fades in. The location title is then shown while story interruptions are
 * waited out, and finally the layers slide back to rest positions supplied by the
 * LocationController's offset event. Transition starts the TransitionBackgrounds coroutine after a
 * short delay, and that coroutine drives every step while inTransition reports true. Setup must
 * run first, because it captures the default end position and the title's resting height. At the
 * end, Addressable background handles are rotated so the previous handle is released.
 */
using System.Collections;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Arch.Utilities;
using Core.Control.Directors;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Core.Control.Controllers
{
	public class BackgroundTransition : MonoBehaviour
	{
		/// <summary>
		/// Becomes true as soon as Transition is called. It turns false only after the slide back
		/// and the half-second pause, just before the control buttons are shown again. On the
		/// ending-game path the coroutine stops before it is cleared.
		/// </summary>
		public bool inTransition => this._inTransition;

		private void Awake()
		{
            // The black overlay starts visible on load. Only the jumpToMidpoint path fades it out
            // and deactivates it.
            this._blackImage.gameObject.SetActive(true);
			this.Setup();
		}

		private void OnEnable()
		{
            // Resetting this flag makes the first transition after enabling skip releasing
            // LastBackgroundHandle, since no earlier handle has been recorded yet.
            this._firstBackgroundLoad = true;
            this._backgroundImage.material.color = Color.white;
            // Keeps the four rest positions in sync with the LocationController. If no event fires
            // before a transition, those fields are still 0 and the layers return to y = 0.
            this._locationController.OnBackgroundOffsetChanged += this.SetOriginalPositions;
		}

		private void OnDisable()
		{
            this._locationController.OnBackgroundOffsetChanged -= this.SetOriginalPositions;
        }

		private void Setup()
        {
            // The default end position is one canvas height down, e.g. a 1080-high canvas gives
            // -1080. SetEndPosition overwrites it for jumps and Moving locations.
            this._endPositionY = -this.CanvasRect.rect.height;
            this._originalTitlePositionY = this._titleRectTransform.anchoredPosition.y;

            this.controlButtonsPresenter.HideAllButtons();
        }

		/// <summary>
		/// Sets _inTransition at once so callers see it immediately, but defers the real work by
		/// 0.1 s through a DOTween delayed call. The end position is recomputed before the
		/// coroutine only for jumps or Moving locations.
		/// </summary>
		public void Transition(bool jumpToMidpoint, LocationType locationType)
		{
			DOVirtual.DelayedCall(0.1f, () =>
			{
                if(jumpToMidpoint||locationType==LocationType.Moving) this.SetEndPosition(locationType);
                base.StartCoroutine(this.TransitionBackgrounds(jumpToMidpoint, locationType));
            });
            this._inTransition = true;
        }

		private IEnumerator TransitionBackgrounds(bool jumpToMidpoint, LocationType locationType)
		{
            this._locationNavigation.IsTransitioning();
            this._inTransition = true;
            // The sky wait is 1.5 s normally and 3.5 s when jumping, because a jump skips the
            // slide and fade.
            float localWaitAtSkyTime = _waitAtSkyTime;
            this._parallaxing.IsPaused = true;
			// Jump path: the layers are snapped instead of tweened. With end -1080, the player,
			// midground and most foregrounds go to -1880 (ExtraYOffset adds -800), while the
			// background goes to -1080. The "14TheMiddleOfNowhere" foreground stays at -1080.
			if(jumpToMidpoint)
            {
                localWaitAtSkyTime = localWaitAtSkyTime + 2f;

                this.controlButtonsPresenter.HideAllButtons(0.1f);

                // anchoredPosition is a struct property, so each layer is copied into
                // _tempVector3, edited and assigned back.
                this._tempVector3 = this.Foreground.anchoredPosition;
				if(LocationController.Instance.CurrentLocation.InkVarName == "14TheMiddleOfNowhere") this._tempVector3.y = this._endPositionY;
                else this._tempVector3.y = this._endPositionY + ExtraYOffset;
                this.Foreground.anchoredPosition = this._tempVector3;
                this._tempVector3 = this.PlayerImage.anchoredPosition;
				this._tempVector3.y = this._endPositionY + ExtraYOffset;
                this.PlayerImage.anchoredPosition = this._tempVector3;
                this._tempVector3 = this.Midground.anchoredPosition;
				this._tempVector3.y = this._endPositionY + ExtraYOffset;
                this.Midground.anchoredPosition = this._tempVector3;
                this._tempVector3 = this.Background.anchoredPosition;
				this._tempVector3.y = this._endPositionY;
                this.Background.anchoredPosition = this._tempVector3;
                // The overlay fades over 0.3 s and is deactivated only once the fade completes.
                this._blackImage.DOFade(0f, 0.3f).OnComplete(() => {
                    this._blackImage.gameObject.SetActive(false);
                });
            }
			else
			{
				this.controlButtonsPresenter.HideAllButtons(_waitAtSkyTime);

				// Only these two locations send the foreground to the plain end position. Every
				// other location adds ExtraYOffset.
				if (LocationController.Instance.CurrentLocation.InkVarName == "15Obergoms2" ||
				    LocationController.Instance.CurrentLocation.InkVarName == "14TheMiddleOfNowhere")
				    this.Foreground.DOAnchorPosY(_endPositionY, _moveTime).SetEase(Ease.InOutSine);
				else this.Foreground.DOAnchorPosY(_endPositionY + ExtraYOffset, _moveTime).SetEase(Ease.InOutSine);

				// The delays are staggered at 0, 0.1, 0.2 and 0.3 s so the layers leave in
				// sequence. The background tween starts last and is the one awaited, so this phase
				// lasts 2.3 s.
				this.PlayerImage.DOAnchorPosY(_endPositionY + ExtraYOffset, _moveTime).SetDelay(0.1f).SetEase(Ease.InOutSine);

                this.Midground.DOAnchorPosY(_endPositionY + ExtraYOffset, _moveTime).SetDelay(0.2f).SetEase(Ease.InOutSine);

                Tween backgroundTween = this.Background.DOAnchorPosY(_endPositionY, _moveTime).SetDelay(0.3f).SetEase(Ease.InOutSine);

                // Plays the start sound, cross-fades the foley source to the sky clip and fades
                // out the music loops while the scene leaves.
                AudioManager.Instance.PlayClipOnSource(AudioSourceType.UIEffect, this.TransitionStartAudioClip, 1f);
				AudioManager.Instance.CrossFade(AudioSourceType.Foley, this.SkyAudioClip, 1f, 2f, 0f);
                AudioManager.Instance.FadeOutLoopsByType(AudioSourceType.Music);

                yield return backgroundTween.WaitForCompletion();

				// For Moving locations the end position is recomputed after the slide. This also
				// moves NextBackgroundImageRT to the new Y.
				if (locationType == LocationType.Moving) this.SetEndPosition(locationType);
            }

			// When the game is ending, credits are spawned asynchronously and the flag is cleared.
			// The coroutine then ends, so the title, the slide back, the buttons and the handle
			// rotation are all skipped.
			if(MainDirector.Instance.EndingGame)
			{
                Addressables.InstantiateAsync("CreditsCanvas");
                MainDirector.Instance.EndingGame = false;
                yield break;
            }

            if (!jumpToMidpoint)
            {
                // Waits for the 2 s fade of the overlay image. Only after that are the real
                // background images swapped in from the current location, and the overlay hidden.
                yield return base.StartCoroutine(this.FadeInNextBackgroundImage());

                this._locationController.SetBackgroundImagesFromCurrentLocation();

                // After the images are swapped, these two locations get specific foreground
                // heights. "15Obergoms2" ends here at end + ExtraYOffset, unlike the plain end it
                // slid to.
                if (LocationController.Instance.CurrentLocation.InkVarName == "14TheMiddleOfNowhere")
                {
                    this._tempVector3 = this.Foreground.anchoredPosition;
                    this._tempVector3.y = this._endPositionY;
                    this.Foreground.anchoredPosition = this._tempVector3;
                }
                if (LocationController.Instance.CurrentLocation.InkVarName == "15Obergoms2")
                {
                    this._tempVector3 = this.Foreground.anchoredPosition;
                    this._tempVector3.y = this._endPositionY + ExtraYOffset;
                    this.Foreground.anchoredPosition = this._tempVector3;
                }
                this._nextBackgroundImage.gameObject.SetActive(false);
                this._backgroundImage.material.color = Color.white;
            }

            // Polled once per frame, so the title never appears over an open act title or an
            // active postcard.
            while (ActTitleController.Open || (PostcardController.Instance != null && PostcardController.Instance.gameObject.activeInHierarchy))
            {
                yield return null;
            }

            this._title.gameObject.SetActive(true);

            this._title.color = this._locationController.CurrentLocation.GetSkyTextColour();
            this._locationController.DestroyTappables();
            SceneDirector.Instance.EnterLocationScene(false);
            // The title stays on screen for the sky wait before the location audio starts and the
            // arrival callbacks run.
            yield return new WaitForSeconds(localWaitAtSkyTime);

			this._locationController.PlayCurrentLocationsAudio();
            _locationNavigation.NotTransitioning();
            this._locationController.OnArrivedAtMidTransitionTitle();
			
            // Records whether any frame was spent on interruptions. If so, the title is re-shown
            // and held for half the sky wait again, e.g. 0.75 s, or 1.75 s after a jump.
            bool wasAnyAction = false;
			// Each waiting frame either hides the title behind an open act title or asks for a
			// newspaper, so the newspaper request can repeat across frames.
			while (MainDirector.Instance.ShouldLocationTransitionWait())
			{
                yield return null;
                wasAnyAction = true;
				if (ActTitleController.Open) this._title.gameObject.SetActive(false);
                else MainDirector.Instance.OpenNewspaperIfAvailable();
			}

            // An act title is triggered at most once per location. A single frame is yielded
            // before triggering it.
            if (DataModel.Instance.AtLocation.TriggerAct && !DataModel.Instance.ActTitleTriggeredThisLocation)
            {
                yield return null;
                wasAnyAction = true;
                Location location = DataModel.Instance.AtLocation;
                DataModel.Instance.TriggeringActTitle(location.Story, location.ActNumber);
            }
            // The second wait loop covers the act title that may have just been triggered.
            while (MainDirector.Instance.ShouldLocationTransitionWait())
            {
                yield return null;
                wasAnyAction = true;
                if (ActTitleController.Open) this._title.gameObject.SetActive(false);
                else MainDirector.Instance.OpenNewspaperIfAvailable();
            }

            if (wasAnyAction)
            {
                this._title.gameObject.SetActive(true);

                this._title.color = this._locationController.CurrentLocation.GetSkyTextColour();
                yield return new WaitForSeconds(localWaitAtSkyTime*0.5f);
            }

            if (DataModel.Instance.ActTitleTriggeredThisLocation && MainDirector.Instance.ShouldLocationTransitionWait())
            {
                yield return new WaitForSeconds(5f);
            }

            // The title moves up by the same distance the layers went down, e.g. end -1080 sends
            // it to +1080. The layers return in reverse order, with the background first and the
            // foreground last at a 0.3 s delay.
            this._titleRectTransform.DOAnchorPosY(-this._endPositionY, _moveTime).SetEase(Ease.InOutSine);
            this.Background.DOAnchorPosY(this._backgroundOriginalPositionY, _moveTime).SetEase(Ease.InOutSine);

            this.Midground.DOAnchorPosY(this._midgroundOriginalPositionY, _moveTime).SetDelay(0.1f).SetEase(Ease.InOutSine);

            this.PlayerImage.DOAnchorPosY(this._playerImageOriginalPositionY, _moveTime).SetDelay(0.2f).SetEase(Ease.InOutSine);

            Tween foregroundTween = this.Foreground.DOAnchorPosY(this._foregroundOriginalPositionY, _moveTime).SetDelay(0.3f).SetEase(Ease.InOutSine);
            
            yield return foregroundTween.WaitForCompletion();

            // The title is restored to the height captured in Setup, so the next transition starts
            // from the same place.
            this._title.gameObject.SetActive(false);
            this._titleRectTransform.anchoredPosition =
                new Vector3(this._titleRectTransform.anchoredPosition.x, this._originalTitlePositionY);

            this._parallaxing.IsPaused = false;
            yield return new WaitForSeconds(0.5f);
            this._inTransition = false;
            this.controlButtonsPresenter.ShowAllButtons(_waitAtSkyTime);
            this._locationController.OnBackgroundTransitionComplete();
			// After the first transition, the previous background handle is released before the
			// current one becomes the "last" handle. This leaves exactly one older handle held
			// between transitions.
			if(!_firstBackgroundLoad) Addressables.Release(DataModel.Instance.LastBackgroundHandle);
			DataModel.Instance.LastBackgroundHandle = DataModel.Instance.CurrentBackgroundHandle;
			_firstBackgroundLoad = false;
        }

		/// <summary>
		/// Shows the overlay fully transparent, assigns the sprite, then fades its alpha to 1 over
		/// 2 s and waits for the fade. "14TheMiddleOfNowhere" uses the foreground sprite here and
		/// all others use the background sprite.
		/// </summary>
		private IEnumerator FadeInNextBackgroundImage()
		{
            this._nextBackgroundImage.gameObject.SetActive(true);
            this._nextBackgroundImage.material.color = new Color(1f, 1f, 1f, 0f);
			this._nextBackgroundImage.sprite = null;

			if (LocationController.Instance.CurrentLocation.InkVarName == "14TheMiddleOfNowhere") this._nextBackgroundImage.sprite = DataModel.Instance.ForegroundSprite;
			else this._nextBackgroundImage.sprite = DataModel.Instance.BackgroundSprite;

            Tween fadeTween = this._nextBackgroundImage.material.DOFade(1f, 2f).SetEase(Ease.InOutSine);
            yield return fadeTween.WaitForCompletion();
        }

		/// <summary>
		/// All four layers share a single rest height taken from the event value.
		/// </summary>
		private void SetOriginalPositions(float yPosition)
		{
            this._backgroundOriginalPositionY = yPosition;
            this._midgroundOriginalPositionY = yPosition;
            this._playerImageOriginalPositionY = yPosition;
            this._foregroundOriginalPositionY = yPosition;
        }

		/// <summary>
		/// Chooses a depth multiplier from the canvas aspect ratio. Each ratio is compared within a
		/// 0.1 tolerance, in order, and the first match wins. For example, 1920x1080 (ratio 1.78)
		/// gives 1.8, so a Moving location ends at -1080*1.8 = -1944 and any other at -1080*0.8*1.8
		/// = -1555.2. Ratios that match none, such as 2.33, use 2.5.
		/// </summary>
		private void SetEndPosition(LocationType locationType)
		{
            Rect rect = this.CanvasRect.rect;
            float supraYOffset;
            if (Utilities.FloatComparison(rect.width / rect.height, 1.6f, 0.1f)) supraYOffset = 1.5f;
            else if (Utilities.FloatComparison(rect.width / rect.height, 1.77777777778f, 0.1f)) supraYOffset = 1.8f;
            else if (Utilities.FloatComparison(rect.width / rect.height, 1.3333333333333334f, 0.1f)) supraYOffset = 1.1f;
            else supraYOffset = 2.5f;
            if (locationType == LocationType.Moving)
            {
                this._locationController.NextBackgroundImageRT.anchoredPosition = new Vector2(this._locationController.NextBackgroundImageRT.anchoredPosition.x, -rect.height*supraYOffset);
                this._endPositionY = -rect.height*supraYOffset;
            }
            else
            {
                this._locationController.NextBackgroundImageRT.anchoredPosition = new Vector2(this._locationController.NextBackgroundImageRT.anchoredPosition.x, (-rect.height*0.8f)*supraYOffset);
                this._endPositionY = (-rect.height*0.8f)*supraYOffset;
            }
        }
		[SerializeField] private Image _blackImage;
		[SerializeField] private LocationController _locationController;
		[SerializeField] private Parallaxing _parallaxing;
		public RectTransform Background;
		public RectTransform Midground;
		public RectTransform PlayerImage;
		public RectTransform Foreground;
		public RectTransform BackgroundClouds;
		public RectTransform CanvasRect;
		[SerializeField] private Image _nextBackgroundImage;
		[SerializeField] private Image _backgroundImage;
		public AudioClip TransitionStartAudioClip;
		public AudioClip SkyAudioClip;
		[SerializeField] private TextMeshProUGUI _title;
		[SerializeField] private RectTransform _titleRectTransform;

		private float _endPositionY;
        /// <summary>
        /// Pushes the foreground, player and midground 800 units further down than the background's
        /// end position.
        /// </summary>
        public const float ExtraYOffset = -800f;

        private float _backgroundOriginalPositionY;
        private float _midgroundOriginalPositionY;
        private float _playerImageOriginalPositionY;
        private float _foregroundOriginalPositionY;
        private float _originalTitlePositionY;

        private bool _inTransition;
        /// <summary>
        /// Duration in seconds of every layer slide, both down and back.
        /// </summary>
        public const float _moveTime = 2f;
        private const float _waitAtSkyTime = 1.5f;
        private const float _waitAtEndTime = 0.5f;

        public ControlButtonsPresenter controlButtonsPresenter;
		private bool _firstBackgroundLoad = true;
        /// <summary>
        /// A scratch value for read-modify-write of anchoredPosition.
        /// </summary>
        private Vector3 _tempVector3;

		[SerializeField] private LocationNavigation _locationNavigation;
    }
}
