using System.Collections;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Core.Objects.Scripts
{
    public partial class TappableScript
    {
        /// <summary>
        /// One tap: the tappable plays its tapped state and sound, waits its delay (the clip's
        /// length with UseAudioLengthToDelay, or the content animation's signal with
        /// UseAnimationTrigger), then hands its data to the registered tap action, which takes
        /// the story choice. No other tap runs meanwhile.
        /// </summary>
        private IEnumerator OnTappedCoroutine()
        {
            ATappableIsPlaying = true;
            SetState(TappableStateType.Tapped);

            if (!string.IsNullOrWhiteSpace(tappableData.AudioClipName))
            {
                var handle = Addressables.LoadAssetAsync<AudioClip>(tappableData.AudioClipName);
                yield return handle;
                audioClip = handle.Result;
                if (audioClip != null)
                {
                    Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, audioClip);
                }
            }

            if (tappableData.UseAnimationTrigger && anim != null)
            {
                while (!animationWaitFinished)
                {
                    yield return null;
                }
            }
            else
            {
                float delay = tappableData.UseAudioLengthToDelay && audioClip != null ? audioClip.length : tappableData.TimeDelay;
                if (delay > 0)
                {
                    yield return new WaitForSeconds(delay);
                }
            }

            // Retired once the postcard this tap opens is complete (see LateUpdate).
            waitingForPostcardToClose = tappableData.setNotAvailableOnMyPostcardClosing;
            ATappableIsPlaying = false;
            onTapAction?.Invoke(tappableData);
        }
    }
}
