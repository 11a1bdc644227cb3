/*
 * Plays a sequence of splash screens before handing over to the next scene. OnEnable picks the
 * arcade artwork for the screen's aspect ratio, removes the arcade and mobile-only entries from
 * the list, and starts at SplashScreenNumber. Each item may play music and a prepared video, then
 * fades in, holds for SecondsToWaitMidway and fades out. The fade-out callback advances to the
 * next item, and after the last one SceneDirector moves on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Apple.Arcade;
 
 using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Control.Directors;
using Core.Objects.Scripts;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = System.Object;


namespace Core.Control.Controllers
{
    public class SplashController : MonoBehaviour
    {
        [SerializeField] private FairPlayArcadeWrapper _fairPlayArcadeWrapper;
        [SerializeField]
        public List<SplashItem> SplashItems = new List<SplashItem>();

        /// <summary>
        /// This index counts only the entries left after OnEnable's removals. FinaliseCloseSplash
        /// advances it, and Complete resets it to 0.
        /// </summary>
        public int SplashScreenNumber;
        public UnityEngine.UI.Image AppleArcadeSplash;

        public GameObject AppleArcadeSplashReactive;

        public Sprite NinteenPointFiveByNine;
        public Sprite SixteenByNine;
        public Sprite SixteenByTen;
        public Sprite FourPointThreeByThree;
        public Sprite FourByThree;
        private void OnEnable()
        {
            ResolveAppleArcadeScreen();
 
            // First throws if nothing matches, so the list must hold at least one IsAppleArcade
            // item and one IsMobileDeviceOnly item. Only the first match of each is removed, and
            // the list is changed in place.
            SplashItem appleArcade = SplashItems.First(x => x.IsAppleArcade);
            SplashItems.Remove(appleArcade);
            SplashItem mobileDeviceOnly = SplashItems.First(x => x.IsMobileDeviceOnly);
            SplashItems.Remove(mobileDeviceOnly);
            StartSplash(SplashItems[SplashScreenNumber]);
        }


        private void OnLoopPoint(VideoPlayer source)
        {
            // Unsubscribing makes this a one-shot handler: the video is stopped and its clip
            // released the first time it reaches its end.
            source.loopPointReached -= OnLoopPoint;
            source.Stop();
            source.clip = null;
            source.enabled = false;
        }
        
        private void StartSplash(SplashItem item)
        {
            StartCoroutine(ProcessSplash(item));
        }
        
        private IEnumerator ProcessSplash(SplashItem item)
        {
            if (item.Audio)
            {
                Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.Music, item.Audio, 0.4f);
            }
            
            if (item.HasVideo)
            {
                item.VideoPlayer.Prepare();
                // Checks once a second until the player is prepared, so playback starts only then.
                while (!item.VideoPlayer.isPrepared)
                {
                    yield return new WaitForSeconds(1);
                }
                
                // Fading in starts only after preparation ends, because the coroutine does not
                // reach FadeIn until this loop exits.
                item.RawImage.texture = item.VideoPlayer.texture;
                item.VideoPlayer.Play();
                
                item.VideoPlayer.loopPointReached += OnLoopPoint;
            }
            
            item.FadeScript.FadeIn(() =>
            {
                StartCoroutine(ShowSplash(item));
            });
        }
        
        private IEnumerator ShowSplash(SplashItem item)
        {
            yield return new WaitForSeconds(item.SecondsToWaitMidway);
          
            item.FadeScript.FadeOut(FinaliseCloseSplash);
        }

        private void FinaliseCloseSplash()
        {
            // With 3 remaining items and index 1, 3 > 2 holds, so item 2 plays next; at index 2, 3
            // > 3 fails and Complete runs.
            if (SplashItems.Count > SplashScreenNumber + 1)
            {
                SplashScreenNumber++;
                StartSplash(SplashItems[SplashScreenNumber]);
            }
            else
            {
                Complete();
            }
        }
        /// <summary>
        /// Compares Camera.main.aspect with a narrow window around each ratio. For example, 16:9 =
        /// 1.7778 falls in (1.774, 1.779), and 19.5:9 = 2.1667 falls in (2.164, 2.167). Any other
        /// ratio sets no sprite and activates AppleArcadeSplashReactive instead.
        /// </summary>
        private void ResolveAppleArcadeScreen()
        {
            // For apple resolutions: https://developer.apple.com/app-store/product-page/#:~:text=App%20Icon,3%20MB
 
            var aspectRatio = Camera.main.aspect;

            // 19.5:9
            if (aspectRatio > 2.164 && aspectRatio < 2.167)
            {
                AppleArcadeSplash.sprite = NinteenPointFiveByNine;
            }
            // 16:9
            else if (aspectRatio > 1.774 && aspectRatio < 1.779)
            {
                AppleArcadeSplash.sprite = SixteenByNine;
            }
            // 16:10
            else if (aspectRatio > 1.598 && aspectRatio < 1.601)
            {
                AppleArcadeSplash.sprite = SixteenByTen;
            }
            // 4.3:3
            else if (aspectRatio > 1.414 && aspectRatio < 1.434)
            {
                AppleArcadeSplash.sprite = FourPointThreeByThree;
            }
            // 4:3
            else if (aspectRatio > 1.331 && aspectRatio < 1.334)
            {
                AppleArcadeSplash.sprite = FourByThree;
            }
            else
            {
                AppleArcadeSplashReactive.SetActive(true);
                Debug.Log("TEST");
            }
        }

        private void Complete()
        {
            SplashScreenNumber = 0;
            Singleton<SceneDirector>.Instance.Next(false);
        }
    }

    [System.Serializable]
    public class SplashItem
    {
        public bool IsAppleArcade;
        public bool IsMobileDeviceOnly;
        
        public int Order;

        [Header("Fading")]
        public FadeScript FadeScript;
        /// <summary>
        /// Odin calls UpdateSmoothSpeeds when FadeSpeed is edited in the inspector, copying it to
        /// FadeScript.SmoothSpeed; assignments made from code do not trigger it.
        /// </summary>
        [OnValueChanged("UpdateSmoothSpeeds")]
        public int FadeSpeed;

        [Header("Wait Times")]
        public float SecondsToWaitMidway;
        public float SecondsToWaitAfterComplete;
        public bool FadeInOverride;
        [ShowIf("FadeInOverride")]
        public float FadeInWait;
        public bool FadeOutOverride;
        [ShowIf("FadeOutOverride")]
        public float FadeOutWait;
        

        [Header("Video")]
        public bool HasVideo;
        [ShowIf("HasVideo")]
        public VideoPlayer VideoPlayer;
        [ShowIf("HasVideo")]
        public RawImage RawImage;
        
        public AudioClip Audio;
        

        private void UpdateSmoothSpeeds()
        {
            FadeScript.SmoothSpeed = FadeSpeed;
        }
    }
}
