/*
 * Shows a top and a bottom fade image over a ScrollRect and tweens them in or out with DOTween as
 * the content scrolls. Start hides both images and hooks ListenEvent to the scroll event.
 * ListenEvent then compares the content's anchored y with the viewport and content heights. The
 * showTop and showBottom flags record each fade's last target, so a tween starts only when that
 * target changes.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Control {
	public class ScrollFader : MonoBehaviour {
		public Image TopFade;
		public Image BottomFade;

		public ScrollRect ScrollRect;

		/// <summary>
		/// Set to a content y near which the top fade is kept hidden; -1 turns this off.
		/// </summary>
		internal int removeFadeIfScrollNear = -1;
		private float removeFadeIfScrollNearThreshold = 42f;

		private bool showTop;
		private bool showBottom;

		void Start() {
			TopFade.gameObject.SetActive(false);
			BottomFade.gameObject.SetActive(false);

			ScrollRect.onValueChanged.AddListener((Vector2 c) => ListenEvent());
		}

		private void SetTopInactive() {
			TopFade.gameObject.SetActive(false);
		}

		private void SetBottomInactive() {
			BottomFade.gameObject.SetActive(false);
		}

		void ListenEvent() {
			// With removeFadeIfScrollNear = 500, y = 480 gives 20, which is below 42, so this is
			// true; y = 501 gives -1, which is below -0.5, so this is false.
			bool removeFadeInfo = removeFadeIfScrollNear != -1 && removeFadeIfScrollNear - ScrollRect.content.anchoredPosition.y < removeFadeIfScrollNearThreshold && removeFadeIfScrollNear - ScrollRect.content.anchoredPosition.y >= -0.5f;

			if (!removeFadeInfo && ScrollRect.content.anchoredPosition.y > 1f) {
				if (!showTop) {
					showTop = true;
					// DOKill(false) stops a running hide tween without completing it, so its
					// OnComplete cannot deactivate the image after it is shown again.
					TopFade.rectTransform.DOKill(false);
					TopFade.gameObject.SetActive(true);
					TopFade.rectTransform.DOScaleY(1f, 0.5f);
				}
			}

			if (ScrollRect.content.anchoredPosition.y < 0 || (removeFadeInfo && showTop)) {
				if (showTop) {
					showTop = false;
					TopFade.rectTransform.DOKill(false);
					float duration = removeFadeInfo ? 0.25f : 0.25f;
					TopFade.rectTransform.DOScaleY(0.0f, duration).OnComplete(SetTopInactive);
				}
			}

			if (!showBottom) {
				// With a viewport of 400 and content of 1000, y = 590 shows the fade (992 < 1000),
				// while the +2 here and +1 below keep it from flickering near the end.
				if (ScrollRect.content.anchoredPosition.y + ScrollRect.viewport.rect.height + 2 < ScrollRect.content.rect.height) {
					showBottom = true;
					BottomFade.rectTransform.DOKill(false);
					BottomFade.gameObject.SetActive(true);
					BottomFade.rectTransform.DOScaleY(1f, 0.5f);
				}
			}

			if (showBottom) {
				if (ScrollRect.content.anchoredPosition.y + ScrollRect.viewport.rect.height + 1 >= ScrollRect.content.rect.height) {
					showBottom = false;
					BottomFade.rectTransform.DOKill(false);
					BottomFade.rectTransform.DOScaleY(0.0f, 1f).OnComplete(SetBottomInactive);
				}
			}
		}
	}
}
