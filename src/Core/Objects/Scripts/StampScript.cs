/*
 * Drives one stamp's UI. Init binds a Stamp and resets its visuals. SetCompactAmount squashes the
 * stamp between two heights and tints it. SetHighlight tweens a highlight image in and out, and
 * HideAfterUse marks the stamp as spent. HideAfterUse disables stampImage, and that shared flag
 * makes SetHighlight and SetCompactAmount do nothing until Init runs again.
 */
using Core.Objects.Classes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class StampScript : BaseScript
    {

        [Header("Stamp Properties")]

        [HideInInspector]
        public Stamp myStamp;

        [Header("Audio")]

        public AudioClip StampAudioClip;
        public AudioClip StampMoveAudioClip;

        [Header("Local Objects")]

        public Button StampImageButton;
        public RectTransform StampImageRt;
        public RectTransform StampHighlightImageRt;
        public Image stampImage;
        public Image stampHighlightImage;
        public RectTransform rectTran;

        /// <summary>
        /// Full height of the stamp's rect. SetCompactAmount maps lerpAmount 1 to this height and 0
        /// to STAMP_HEIGHT_SQUASHED.
        /// </summary>
        public const float STAMP_HEIGHT = 238;
        public const float STAMP_HEIGHT_SQUASHED = 110;

        public Color sheenColorOdd;
        public Color sheenColorEven;
        public Color highlightColor;

        private bool _highlighted = false;
        [HideInInspector]
        public bool isOdd = false;

        private Vector2 tempVector2;
        
        public void SetHighlight(bool highlighted)
        {

            // Acts only when the state changes. The new state is stored even for a used stamp, so
            // a later Init starts from a known value.
            if (_highlighted != highlighted)
            {

                _highlighted = highlighted;

                if (!stampImage.enabled)
                {
                    return;
                }

                stampHighlightImage.enabled = true;

                if (_highlighted)
                {
                    // Target scale is (1.1, 0.9, 0.9), which gives a slightly widened highlight.
                    StampHighlightImageRt.DOScale((Vector3.one * 0.9f + Vector3.right * 0.2f), 0.25f);
                }
                else
                {
                    StampHighlightImageRt.DOScale(Vector3.zero, 0.25f);
                }
                
            }
            
        }

        public void SetCompactAmount(float lerpAmount)
        {
            
            if (!stampImage.enabled)
            {
                return;
            }
            
            tempVector2 = rectTran.sizeDelta;
            tempVector2.y = Mathf.Lerp(STAMP_HEIGHT_SQUASHED, STAMP_HEIGHT, lerpAmount);
            rectTran.sizeDelta = tempVector2;

            tempVector2.x = StampImageRt.localScale.x;
            // tempVector2.y still holds the new height, so the image's y scale becomes x scale
            // times height over 238. At x scale 1 and lerpAmount 0 that is 110/238, about 0.46.
            tempVector2.y = (tempVector2.x * tempVector2.y ) / STAMP_HEIGHT;
            StampImageRt.localScale = tempVector2;

            if (isOdd)
            {
                stampImage.color = Color.Lerp(sheenColorOdd, Color.white, lerpAmount);
            }
            else
            {
                stampImage.color = Color.Lerp(sheenColorEven, Color.white, lerpAmount);
            }
        }
        
        public void Init(Stamp stamp)
        {
            
            // The highlight Image and its starting colour are fetched once, so later Init calls
            // can restore that colour after HideAfterUse has tinted it.
            if (stampHighlightImage == null)
            {
                stampHighlightImage = StampHighlightImageRt.GetComponent<Image>();
                highlightColor = stampHighlightImage.color;
            }
            
            myStamp = stamp;
             
            stampImage.enabled = true;
            StampHighlightImageRt.localScale = Vector3.zero;
            stampHighlightImage.color = highlightColor;
            SetHighlight(false);
        }

        internal void HideAfterUse()
        {
            stampImage.enabled = false;

            // The highlight grows to full size and fades to a colour three quarters of the way
            // from red to grey, showing the stamp as used.
            stampHighlightImage.enabled = true;
            StampHighlightImageRt.DOScale(Vector3.one, 0.125f);
            stampHighlightImage.DOColor(Color.Lerp(Color.red, Color.grey, 0.75f), 0.2f);
        }
    }
}
