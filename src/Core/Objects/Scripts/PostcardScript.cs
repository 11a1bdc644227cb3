/*
 * Sets up a tappable card on a UI canvas from a Tappable record. Init loads the card's audio clip
 * through Addressables, and only once that load completes does it size and place the card, wire
 * its Button and possibly instantiate a content prefab that carries an Animator. Click listeners
 * are added in this order: the delayed action when a delay applies, then audio playback, then the
 * animation trigger once the prefab arrives. The delayed path disables the Button while it waits,
 * sets the animation's "Stop" trigger and then runs the stored action. The clip handle is kept so
 * OnDestroy can release it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Objects.Classes;
using TapticPlugin;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class PostcardScript : BaseScript
    {
        /// <summary>
        /// In this class Id appears only in the log message for a card with no size set.
        /// </summary>
        public int Id;
        private RectTransform rt;
        private float actionTimeDelay;
        private Action actionToPerform;
        private AudioClip audioClip;
        private AsyncOperationHandle<AudioClip> audioClipHandle;
        private GameObject tappableAnimation;

        public void Init(Tappable tappable, Action action)
        {
            audioClipHandle = Addressables.LoadAssetAsync<AudioClip>(tappable.AudioClipName);
            audioClipHandle.Completed += handle =>
            {
                audioClip = handle.Result;
                // With no delay and no audio-length delay the action is handed to SetButton;
                // otherwise it is held for DelayAndInvoke. This runs inside the completion
                // callback because the audio-length case reads audioClip.
                if (tappable.TimeDelay == 0 && !tappable.UseAudioLengthToDelay)
                {
                    SetButton(action);
                }
                else
                {
                    actionToPerform = action;
                    SetTimeDelayedAction(tappable);
                }

                rt = GetComponent<RectTransform>();
                SetPosition(tappable);
                if (!string.IsNullOrWhiteSpace(tappable.ContentPrefabPath))
                {
                    var gameStoryType = Singleton<DataModel>.Instance.CurrentGameStoryType.ToString();
                    var instantiateHandle =
                        Addressables.InstantiateAsync("Assets/Prefabs/Tappable/" + gameStoryType + "/" + tappable.ContentPrefabPath + ".prefab",
                            transform);
                    instantiateHandle.Completed += tappableHandle =>
                    {
                        tappableAnimation = tappableHandle.Result;
                        // The prefab was created under this card; it is moved up to be the card's
                        // sibling, and then the card becomes its child, so the card sits inside
                        // the animated content. The card's scale is reset to one before that move.
                        tappableAnimation.transform.SetParent(transform.parent);
                        transform.localScale = Vector3.one;
                        transform.SetParent(tappableAnimation.transform);
                        SetAnimationToTrigger(tappable);
                    };
                }

                SetAudioToTrigger(tappable);
            };
        }

        private void SetTimeDelayedAction(Tappable tappable)
        {
            // Example: with UseAudioLengthToDelay set and a 2.5 s clip the wait is 2.5 s; without
            // it TimeDelay is used as given.
            actionTimeDelay = tappable.UseAudioLengthToDelay ? audioClip.length : tappable.TimeDelay;
            GetComponent<Button>().onClick.AddListener(ActionAfterDelay);
        }

        public void ActionAfterDelay()
        {
            StartCoroutine(DelayAndInvoke());
        }

        IEnumerator DelayAndInvoke()
        {
            // Disabling the Button stops further clicks from starting more coroutines until the
            // action has run.
            GetComponent<Button>().enabled = false;
            
            yield return new WaitForSeconds(actionTimeDelay);

            if (tappableAnimation != null && tappableAnimation.GetComponent<Animator>() != null &&
                tappableAnimation.GetComponent<Animator>() != null)
            {
                    tappableAnimation.GetComponent<Animator>().SetTrigger("Stop");
            }
            actionToPerform.Invoke();
            GetComponent<Button>().enabled = true;
        }

        private void SetPosition(Tappable tappable)
        {
            var position = new Vector2();

            // With no size, the Tappable itself is changed to 200 by 200 and the card is laid out
            // along x by count: with three active PostcardScript objects, this one included, it
            // goes to (900, 0).
            if (tappable.Width == 0 || tappable.Height == 0)
            {
                Debug.Log("The postcard ID " + Id + " has no set position");
                tappable.Width = 200;
                tappable.Height = 200;

                var allPostcards = FindObjectsOfType<PostcardScript>();

                if (allPostcards.Any())
                    position = Vector2.right * 300 * allPostcards.Length;
            }
            else
            {
                position = new Vector2(tappable.PositionX, tappable.PositionY);
            }

            // Scale is applied only when ShouldScale is set; sizes are set against the current
            // anchors.
            rt.localScale = tappable.ShouldScale ? tappable.Scale : rt.localScale;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tappable.Width);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tappable.Height);
            rt.anchoredPosition = position;
        }

        private void SetAudioToTrigger(Tappable tappable)
        {
            GetComponent<Button>().onClick.AddListener(PlayTappableAudio);
        }


        public void PlayTappableAudio()
        {
            // Skips playback when the load yielded no clip.
            if (audioClip == null)
            {
                return;
            }

            Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, audioClip);
        }

        private void SetAnimationToTrigger(Tappable tappable)
        {
            GetComponent<Button>().onClick.AddListener(PlayTappableAnimation);
        }


        public void PlayTappableAnimation()
        {
            // Does nothing until the content prefab exists or when it has no Animator.
            if (tappableAnimation != null && tappableAnimation.GetComponent<Animator>() != null)
            {
                tappableAnimation.GetComponent<Animator>().SetTrigger("Play");
            }
        }

        public void GreyOutOrb()
        {
            // Dims the card's Image to mid grey at half opacity.
            GetComponent<Image>().color = new Color(.5f, .5f, .5f, .5f);
        }

        /// <summary>
        /// The clip stays loaded for the card's taps and is let go with the card.
        /// </summary>
        private void OnDestroy()
        {
            if (audioClipHandle.IsValid())
            {
                Addressables.Release(audioClipHandle);
            }
        }
    }
}
