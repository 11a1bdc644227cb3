/*
 * Drives one postcard preview line. Its colour follows a stamp-activation percent or a one-second
 * fade coroutine, and a tap button appears once activation is high. PlayChosenOutro italicises,
 * recolours and raises the chosen line and locks its colour. Reset restores the start position and
 * unlocks the colour for reuse.
 */
using Core.Arch;
using Core.Arch.Models;
using Core.Extensions.TMProExtensions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ArabicSupport;
using UnityEngine.Assertions;

namespace Core.Objects.Scripts
{
    public class PostcardPreviewTextScript : MonoBehaviour
    {
        public InkTextMeshProUGUI myTextMesh;
        public TextFadeInOverlayScript fadeInOverlay;
        float startAnchorY;
        Color fadeTargetColor, fadeStartColor, stampPreviewTextColor, stampPreviewTextColorClear;
        Vector2 tempVector2;
        float percentOfFade;
        internal bool waitForFadeIn = false;
        private bool colorLocked;
        Coroutine fadeCoroutine;
        private bool awakeCalled;
        public Button myButton;
        public RectTransform myButtonRect;
        
        private void Awake()
        {
            // Reset may call Awake before Unity does; the flag keeps the start anchor and colours
            // from being captured a second time.
            if(awakeCalled)
                return;
            
            startAnchorY = myTextMesh.rectTransform.anchoredPosition.y;
            
            stampPreviewTextColor = myTextMesh.color;
            stampPreviewTextColor.a = 1;
            
            stampPreviewTextColorClear = stampPreviewTextColor;
            stampPreviewTextColorClear.a = 0;

            awakeCalled = true;
        }

        private void OnEnable()
        {
            // A coroutine stopped by deactivation never clears its own handle; without this,
            // FadeToColour would never start another.
            fadeCoroutine = null;
        }

        void OnDisable() {
            myButton.gameObject.SetActive(false);
        }
        
        public void FadeToColour(Color fadeTo)
        {
            fadeStartColor = myTextMesh.color;
            fadeTargetColor = fadeTo;
            percentOfFade = 0f;
            // A running fade is retargeted from the current colour and restarted at 0 rather than
            // duplicated.
            if (fadeCoroutine == null)
            {
                fadeCoroutine = StartCoroutine(FadeCoroutine());
            }
        }
        
        IEnumerator FadeCoroutine()
        {
            percentOfFade = 0;
            // percentOfFade rises by deltaTime each frame, so a fade lasts about a second and ends
            // exactly on the target.
            while (percentOfFade < 1)
            {
                myTextMesh.color = Color.Lerp(fadeStartColor, fadeTargetColor, percentOfFade);
                yield return null;
                percentOfFade += Time.deltaTime;
            }
            myTextMesh.color = fadeTargetColor;
            fadeCoroutine = null;
        }

        public void StampTextAnimateClear()
        {
            if (fadeCoroutine != null)
            {
                StopCoroutine(fadeCoroutine);
                fadeCoroutine = null;
            }
        }
 
        public bool IsStampTextAnimating()
        {
            return fadeCoroutine != null;
        }

        internal void PlayChosenOutro(float targetYAnchor, Color branchTextColor)
        {
            myButton.gameObject.SetActive(false);

            if (!Singleton<DataModel>.Instance.Language.ArabicSupport && !Singleton<DataModel>.Instance.Language.NoItalics)
            {
                myTextMesh.SetInkText("<i>" + myTextMesh.GetInkText() + "</i>");
            }
            
            FadeToColour(branchTextColor);
            // The lock turns FadeInByPercent into a no-op until Reset, so the outro colour holds.
            colorLocked = true;
            // Moves only upward from the start anchor: over 0.5 seconds, after a 0.5-second delay.
            if (targetYAnchor > startAnchorY)
            {
                myTextMesh.rectTransform.DOAnchorPosY(targetYAnchor, 0.5f).SetDelay(0.5f);
            }
        }

        internal void Reset() {
            if (!awakeCalled)
            {
                Awake();
            }

            myButton.gameObject.SetActive(false);

            colorLocked = false;
            myTextMesh.enabled = false;
            // Killing the tween before restoring y stops an outro slide from carrying on.
            myTextMesh.rectTransform.DOKill(false);
            
            tempVector2 = myTextMesh.rectTransform.anchoredPosition;
            tempVector2.y = startAnchorY;
            myTextMesh.rectTransform.anchoredPosition = tempVector2;
        }

        internal float GetHeight()
        {
            return myTextMesh.GetPreferredValues().y;
        }
  
        internal void FadeInByPercent(float currentStampActivePercent)
        {
            if (colorLocked)
                return;
            
            if (IsStampTextAnimating())
            {
                // While a fade runs, only its target changes. At 0.5 activation, the result is the
                // opaque colour at half alpha.
                fadeTargetColor = Color.Lerp(stampPreviewTextColorClear, stampPreviewTextColor, currentStampActivePercent);
            }
            else
            {
                myTextMesh.color = Color.Lerp(stampPreviewTextColorClear, stampPreviewTextColor, currentStampActivePercent);
            }
            // The button shows above 0.75 activation: it is hidden at 0.75 and shown at 0.8.
            myButton.gameObject.SetActive(currentStampActivePercent > 0.75f);
        }
        
        internal void SetTextAndFadeIn(ref string fullText, float currentActivePercent, float extraDelay = 0f)
        {
            myTextMesh.enabled = true;
            myTextMesh.SetInkText(fullText);

            // Below 0.1 activation, the colour is left to FadeInByPercent.
            if (currentActivePercent >= 0.1f)
            {
                FadeToColour(stampPreviewTextColor);
                myButton.gameObject.SetActive(true);
            }

            float preferredHeight = myTextMesh.GetPreferredValues().y;
            fadeInOverlay.SetHeightAndPlay(preferredHeight, extraDelay);
            // The button's height matches the text's preferred height, so the tap area covers the
            // text.
            myButtonRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, preferredHeight);
        }
    }
}
