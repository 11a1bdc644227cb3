/*
 * Fits a main UI RectTransform to the screen's aspect ratio. CalculateRatioMode captures the
 * rect's designed size, position and offsets on its first call. After that, each resolution change
 * sorts the canvas height-to-width ratio into three cases: very wide screens are scaled down, tall
 * screens get a fixed-height centred panel, and the rest restore the stored layout. The anchor
 * getters report the anchors each display type uses. The visibility helpers hide objects by
 * zeroing their scale.
 */
using Core.Arch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Core.Control.Controllers
{
	public class BaseController : MonoBehaviour
	{
		private bool firstRatioCalculation = true;
		/// <summary>
		/// Starting at zero makes the first CalculateRatioMode call always recalculate on any real
		/// screen size.
		/// </summary>
		private Vector2Int lastScreenRes = Vector2Int.zero;

		public enum DisplayTypes { Standard, ClampedWidescreen, FixedSizeCanvasScaled}

		[Header("Base Controller")]
		public DisplayTypes displayType;
		/// <summary>
		/// These four values are captured once and used as the designed layout that every mode
		/// scales or restores.
		/// </summary>
		Vector2 RatioCalculatorTargetSize;
		Vector2 RatioCalculatorTargetPosition;
		Vector2 RatioCalculatorTargetOffsetMin;
		Vector2 RatioCalculatorTargetOffsetMax;
		public RectTransform mainObjectRectTran;
		public Canvas currentCanvas;

		//set the visiblity of a gameobject
		protected static void SetVisiblity(GameObject go, bool set)
		{
			// A zero scale hides the object while leaving it active, so its components keep
			// running.
			go.transform.localScale = set ? new Vector3(1, 1, 1) : new Vector3(0, 0, 0);
		}
		//set the visiblity of a image
		protected static void SetVisiblity(Image im, bool set)
		{
			im.transform.localScale = set ? new Vector3(1, 1, 1) : new Vector3(0, 0, 0);
		}
		//set the text of a gameobject's child text
		protected void SetText(GameObject go, string input, bool appendWithNewLine = false)
		{
			// Appending always adds a newline before the input, even to empty text. Both branches
			// use the first TextMeshProUGUI found on the object or its children.
			if (appendWithNewLine)
			{
				TextMeshProUGUI source = go.GetComponentInChildren<TextMeshProUGUI>();
				source.text += "\n" + input;
			}
			else
			{
				go.GetComponentInChildren<TextMeshProUGUI>().text = input;
			}
		}


		/// <summary>
		/// FixedSizeCanvasScaled anchors to the centre point (0.5, 0.5). The other types stretch
		/// from 0 to 1.
		/// </summary>
		public Vector2 GetIdealAnchorMinForDisplayType()
		{
			switch (displayType)
			{
				case DisplayTypes.ClampedWidescreen:
					return Vector2.zero;
				case DisplayTypes.FixedSizeCanvasScaled:
					return (Vector2.one) * 0.5f;
				default:
					return Vector2.zero;
			}
		}
		public Vector2 GetIdealAnchorMaxForDisplayType()
		{
			switch (displayType)
			{
				case DisplayTypes.ClampedWidescreen:
					return Vector2.one;
				case DisplayTypes.FixedSizeCanvasScaled:
					return (Vector2.one) * 0.5f;
				default:
					return Vector2.one;
			}
		}

		public void StoreInitialRatioData()
		{
			if (firstRatioCalculation)
			{
				RatioCalculatorTargetSize = mainObjectRectTran.sizeDelta;
				RatioCalculatorTargetPosition = mainObjectRectTran.anchoredPosition;
				RatioCalculatorTargetOffsetMin = mainObjectRectTran.offsetMin;
				RatioCalculatorTargetOffsetMax = mainObjectRectTran.offsetMax;
				firstRatioCalculation = false;
			}
		}
		public void CalculateRatioMode()
		{
			StoreInitialRatioData();

			// The stored data is captured before this check, so it is recorded even when no layout
			// change follows.
			if(lastScreenRes.x == Screen.width&& lastScreenRes.y==Screen.height)
			{
				return;
			}

			lastScreenRes.x = Screen.width;
			lastScreenRes.y = Screen.height;

			RectTransform canvasRect = currentCanvas.GetComponent<RectTransform>();

			// The stored sizeDelta is added to the canvas size, giving the rect's full designed
			// size.
			Vector2 canvasSize = canvasRect.sizeDelta;
			canvasSize.x += RatioCalculatorTargetSize.x;
			canvasSize.y += RatioCalculatorTargetSize.y;

			float resolutionThreshold1 = 0.38f;//Largest possible Height/width ratio at which this UI will initiate letter boxing.
			float resolutionThreshold2 = 0.52441406f;//Smallest possible Height/width ratio at which this UI will be displayed at a fixed canvas resolution.
		
			
				//Calculated at 4:2.1
			

			float ratio = canvasSize.y / canvasSize.x;


			// Very wide case, e.g. ratio 0.285 gives innerRatio 0.75. The rect is scaled to 0.75,
			// its top offset is scaled by 0.75, and its bottom offset drops by half the canvas
			// height times 0.25.
			if (ratio < resolutionThreshold1)
			{
				displayType = DisplayTypes.ClampedWidescreen;

				//Calculating theh source ration as a 0-1
				float innerRatio = ratio / resolutionThreshold1;

				//changing thelocal scale
				mainObjectRectTran.localScale = Vector2.one * innerRatio;
				mainObjectRectTran.anchorMin = Vector2.zero;
				mainObjectRectTran.anchorMax = Vector2.one;

				Vector2 cur_OffsetMax = RatioCalculatorTargetOffsetMax;
				cur_OffsetMax.y = RatioCalculatorTargetOffsetMax.y * innerRatio;
				mainObjectRectTran.offsetMax = cur_OffsetMax;

				Vector2 cur_OffsetMin = RatioCalculatorTargetOffsetMin;
				cur_OffsetMin.y = cur_OffsetMin.y - ((canvasRect.sizeDelta.y * (1f - innerRatio)) * 0.5f);
				mainObjectRectTran.offsetMin = cur_OffsetMin;
			}
			else if (ratio > resolutionThreshold2)
			{
				Vector2 cur_AnchoredPosition	= RatioCalculatorTargetPosition;
				Debug.Log(ratio);
				// Tall case: t runs from 0 at ratio 1.333 to 1 at 0.5244 and is clamped outside
				// that range. The Y position blends from 50 toward the stored Y by t cubed, so
				// ratio 0.5244 keeps the stored Y and ratio 1.333 or taller uses 50.
				float innerRatioPosition = Mathf.InverseLerp(1.3333334f, resolutionThreshold2, ratio);
				cur_AnchoredPosition.y = Mathf.Lerp(50f, cur_AnchoredPosition.y, Mathf.Pow(innerRatioPosition, 3));
				mainObjectRectTran.anchoredPosition = cur_AnchoredPosition;

				// The position updates on every resolution change, but the full re-layout runs
				// only when entering this mode.
				if(displayType != DisplayTypes.FixedSizeCanvasScaled)
				{
					mainObjectRectTran.offsetMin = RatioCalculatorTargetOffsetMin;
					mainObjectRectTran.offsetMax = RatioCalculatorTargetOffsetMax;
					mainObjectRectTran.localScale = Vector2.one;
					mainObjectRectTran.anchorMin = mainObjectRectTran.anchorMax = Vector2.one * 0.5f;

					Vector2 cur_SizeDelta = canvasSize;
					// Height is fixed to width times the threshold, e.g. width 1920 gives
					// 1006.875.
					cur_SizeDelta.y = cur_SizeDelta.x * resolutionThreshold2;
					mainObjectRectTran.sizeDelta = cur_SizeDelta;
					
					displayType = DisplayTypes.FixedSizeCanvasScaled;
				}
			}
			else
			{
				// Middle range: every captured value is restored, undoing either of the other
				// modes.
				mainObjectRectTran.localScale = Vector2.one;
				mainObjectRectTran.anchorMin = Vector2.zero;
				mainObjectRectTran.anchorMax = Vector2.one;
				mainObjectRectTran.offsetMin = RatioCalculatorTargetOffsetMin;
				mainObjectRectTran.offsetMax = RatioCalculatorTargetOffsetMax;
				mainObjectRectTran.sizeDelta = RatioCalculatorTargetSize;
				mainObjectRectTran.anchoredPosition = RatioCalculatorTargetPosition;
				displayType = DisplayTypes.Standard;
			}
		}
	}
}
