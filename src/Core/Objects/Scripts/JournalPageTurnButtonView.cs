/*
 * Animates a page-turn control. Open activates the object, grows the paper fold back to its
 * authored scale with an overshoot and fades the arrow in after delays. Close shrinks and hides
 * both, then deactivates the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Core.Objects.Classes;

namespace Core.Objects.Scripts
{
    public class JournalPageTurnButtonView : MonoBehaviour
    {
        public RectTransform  paperFoldTransform;
        public Image          arrowImage;
        public Button         myButton;

        Vector3 targetScale;
        void Awake()
        {
            // The authored scale is captured once as the target that Open grows back to.
            targetScale = paperFoldTransform.localScale;
        }

        public void Open()
        {
            gameObject.SetActive(true);

            // Running tweens are killed first, so two tweens never drive the same property when
            // Open and Close interrupt each other.
            paperFoldTransform.DOKill();
            arrowImage.DOKill();

            paperFoldTransform
                .DOScale(targetScale, 1f)
                .SetEase(Ease.OutBack, 1.1f)
                .SetDelay(1.0f);

            arrowImage
                .DOFade(0.6f, 3.5f)
                .SetDelay(1.6f);           
        }

        public void Close()
        {        
            paperFoldTransform.DOKill();
            paperFoldTransform
                   .DOScale(Vector3.zero, 0.4f)
                   .SetEase(Ease.OutExpo, 0.8f)
                   .OnComplete(CloseInstant);

            arrowImage.DOKill();
            arrowImage.DOFade(0, 0.1f);
        }

        public void CloseInstant()
        {
            paperFoldTransform.DOKill();
            arrowImage.DOKill();

            paperFoldTransform.localScale = Vector3.zero;
            arrowImage.color = Color.clear;

            gameObject.SetActive(false);
        }
    }
}
