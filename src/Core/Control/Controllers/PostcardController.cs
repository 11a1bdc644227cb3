/*
 * Drives a postcard panel that slides in, shows story text built from unplayed ink branches, and
 * offers a carousel of stamps whose text previews below that story; choosing a stamp becomes a
 * story choice, and the branches that follow are appended. OnEnable calls Open, whose slide-in
 * tween ends in FinaliseOpen; each choice runs StampChosenRoutine, which calls UpdateBranches
 * again. Once DataModel reports a postcard-complete choice, the continue button appears, and
 * CompletePostcard leads through Close to FinaliseClose. All text lives in one StringBuilder that
 * only FinaliseClose clears. LateUpdate eases currentStampActivePercent toward targets set by
 * scrolling and choice handling, which slides the carousel and fades the preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Control.Directors;
using Core.Extensions.TMProExtensions;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Ink.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Analytics;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Core.Control.Controllers
{
	public class PostcardController : BaseController
	{
		/// <summary>
		/// Shared across instances: Open and FinaliseOpen set Busy, CompletePostcard sets Open,
		/// Close sets Closing, and FinaliseClose, OnDisable and OnDestroy set Closed.
		/// </summary>
		public static ControllerStates myState = ControllerStates.Closed;
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so it holds the most recently awakened
		/// controller.
		/// </summary>
		public static PostcardController     Instance       = null;

		[FormerlySerializedAs("ScenarioController")]
		[Header("Other Controllers")]
		public FlyingStampScript flyingStampResource;
		
		[Header("Scene objects")]
		public RectTransform StampCarouselRect;
		public StampCarousel stampCarousel;
		public RectTransform chosenPanelRect;
		public Sprite defaultPostcardDrawingSprite;
		public InkTextMeshProUGUI BranchTextTMP;
		public PostcardPreviewTextScript stampPreviewText;
		TextReveal BranchTextRevealer;
		public PostcardScrollRect postcardScrollRect;
		public Image RightImage;
		public ScrollFader scrollFader;
		public RectTransform scrollMarkerRect;

		public AudioClip StampPlaceAudioClip;

		public List<StampScript> _currentStamps = new List<StampScript>();

		/// <summary>
		/// Indexed by (int)stamp.stampType in SetupStamps. Each slot is a scene template that is
		/// reused while inactive and cloned once it is already in use. Every entry must be
		/// assigned, because SetupStamps dereferences all of them.
		/// </summary>
		public StampScript[] stampScriptsByType = new StampScript[27];
		/// <summary>
		/// Trimmed from both ends of stamp and branch text before either is appended to the
		/// postcard text.
		/// </summary>
		private char[] trimChars = new char[] {' ', '\n', '\r'};
		
		public GameObject ContinueButton;
		public  float                 TweenTime           = 0.5f;
		private static Postcard       _currentPostcard    = null;
		private static Branch         _currentBranch      = null;
		public static Stamp           _chosenStamp        = null;
		private StampScript           _currentStampScript = null;
		/// <summary>
		/// Analytics tutorial step, starting at 2 and advancing each time a postcard finishes
		/// opening at the location named "Chiasso".
		/// </summary>
		private int                   _tutorialStep = 2;
		public RectTransform postcardPanelRectTransform;
		public TextFadeInOverlayScript fadeInOverlay = null;
		public FadeScript              ScenarioFadeScript;
		private              Vector4                   mainBranchMarginTemp;
		
		[Header("Settings")]
		public float CentrePosition;

		private float postcardPanelStartPositionY;
		/// <summary>
		/// Value from 0 to 1 that positions the carousel and fades the stamp preview; LateUpdate
		/// moves it toward one of the two targets below.
		/// </summary>
		private float currentStampActivePercent;
		/// <summary>
		/// Follows the scroll position, except where choice handling sets it directly.
		/// </summary>
		private float targetStampActivePercent;
		/// <summary>
		/// -1 means no override. Any value of 0 or more overrides targetStampActivePercent, after
		/// rounding to 0 or 1, while a choice plays out.
		/// </summary>
		private float forcedTargetStampActivePercent = -1f;
		
		/// <summary>
		/// While true, LateUpdate drives the active percent toward 0 whatever the targets are.
		/// OnContentScrollValueChanged clears it once the user scrolls past the target with no auto
		/// scroll and no choice running.
		/// </summary>
		internal bool holdStampActivePercentUntilManualScrollUp;
		private bool _atEnd = false;
		public  bool SkipStampConfirm      = false;

		/// <summary>
		/// Accumulates the whole postcard text across choices: UpdateBranches appends to it and
		/// FinaliseClose clears it.
		/// </summary>
		private StringBuilder myBranchStringBuilder = new StringBuilder();
		
		private Vector2Int lastScreenRes = Vector2Int.zero;

		private Vector2 tempVector2;
		
		private Color branchTextColor;
		
		/// <summary>
		/// True from Open until FinaliseOpen and for the length of StampChosenRoutine. It blocks
		/// RequestChoosecurrentStamp, stops the preview fade and keeps LateUpdate from unpausing
		/// the carousel.
		/// </summary>
		private bool chosenCoroutineIsRunning;
		
		/// <summary>
		/// Reset by SetupStamps, so the first selection change after stamps are rebuilt never
		/// auto-scrolls to the end.
		/// </summary>
		private bool selectionChangedSinceStampsSetup;

		public Image scrollDownNotifierImage;
		private bool _showingScrollDownNotifierImage = false;

		public PostcardImageTransitionScript imageTransition;

		private Vector2 RatioCalculatorTargetSize;
		private Vector2 RatioCalculatorTargetPosition;
		private Vector2 RatioCalculatorTargetOffsetMin;
		private Vector2 RatioCalculatorTargetOffsetMax;
		
		public bool isAtEnd => _atEnd;
		
		public event Action OnContinueButtonActive    = null;
		public event Action OnPostcardOpenComplete    = null;
		public event Action OnPostcardCloseComplete   = null;
		
		/// <summary>
		/// Cleared in Open and set by CompletePostcard, Close and FinaliseClose; CompletePostcard
		/// checks it so that it runs only once per opening.
		/// </summary>
		private bool     _complete  = false;
		public bool complete => _complete;

		/// <summary>
		/// Read and then cleared by DealWithKotmInterlakenSeaplane.
		/// </summary>
		public static bool SeaplaneWasTapped;

		/// <summary>
		/// Counts closes at the "9Interlaken" location over the controller's lifetime; only counts
		/// 1 and 2 step the seaplane animation.
		/// </summary>
		private int _timesDonePostcardClose;
		/// <summary>
		/// Kept so that OnDestroy can release every clip loaded for the seaplane.
		/// </summary>
		private List<AsyncOperationHandle<AudioClip>> _seaplaneClipHandles = new List<AsyncOperationHandle<AudioClip>>();
		
		/// <summary>
		/// The setter starts a fade only when the value actually changes, so the per-frame
		/// assignments from SetStampUIActivePercent don't keep restarting the 0.5 s tween.
		/// </summary>
		private bool showingScrollDownNotifierImage
		{
			get { return _showingScrollDownNotifierImage; }
			set	
			{
				if (_showingScrollDownNotifierImage == value) return;
				
				_showingScrollDownNotifierImage = value;

				if (_showingScrollDownNotifierImage == true)
				{
					scrollDownNotifierImage.DOFade(1, 0.5f);
				}
				else
				{
					scrollDownNotifierImage.DOFade(0, 0.5f);
				}
			}
		}

		/// <summary>
		/// Caches the text colour with alpha forced to 1, which StampChosenRoutine passes as the
		/// colour for the chosen stamp's outro. It also wires the scroll rect to the branch text
		/// and the scroll marker.
		/// </summary>
		private void Awake () {
			
			Instance = this;
			
			BranchTextRevealer = BranchTextTMP.GetComponent<TextReveal>();
			
			branchTextColor = BranchTextTMP.color;
			branchTextColor.a = 1;
			
			myBranchStringBuilder.Capacity = 1000;

			postcardScrollRect.textTMP = BranchTextTMP;
			postcardScrollRect.scrollMarkerRect = scrollMarkerRect;
			postcardScrollRect.scrollSensitivity = 10f;
		}
		
		/// <summary>
		/// Releases every Addressables handle taken for seaplane audio, matching the loads in
		/// DealWithKotmInterlakenSeaplane.
		/// </summary>
		private void OnDestroy () {

			myState = ControllerStates.Closed;
			Instance = null;
			foreach (var clipHandle in _seaplaneClipHandles)
			{
				Addressables.Release(clipHandle);
			}
		}

		/// <summary>
		/// Enabling the object is what opens the postcard. The stamp list is replaced and the
		/// sketch event subscribed on every enable, and OnDisable removes that subscription.
		/// </summary>
		private void OnEnable()
		{
			_currentStamps = new List<StampScript>();
			
			postcardPanelStartPositionY = postcardPanelRectTransform.anchoredPosition.y;
			
			ContinueButton.SetActive(false);
			
			Open();
				
			GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOn);
			GlobalEvents.Instance.Invoke(GlobalEvent.OnPostcardOpen);

			DataModel.Instance.OnSketchUpdated += UpdatePostcardImage;
		}
		
		private void OnDisable()
		{
			myState = ControllerStates.Closed;
			
			// Abandons any stamp choice in progress; Open and FinaliseOpen reset the chosen flag
			// that the routine would otherwise have cleared.
			StopAllCoroutines();
			
			GlobalEvents.Instance.Invoke(GlobalEvent.LocationBlurOff);
			GlobalEvents.Instance.Invoke(GlobalEvent.OnPostcardClose);
			DataModel.Instance.OnSketchUpdated -= UpdatePostcardImage;
		}
		
		private void LateUpdate()
		{
			CalculateRatioMode();

			// While the carousel tweens unpaused and the percent already sits near 0 or 1, the
			// frame leaves the percent and the UI untouched.
			if (stampCarousel.IsTweening() && !stampCarousel.pause)
			{
				if (currentStampActivePercent > 0.99f || currentStampActivePercent < 0.01f)
				{
					return;
				}
			}

			// Priority runs hold, then forced target, then scroll target. At 5 per second a full
			// sweep from 0 to 1 takes 0.2 s.
			if (holdStampActivePercentUntilManualScrollUp)
			{
				currentStampActivePercent = Mathf.MoveTowards(currentStampActivePercent, 0, Time.deltaTime * 5f);
			}
			else if (forcedTargetStampActivePercent >= (0))
			{
				currentStampActivePercent = Mathf.MoveTowards(currentStampActivePercent, Mathf.Round(forcedTargetStampActivePercent), Time.deltaTime * 5f);
			}
			else
			{
				currentStampActivePercent = Mathf.MoveTowards(currentStampActivePercent, targetStampActivePercent, Time.deltaTime * 5f);
			}
			
			SetStampUIActivePercent(currentStampActivePercent);
			
			// A carousel paused mid-tween resumes only when the percent has nearly reached 1, no
			// choice is running and one of the targets is also at 1.
			if (stampCarousel.IsTweening() && stampCarousel.pause && !chosenCoroutineIsRunning && (currentStampActivePercent > 0.99f))
			{
				if (forcedTargetStampActivePercent > 0.99f || targetStampActivePercent > 0.99f)
				{
					stampCarousel.pause = false;
				}
			}
		}

		/// <summary>
		/// Resets all per-opening state and starts the slide-in. The panel rises from one unit
		/// below its ideal anchors, and completing the min-anchor tween calls FinaliseOpen.
		/// </summary>
		private void Open()
		{
			myState = ControllerStates.Busy;
			
			_complete = false;
			
			CalculateRatioMode();
			
			postcardScrollRect.ResetScroll();
			
			// Marks the opening as in progress, so stamps can't be chosen and the preview doesn't
			// fade until FinaliseOpen.
			chosenCoroutineIsRunning = true;

			BranchTextRevealer.enabled = false;

			showingScrollDownNotifierImage = false;
			
			Color newcol = Color.white;
			newcol.a = 0;
			scrollDownNotifierImage.color = newcol;
			
			RightImage.enabled = false;
			
			stampCarousel.gameObject.SetActive(true);

			stampCarousel.pause = false;
			
			// Each child is detached before Destroy because Destroy only takes effect at the end
			// of the frame; without the SetParent, childCount would never drop and the loop would
			// not end.
			while (chosenPanelRect.childCount > 0)
			{
				Transform child = chosenPanelRect.GetChild(0);
				child.SetParent(null, false);
				child.gameObject.SetActive(false);
				Destroy(child.gameObject);
			}
			
			_atEnd = false;
			
			chosenPanelRect.gameObject.SetActive(true);
			
			// Kept in a static so CompletePostcard can read the postcard's FinalChoice later.
			_currentPostcard = DataModel.Instance.AtPostcard;
			_currentPostcard.Opened = true;

			postcardPanelRectTransform.DOAnchorMin(GetIdealAnchorMinForDisplayType(), TweenTime)
				.From(GetIdealAnchorMinForDisplayType() + Vector2.down, true)
				.SetEase(Ease.OutBack).OnComplete(() => { FinaliseOpen(); });
			postcardPanelRectTransform.DOAnchorMax(GetIdealAnchorMaxForDisplayType(), TweenTime)
				.From(GetIdealAnchorMaxForDisplayType() + Vector2.down, true).SetEase(Ease.OutBack);
			
			List<Branch> knotBranches = _currentPostcard.ReturnUnplayedBranches();
			
			stampPreviewText.Reset();
			
			// With no unplayed branches, neither the text nor the stamps are rebuilt for this
			// opening.
			if ( knotBranches.Count != 0)
			{
				UpdateBranches(knotBranches);
			}

			postcardScrollRect.SetScrollContentSize(stampPreviewText.GetHeight());

			postcardScrollRect.JumpToTop();
			
			stampCarousel.OnStampSelectionChangedDelegate = OnStampSelectionChanged;
			stampCarousel.OnStampChosenDelegate = OnStampChosen;
			// The carousel stays paused and parked at anchor y 2 until FinaliseOpen moves its
			// anchors to zero and unpauses it.
			stampCarousel.pause = true;
			
			stampCarousel.rectTran.anchorMax = stampCarousel.rectTran.anchorMin = Vector2.up * 2;
			
			// UpdateBranches sets _currentBranch, but only when the postcard has unplayed
			// branches, so a postcard without them plays no clip.
			if (knotBranches.Count != 0 && _currentBranch.Clip != null)
			{
				AudioManager.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _currentBranch.Clip,1);
			}
			
			// Example: 0.5 turns hold on with target 0; 0.95 gives no hold and target 1; 0.05
			// gives no hold and target 0.
			float percentageOverTheBottom = postcardScrollRect.GetPercentageOverTheBottom(0.01f);

			holdStampActivePercentUntilManualScrollUp = percentageOverTheBottom > 0.1f && percentageOverTheBottom < 0.9f;
			targetStampActivePercent =  percentageOverTheBottom > 0.9f ? 1 : 0;
			SetStampUIActivePercent(targetStampActivePercent);

			forcedTargetStampActivePercent = -1;
			
			// The text is blank during the slide-in; FinaliseOpen refills it from the builder.
			BranchTextTMP.SetInkText("");
			
			scrollFader.removeFadeIfScrollNear = 0;
		}

		/// <summary>
		/// Runs when the slide-in tween completes. Auto scroll to the end is switched off only
		/// while the text is restored, then switched back on, and any pending auto scroll is
		/// cleared before jumping to the top.
		/// </summary>
		private void FinaliseOpen()
		{
			myState = ControllerStates.Busy;
			
			postcardScrollRect.allowAutoScrollToEndIfInRange = false;

			// The screen-visit event carries the full accumulated postcard text.
			AnalyticsEvent.ScreenVisit("Postcard", new Dictionary<string, object>
			{
				{"PostcardText", myBranchStringBuilder.ToString()}
			});
			if (DataModel.Instance.AtLocation.Name == "Chiasso")
			{
				AnalyticsEvent.TutorialStep(_tutorialStep);
				_tutorialStep++;
			}
			
			SetBranchTextFromStringBuilder();
			postcardScrollRect.allowAutoScrollToEndIfInRange = true;
			
			postcardScrollRect.SetScrollContentSize(stampPreviewText.GetHeight());

			postcardScrollRect.ClearAutoScroll();

			postcardScrollRect.JumpToTop();
			
			stampCarousel.pause = false;
			
			stampCarousel.rectTran.anchorMax = stampCarousel.rectTran.anchorMin = Vector2.zero;
			
			fadeInOverlay.PlayFromStore();
			
			chosenCoroutineIsRunning = false;
			
			// Releases the image change that UpdateBranches queued with SetNextSpriteAndWait, 0.2
			// s after the panel settles.
			DOVirtual.DelayedCall(0.2f, () =>
			{
				imageTransition.FadeOutIntoNextSpriteFromWait();
			});
			
			OnPostcardOpenComplete?.Invoke();
			
			// Covers postcards that already have a complete choice when they open, so they go
			// straight to the continue button.
			CheckForWeirdEarlyEndingCards();
		}
		
		/// <summary>
		/// Branches must be non-empty, because Last() throws on an empty list. The optional stamp
		/// text is appended in italics unless the language has Arabic support or no italics. Each
		/// non-blank branch follows, and each entry is preceded by an empty line.
		/// </summary>
		private void UpdateBranches(List<Branch> branches, string stampText = null)
		{
			_currentBranch = branches.Last();
			
			// The heights are taken before any text is appended, so the overlay and the auto
			// scroll start at the old end of the text.
			float preTextHeight = BranchTextTMP.GetPreferredValues().y;
			float preHeight = postcardScrollRect.currentScrollRectAdditionalHeight;
			
			if (stampText != null)
			{
				if (DataModel.Instance.Language.ArabicSupport || DataModel.Instance.Language.NoItalics)
				{
					myBranchStringBuilder.AppendLine("\n" + stampText.Trim(trimChars));
				}
				else
				{
					myBranchStringBuilder.AppendLine("<i>\n" + stampText.Trim(trimChars) + "</i>");
				}
			}
			
			foreach (var branch in branches)
			{
				if(string.IsNullOrEmpty(branch.Text.Trim(trimChars)))
					continue;
				
				myBranchStringBuilder.AppendLine("\n" + branch.Text.Trim(trimChars));
			}

			// Queues the default sprite; UpdatePostcardImage skips it if the right image already
			// shows that sprite.
			UpdatePostcardImage(defaultPostcardDrawingSprite);
			
			SetBranchTextFromStringBuilder();
			
			SetupStamps();
			
			postcardScrollRect.SetScrollContentSize(stampPreviewText.GetHeight());
			
			// Stores the overlay animation for a later PlayFromStore, called in FinaliseOpen or
			// StampChosenRoutine, covering the old text end plus the extra scroll height up to the
			// new text height.
			fadeInOverlay.StoreMoveToAndPlayValuesForPlayLater(preTextHeight + preHeight, BranchTextTMP.GetPreferredValues().y);
			
			// Example: old text 400 high scrolls to 395 and removes the fade near 395; 5 units of
			// the old text stay visible.
			postcardScrollRect.AutoScrollTo(preTextHeight - 5);
			
			scrollFader.removeFadeIfScrollNear = Mathf.RoundToInt(preTextHeight - 5);

			targetStampActivePercent = postcardScrollRect.GetPercentageOverTheBottomCustomAnchorY(preTextHeight);
		}

		/// <summary>
		/// Also subscribed to DataModel.OnSketchUpdated; a null sprite or the one already shown is
		/// ignored.
		/// </summary>
		public void UpdatePostcardImage(Sprite spriteToAdd)
		{
			if (spriteToAdd != null && RightImage.sprite != spriteToAdd)
			{
				imageTransition.SetNextSpriteAndWait(spriteToAdd);
			}
		}

		private void SetBranchTextFromStringBuilder()
		{
			float preHeight = BranchTextTMP.GetPreferredValues().y;
			
			BranchTextTMP.SetInkText(myBranchStringBuilder.ToString());
						
			// Drops the preview's extra height. If the view is within 130 of the end, the target
			// stays as it is; otherwise it falls to 0.
			postcardScrollRect.SetScrollContentSize(0);
			
			if (postcardScrollRect.IsAtEnd(130))
				return;
			
			targetStampActivePercent = 0;
		}
		
		/// <summary>
		/// Ignored once the postcard is at its end. While the overlay plays, the preview fades in
		/// after half of the overlay's scaled tween time; otherwise it starts at once.
		/// </summary>
		public void OnStampSelectionChanged(StampScript stampScript)
		{
			if (_atEnd)
				return;

			stampPreviewText.SetTextAndFadeIn(ref stampScript.myStamp.FullText, currentStampActivePercent, fadeInOverlay.isPlaying ? fadeInOverlay.uvOffsetTweenTime * fadeInOverlay.timeMultiplier * 0.5f : 0);
			
			_chosenStamp = stampScript.myStamp;
							
			float currentHeight = postcardScrollRect.currentScrollRectAdditionalHeight;
			
			postcardScrollRect.SetScrollContentSize(stampPreviewText.GetHeight());

			// Never below 30. Example: a preview that grows by 80 tests the end within 110; a
			// preview that shrinks tests within 60.
			float heightDifference = Mathf.Max(30,postcardScrollRect.currentScrollRectAdditionalHeight - currentHeight);
			
			// Near the end, every selection after the first scrolls to the end and raises the
			// carousel. During an auto scroll the target comes from its destination, and an active
			// forced target is rounded to match.
			if (postcardScrollRect.IsAtEndIndludeAutoTargetIfAvailable(heightDifference + 30) && selectionChangedSinceStampsSetup)
			{
				postcardScrollRect.AutoScrollToEnd();
				targetStampActivePercent = 1;
			}
			else if (postcardScrollRect.IsAutoScrolling())
			{
				targetStampActivePercent = postcardScrollRect.GetPercentageOverTheBottomCustomAnchorY(postcardScrollRect.autoScrollToContentPosition);

				if (forcedTargetStampActivePercent != -1)
				{
					forcedTargetStampActivePercent = Mathf.Round(Mathf.Clamp01(targetStampActivePercent));
				}
			}
			else
			{
				targetStampActivePercent = postcardScrollRect.GetPercentageOverTheBottom(0.01f);
			}

			selectionChangedSinceStampsSetup = true;
		}

		/// <summary>
		/// Succeeds only when a stamp is selected, no choice or opening is in progress and the
		/// carousel is more than 90% active.
		/// </summary>
		public bool RequestChoosecurrentStamp()
		{
			StampScript stampScript = stampCarousel.GetSelectedStamp();

			return stampScript != null && !chosenCoroutineIsRunning && currentStampActivePercent > 0.9f && OnStampChosen(stampScript);
		}
		
		/// <summary>
		/// Returns false without starting anything when the stamp has no data, when it has no
		/// choice and its type equals StampTypes.Count, or when the postcard is at its end.
		/// </summary>
		public bool OnStampChosen(StampScript stampScript)
		{
			if (stampScript != null && (stampScript.myStamp == null || (stampScript.myStamp.RelevantChoice == null && stampScript.myStamp.stampType == StampTypes.Count)))
			{
				return false;
			}
			
			if (_atEnd)
				return false;
			
			StartCoroutine(StampChosenRoutine(stampScript));
			
			return true;
		}

		/// <summary>
		/// Plays the chosen stamp out, advances the story, then appends the stamp text and the new
		/// branches. The chosen flag is cleared on both the end and non-end paths.
		/// </summary>
		private IEnumerator StampChosenRoutine(StampScript stampScript)
		{
			chosenCoroutineIsRunning = true;

			_chosenStamp = stampScript.myStamp;
			
			BranchTextRevealer.enabled = false;
			
			string stampFullText = _chosenStamp.FullText;
			
			
			// Clicks stay disabled here; the carousel is rebuilt by SetupStamps through
			// UpdateBranches.
			stampCarousel.disableClicks = true;

			var flyingStamp = Instantiate(flyingStampResource, chosenPanelRect, false);
			flyingStamp.Setup(stampScript);
			stampScript.HideAfterUse();
			AudioManager.Instance.PlayClipOnSource(AudioSourceType.UIEffect, StampPlaceAudioClip ,1);

			
			// The story is advanced before the unplayed branches are read again further down.
			MainDirector.Instance.RequestChoice(_chosenStamp.RelevantChoice);
			
			// Freezes the active percent at the current target, clamped, for the length of the
			// outro.
			forcedTargetStampActivePercent = Mathf.Clamp01(targetStampActivePercent);

			float fakeDelay = 0.5f;
			if (fakeDelay > 0)
			{
				yield return null;
				fakeDelay -= Time.deltaTime;
			}
			
			float preHeight = BranchTextTMP.GetPreferredValues().y;
			
			// When the text is shorter than the viewport, the preview moves to just below it.
			// Example: viewport 1000, text 600, preview 150 gives 220.
			float scrollToPos = -1000;
			bool contentWindowFilled = true;
			if (postcardScrollRect.viewport.rect.height > preHeight)
			{
				contentWindowFilled = false;
				scrollToPos = postcardScrollRect.viewport.rect.height - preHeight - stampPreviewText.myTextMesh.GetPreferredValues().y - 30;

			}
			
			stampPreviewText.PlayChosenOutro(scrollToPos, branchTextColor);

			stampCarousel.PlayOutro();

			while ((stampCarousel.IsTweening() && !stampCarousel.pause) || DOTween.IsTweening(stampPreviewText.myTextMesh.rectTransform)) yield return null;
			
			stampPreviewText.Reset();
			
			UpdateBranches(_currentPostcard.ReturnUnplayedBranches(), stampFullText);

			// The stored overlay plays here only when the text did not fill the viewport.
			if (!contentWindowFilled)
			{
				fadeInOverlay.PlayFromStore();
			}
			
			imageTransition.FadeOutIntoNextSpriteFromWait();
			
			// A postcard-complete choice in the data marks the end; the preview height is then
			// dropped and the carousel stays paused.
			_atEnd = DataModel.Instance.InkFindPostcardCompleteChoice() != null;

			if (_atEnd)
			{
				postcardScrollRect.SetScrollContentSize(0);
				stampCarousel.pause = true;
			}
			else
			{
				postcardScrollRect.SetScrollContentSize(stampPreviewText.GetHeight());
			}

			if (postcardScrollRect.IsAutoScrolling())
			{
				float autoScrollToEndPercent = postcardScrollRect.GetPercentageOverTheBottomCustomAnchorY(postcardScrollRect.autoScrollToContentPosition);
				
				// Example: destination at 0.5 holds the carousel down and pauses it; at 0.95 it
				// forces 1 and keeps running.
				holdStampActivePercentUntilManualScrollUp = autoScrollToEndPercent > 0.1f && autoScrollToEndPercent < 0.9f;
				forcedTargetStampActivePercent = autoScrollToEndPercent > 0.9f ? 1f : 0;

				if (forcedTargetStampActivePercent < 0.9f)
				{
					stampCarousel.pause = true;
				}

				// Waits out the auto scroll unless the end has been reached.
				while (postcardScrollRect.IsAutoScrolling() && !_atEnd)
				{
					yield return null;
				}
			}

			if (_atEnd)
			{
				forcedTargetStampActivePercent = 0;

				chosenCoroutineIsRunning = false;
				
				ContinueButton.SetActive(true);

				// Reserves a fixed 135 of extra scroll height and recomputes any auto scroll for
				// the new size.
				postcardScrollRect.SetScrollContentSize(135);
				postcardScrollRect.RecalculateAutoScrollAfterResize();
				
				Graphic[] children = ContinueButton.GetComponentsInChildren<Graphic>();

				OnContinueButtonActive?.Invoke();
				
				for (int i = 0; i < children.Length; i++)
				{
					// Each Graphic under the button fades in from 0 over 0.5 s.
					children[i].DOFade(1, 0.5f).From(0);
				}
			}
			else
			{
				forcedTargetStampActivePercent = -1;
			}

			chosenCoroutineIsRunning = false;
		}

		/// <summary>
		/// Puts the panel into the same end state as the chosen routine's end branch, and also
		/// removes the preview overlay instantly.
		/// </summary>
		private void CheckForWeirdEarlyEndingCards()
		{
			_atEnd = DataModel.Instance.InkFindPostcardCompleteChoice() != null;

			if (!_atEnd)
			{
				return;
			}
			
			postcardScrollRect.SetScrollContentSize(135);

			stampCarousel.pause = true;
			
			stampPreviewText.fadeInOverlay.InstantRemove();
			
			forcedTargetStampActivePercent = 0;
			
			chosenCoroutineIsRunning = false;
				
			ContinueButton.SetActive(true);
			
			Graphic[] children = ContinueButton.GetComponentsInChildren<Graphic>();

			OnContinueButtonActive?.Invoke();

			for (int i = 0; i < children.Length; i++)
			{
				children[i].DOFade(1, 0.5f).From(0);
			}
		}

		
		/// <summary>
		/// Hides every template, then fills the carousel from the current postcard's stamps. A
		/// stamp with no choice and type Count uses slot 5. A second stamp of a type already in use
		/// gets a clone under the template's parent.
		/// </summary>
		private void SetupStamps()
		{
			selectionChangedSinceStampsSetup = false;
			
			for (int i = 0; i < stampScriptsByType.Length; i++)
			{
				stampScriptsByType[i].gameObject.SetActive(false);
			}
			
			stampCarousel.ClearCurrentStamps();
			
			foreach (var stamp in DataModel.Instance.AtPostcard.Stamps)
			{
				StampScript stampScriptPrefab;

				if (stamp.RelevantChoice == null && stamp.stampType == StampTypes.Count)
				{
					stampScriptPrefab = stampScriptsByType[5];
				}
				else
				{
					stampScriptPrefab = stampScriptsByType[(int)stamp.stampType];
				}

				if (stampScriptPrefab.gameObject.activeSelf)
				{
					stampScriptPrefab = Instantiate(stampScriptPrefab, stampScriptPrefab.transform.parent);
				}
				
				stampScriptPrefab.Init(stamp);

				stampCarousel.AddStamp(stampScriptPrefab);
			}
			
			stampCarousel.SetupContainerHeights();
			stampCarousel.PlayIntro();
			
			stampPreviewText.Reset();

			if (DataModel.Instance.AtPostcard.Stamps.Count > 0)
			{
				// The preview starts out holding the last stamp's full text.
				stampPreviewText.myTextMesh.text = DataModel.Instance.AtPostcard.Stamps[DataModel.Instance.AtPostcard.Stamps.Count - 1].FullText;
			}
		}
		
		/// <summary>
		/// Returns at once if already complete. Otherwise it either triggers the act title or hands
		/// the final choice to the map or the director, never both, then starts the slide-out.
		/// </summary>
		public void CompletePostcard()
		{
			if (_complete)
			{
				return;
			}
			
			GlobalEvents.Instance.Invoke(GlobalEvent.EndOfPostcard);

			myState = ControllerStates.Open;
			
			Location     loc = DataModel.Instance.AtLocation;
			bool         actTitleTriggered = false;
			
			// The act title fires only for an act-triggering location that hasn't shown it yet,
			// when the director says to wait and the map is not holding for the postcard.
			if (loc.TriggerAct && !DataModel.Instance.ActTitleTriggeredThisLocation && MainDirector.Instance.ShouldLocationTransitionWait())
			{
				if (MapController.Instance == null || !MapController.Instance.isHoldingForPostcard)
				{
					DataModel.Instance.TriggeringActTitle(loc.Story, loc.ActNumber, _currentPostcard.FinalChoice);
					actTitleTriggered = true;
				}
			}
			
			if (!actTitleTriggered)
			{
				if (MapController.Instance != null && MapController.Instance.isHoldingForPostcard)
				{
					MapController.Instance.ResumeMapAfterBreakout(_currentPostcard.FinalChoice);
				}
				else
				{
					MainDirector.Instance.RequestChoice(_currentPostcard.FinalChoice);
				}
			}
			
			_complete = true;
			Close(null);
			BranchTextRevealer.enabled       = false;
		}
		
		/// <summary>
		/// Runs when the slide-out finishes. Deactivating the object runs OnDisable, which clears
		/// the blur and the sketch subscription. The scene advances only in PostcardState with no
		/// map holding, and not when the game is ending.
		/// </summary>
		private void FinaliseClose()
		{
			_complete = true;
			
			myBranchStringBuilder.Clear();
			BranchTextTMP.SetInkText("");
			OnPostcardCloseComplete?.Invoke();
			gameObject.SetActive(false);
			
			LocationController.Instance.ShowSelectState(false);

			BranchTextRevealer.enabled = false;
			
			myState = ControllerStates.Closed;

			if (MainDirector.Instance.EndingGame)
			{
				LocationController.Instance.BackgroundTransition.Transition(false, DataModel.Instance.AtLocation.type);
			}
			else if (SceneDirector.Instance.CurrentState.name == "PostcardState")
			{
				if (MapController.Instance == null || (MapController.Instance != null && !MapController.Instance.isHoldingForPostcard))
				{
					SceneDirector.Instance.Next();
				}
			}

			DealWithKotmInterlakenSeaplane();
		}

		/// <summary>
		/// Slides the panel one unit down with InBack; completing the min-anchor tween calls
		/// FinaliseClose.
		/// </summary>
		private void Close(Action onComplete)
		{
			_complete = true;
			myState = ControllerStates.Closing;
			
			postcardPanelRectTransform.DOAnchorMin(postcardPanelRectTransform.anchorMin + Vector2.down, TweenTime)
				.SetEase(Ease.InBack).OnComplete(FinaliseClose);
			postcardPanelRectTransform.DOAnchorMax(postcardPanelRectTransform.anchorMax + Vector2.down, TweenTime)
				.SetEase(Ease.InBack);
		}

		/// <summary>
		/// During an auto scroll, updates are ignored while the percentage lies below the current
		/// value with positive velocity, or above it with negative velocity. Without auto scroll,
		/// scrolling past the target releases the hold.
		/// </summary>
		public void OnContentScrollValueChanged(Vector2 scrollPosition)
		{
			float percentageOverTheBottom =  postcardScrollRect.GetPercentageOverTheBottom(0.01f);
			
			if (postcardScrollRect.IsAutoScrolling())
			{
				if (percentageOverTheBottom < currentStampActivePercent && postcardScrollRect.GetVelocity() > 0.001f)
				{
					return;
				}

				if (percentageOverTheBottom > currentStampActivePercent && postcardScrollRect.GetVelocity() < -0.001f)
				{
					return;
				}
			}
			else
			{
				if (holdStampActivePercentUntilManualScrollUp && !chosenCoroutineIsRunning && targetStampActivePercent < percentageOverTheBottom)
				{
					holdStampActivePercentUntilManualScrollUp = false;
				}
			}

			targetStampActivePercent = percentageOverTheBottom;
		}

		/// <summary>
		/// The pivot x runs from 2 at 0 to 0.5 at 1, so 0.5 gives 1.25. The notifier shows below
		/// 0.1 unless at the end within 15 of the bottom, and hides above 0.9 or at that end point.
		/// Between those values it stays as it was.
		/// </summary>
		private void SetStampUIActivePercent(float activePercent)
		{
			currentStampActivePercent = Mathf.Clamp01(activePercent);
			
			tempVector2 = StampCarouselRect.pivot;
			tempVector2.x = Mathf.Lerp(2, .5f, currentStampActivePercent);
			StampCarouselRect.pivot = tempVector2;

			if (activePercent < 0.1f && (!_atEnd || (_atEnd && !postcardScrollRect.IsAtEnd(15))))
			{
				showingScrollDownNotifierImage = true;
			}
			else if (activePercent > 0.9f || (_atEnd && postcardScrollRect.IsAtEnd(15)))
			{
				showingScrollDownNotifierImage = false;
			}

			// The preview fade is left to the chosen routine while it runs.
			if (chosenCoroutineIsRunning)
			{
				return;
			}
			
			stampPreviewText.FadeInByPercent(currentStampActivePercent);
		}
		
		/// <summary>
		/// At "9Interlaken", every close is counted even when the seaplane wasn't tapped. A tap
		/// plays breakdown on the first close and takeoff on the second, each when its clip
		/// finishes loading, and every tap is consumed.
		/// </summary>
		private void DealWithKotmInterlakenSeaplane()
		{
			if (LocationController.Instance.CurrentLocation.InkVarName == "9Interlaken")
			{
				_timesDonePostcardClose++;
				var seaplaneAnimator = FindObjectsOfType<Animator>().FirstOrDefault(a=>a.runtimeAnimatorController.name == "SeaplaneAnimator");
				if (!SeaplaneWasTapped)
				{
					return;
				}

				AsyncOperationHandle<AudioClip> handle;
				if (seaplaneAnimator != null && _timesDonePostcardClose == 1)
				{
					seaplaneAnimator.SetInteger(_postTap, 1);

					handle = Addressables.LoadAssetAsync<AudioClip>("propeller_breakdown");
					_seaplaneClipHandles.Add(handle);
					handle.Completed += (loadedHandle) =>
					{
						AudioClip clip = loadedHandle.Result;
						AudioManager.Instance.PlayClipOnSource(AudioSourceType.UIEffect, clip,1);
					};

				}
				
				if (seaplaneAnimator != null && _timesDonePostcardClose == 2)
				{
					seaplaneAnimator.SetInteger(_postTap, 2);
					
					handle = Addressables.LoadAssetAsync<AudioClip>("propeller_takeoff");
					_seaplaneClipHandles.Add(handle);
					handle.Completed += (loadedHandle) =>
					{
						AudioClip clip = loadedHandle.Result;
						AudioManager.Instance.PlayClipOnSource(AudioSourceType.UIEffect, clip,1);
					};
				}

				SeaplaneWasTapped = false;
			}
		}
		
		/// <summary>
		/// The parameter hash is computed once and shared by all instances.
		/// </summary>
		private static readonly    int    _postTap                   = Animator.StringToHash("PostTap");
	}
}
