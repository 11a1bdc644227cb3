/*
 * Each LateUpdate moves a CanvasGroup's alpha toward 0 or 1 by frame-rate-scaled interpolation,
 * suppresses raycasts while fading and calls an optional one-shot callback at the end. Fades are
 * requested directly or by string key. Keys are counted, so the group fades out only after every
 * key that faded it in has released it.
 */
using System;
using System.Collections.Generic;
using Core.Arch.Utilities;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class FadeScript : MonoBehaviour
    {
        /// <summary>
        /// Fraction of the remaining alpha gap closed per second, multiplied by Time.deltaTime to
        /// form the Lerp factor.
        /// </summary>
        public float SmoothSpeed;

        #region PRIVATE FIELDS
        CanvasGroup canvasGroup;
        bool fadeAlpha = false;
        float alphaTarget = 0;
        bool isFadedIn = false;
        bool originalCanvasBlocksRaycast;
        #endregion

        #region EVENT
        /// <summary>
        /// Holds at most one callback: a later non-null argument replaces it, and it is cleared
        /// after firing.
        /// </summary>
        Action OnComplete;
        #endregion

        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            originalCanvasBlocksRaycast = canvasGroup.blocksRaycasts;
        }

        public void FadeIn( Action onComplete = null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            alphaTarget = 1;
            fadeAlpha = true;
            // Set when the fade is requested, not when it finishes, so keyed FadeIn calls made
            // during a fade-in do not restart it.
            isFadedIn = true;

            if(onComplete != null)
                OnComplete = onComplete;
        }

        public void FadeOut( Action onComplete = null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            alphaTarget = 0;
            fadeAlpha = true;
            isFadedIn = false;

            if(onComplete != null)
                OnComplete = onComplete;
        }

        /// <summary>
        /// Keys currently holding the group visible; a duplicate key is ignored, and an unknown key
        /// passed to FadeOut does nothing.
        /// </summary>
        List<string> objectsFadingFor = new List<string>();
        public void FadeIn( string str)
        {
            if(objectsFadingFor.Contains(str))
                return;
            
            objectsFadingFor.Add(str);
            
            if(!isFadedIn)
                FadeIn();
        }

        public void FadeOut( string str)
        {
            if(!objectsFadingFor.Contains(str))
                return;
            
            objectsFadingFor.Remove(str);
            
            if(objectsFadingFor.Count == 0)
                FadeOut();
        }

        void LateUpdate()
        {
            if(!fadeAlpha)
                return;

            if(originalCanvasBlocksRaycast)
                canvasGroup.blocksRaycasts = false;

            InterpolateAlpha();

            //If it's close enough, we can set it equal.
            if(Utilities.FloatComparison( canvasGroup.alpha, alphaTarget, 0.1F))
            {
                // Lerp only approaches the target: with SmoothSpeed 5 at 60 fps each frame closes
                // about 8% of the gap. Alpha is therefore snapped once within tolerance, raycast
                // blocking is restored and the callback runs.
                canvasGroup.alpha = alphaTarget;
                canvasGroup.blocksRaycasts = originalCanvasBlocksRaycast;

                fadeAlpha = false;

                if(OnComplete != null)
                {
                    OnComplete();
                    OnComplete = null;
                }
            }
        }

        void InterpolateAlpha()
        {
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, alphaTarget, SmoothSpeed * Time.deltaTime);
        }

    }
}
