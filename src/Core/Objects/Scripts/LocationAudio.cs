/*
 * Plays foley sounds on the AudioManager's Foley channel. Each clip is loaded through Addressables
 * by name, without blocking. A one-shot request plays the clip once. A loop request fades out the
 * existing foley loops and starts the new one, unless _currentlyPlayingLoop already holds that
 * name, in which case nothing changes.
 */
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Core.Objects.Scripts {
    public class LocationAudio : MonoBehaviour {
        string _currentlyPlayingLoop;
        /// <summary>
        /// Records a loop name without playing anything. A later PlayFoleyAudio with that name and
        /// loop set to true then does nothing.
        /// </summary>
        public void SetCurrentFoleyLoop(string clipName) {
            _currentlyPlayingLoop = clipName;
        }
        public void PlayFoleyAudio(string clipName, bool loop) {
            // Everything below runs when the load completes, so the duplicate-loop check happens
            // after loading. A repeated request for the same loop still loads its clip.
            Addressables.LoadAssetAsync<AudioClip>(clipName).Completed += (AsyncOperationHandle<AudioClip> handle) => {
                var audioClip = handle.Result;
                if (audioClip == null) {
                    Debug.LogError("Missing clip: " + clipName);
                    return;
                }
                if (loop) {
                    if (_currentlyPlayingLoop == clipName)
                        return;
                    // The name is stored before the old loops fade, so the duplicate check above
                    // matches from then on.
                    _currentlyPlayingLoop = clipName;
                    Singleton<AudioManager>.Instance.FadeOutLoopsByType(AudioSourceType.Foley);
                    Singleton<AudioManager>.Instance.PlayLoop(AudioSourceType.Foley, audioClip, .5f, gameObject);
                } else {
                    Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.Foley, audioClip);
                }
            };
		}
	}
}
