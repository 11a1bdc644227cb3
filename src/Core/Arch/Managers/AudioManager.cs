/*
 * Plays and mixes game audio. One-shot clips go to three fixed sources. Looping clips come from a
 * pool whose entries move between an active list and an inactive list. Update hands back sources
 * that have stopped or finished fading. Mixer volumes map a 0 to 1 slider value onto the range
 * from -80 dB to the mixer level captured at first launch in PlayerPrefs. Awake must capture those
 * levels before Start applies saved volumes. Start also resolves the mixer groups that PlayLoop
 * indexes. Volumes are saved and loaded as FullSerializer JSON.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Core.Objects.Classes;
using Core.Arch.Managers;
using Core.Arch.Enums;
using Core.ScriptableObjects;
using Core.Control.Directors;
using FullSerializer;
using UnityEngine.SceneManagement;

namespace Core.Arch.Managers
{
    public class AudioManager : Singleton<AudioManager>
    {
        /// <summary>
        /// May be null. In that case SetMixerVolume does nothing, and GetMixerVolume starts from 1
        /// instead of reading the mixer.
        /// </summary>
        [SerializeField] private AudioMixer masterAudioMixer;

        [SerializeField] private AudioSource musicAudioSource;
        /// <summary>
        /// Awake checks only this field. When it is unassigned, all three fixed sources are
        /// replaced with new components.
        /// </summary>
        [SerializeField] private AudioSource folioAudioSource;
        [SerializeField] private AudioSource uiEffectAudioSource;

        public float loopFadeoutSpeed = 1;

        /// <summary>
        /// Each pooled entry sits in exactly one of these two lists. Acquiring moves it to the
        /// active list, and ReturnToLoopPool moves it back.
        /// </summary>
        private List<AudioSourceWithExtraData> loopAudioSourcesActive = new List<AudioSourceWithExtraData>();
        private List<AudioSourceWithExtraData> loopAudioSourcesInActive = new List<AudioSourceWithExtraData>();

        /// <summary>
        /// Indexed by (int)AudioSourceType and filled in Start. An entry stays null when no
        /// matching group is found.
        /// </summary>
        private AudioMixerGroup[] mixerGroupsByType;

        #region Serializable fields
        /// <summary>
        /// PlayerPrefs keys. The two UpdatedButNotSaved values override saved data on load. The SFX
        /// value drives both Foley and UIEffect. The FirstLaunch values are written once, by
        /// SaveOriginalMixerVolumes.
        /// </summary>
        public const string UpdatedButNotSavedMusicVolume = "UpdatedButNotSavedMusicVolume";
        public const string UpdatedButNotSavedSFXVolume = "UpdatedButNotSavedSFXVolume";
        public const string FirstLaunchMusicMixerVolume = "FirstLaunchMusicMixerVolume";
        public const string FirstLaunchUIMixerVolume = "FirstLaunchSFXMixerVolume";
        public const string FirstLaunchFoleyMixerVolume = "FirstLaunchFoleyMixerVolume";
        #endregion

        /// <summary>
        /// Start creates this many sources up front. GetLoopAudioSourceFromPool only creates more
        /// while the active count is below this.
        /// </summary>
        private const int MAX_SFX_AUDIO_SOURCES = 10;

        protected override void Awake()
        {
            base.Awake();

            if (folioAudioSource == null)
            {
                musicAudioSource = gameObject.AddComponent<AudioSource>();
                folioAudioSource = gameObject.AddComponent<AudioSource>();
                uiEffectAudioSource = gameObject.AddComponent<AudioSource>();
            }
            // Has to read the mixer before Start applies user volumes, so that the authored levels
            // are what gets stored.
            SaveOriginalMixerVolumes();
        }
        private void Start()
        {
            // Default required sound effect sources are played through the mixer
            int totalMixerTypes = 4;
            // Four slots, one for each AudioSourceType value from 0 (Master) to 3 (UIEffect).
            mixerGroupsByType = new AudioMixerGroup[totalMixerTypes];

            if (masterAudioMixer != null)
            {
                for (int i = 0; i < totalMixerTypes; ++i)
                {
                    var mixerString = MixerVariables.Instance.GetMixerNameForAudioSourceType((AudioSourceType)i);
                    // Only the first matching group is kept.
                    var mixerArray = masterAudioMixer.FindMatchingGroups(mixerString);
                    if (mixerArray.Length > 0)
                    {
                        mixerGroupsByType[i] = mixerArray[0];
                    }

                }

            }
            else
            {
                Debug.LogWarning("masterAudioMixer was not set in AudioManager");
            }

            // predeclare the <MAX_SFX_AUDIO_SOURCES> sound effect sources, other sources are added as needed
            for (int i = 0; i < MAX_SFX_AUDIO_SOURCES; ++i)
            {
                loopAudioSourcesInActive.Add(CreateNewAudioSourceWithGameObjectID());
            }

            //Put the saved volumes into the mixers now that we have started
            SetSavedVolumes();

        }
        private void Update()
        {
            // Walks backwards because ReturnToLoopPool removes at i. A forward walk would skip the
            // element that shifts into i.
            int i = loopAudioSourcesActive.Count;
            while ((--i) >= 0)
            {
                AudioSourceWithExtraData source = loopAudioSourcesActive[i];
                if (!source.audioSource.isPlaying)
                {
                    // A non-looping clip that has ended, or a source that was stopped, goes back
                    // to the pool.
                    ReturnToLoopPool(i);
                }
                else if (source.UpdateFades())
                {
                    // The entry returns to the pool as soon as UpdateFades reports true.
                    ReturnToLoopPool(i);
                }
            }
        }


        #region Play/stop sounds
        #region metho for audio declaration


        /// <summary>
        /// Master has no fixed source and throws.
        /// </summary>
        private AudioSource GetAudioSourceForType(AudioSourceType type)
        {
            switch (type)
            {
                case AudioSourceType.Music:
                    return musicAudioSource;
                case AudioSourceType.Foley:
                    return folioAudioSource;
                case AudioSourceType.UIEffect:
                    return uiEffectAudioSource;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Stops the source and clears its clip so an idle pooled entry holds no clip reference.
        /// </summary>
        private void ReturnToLoopPool(int index)
        {
            if (loopAudioSourcesActive.Count < index || index < 0)
                return;
            
            var audioSourceWithData = loopAudioSourcesActive[index];
            audioSourceWithData.audioSource.Stop();
            audioSourceWithData.audioSource.clip = null;
            loopAudioSourcesInActive.Add(audioSourceWithData);
            loopAudioSourcesActive.RemoveAt(index);
        }

        private AudioSourceWithExtraData CreateNewAudioSourceWithGameObjectID()
        {

            AudioSourceWithExtraData audioSourceWithData = new AudioSourceWithExtraData();
            audioSourceWithData.audioSource = gameObject.AddComponent<AudioSource>();

            return audioSourceWithData;
        }

        /// <summary>
        /// Tries three things in order. First it reuses the last inactive entry. Next it creates a
        /// new entry while fewer than MAX_SFX_AUDIO_SOURCES are active. Otherwise it steals the
        /// first active non-music entry, or entry 0 if all are music. A stolen entry stays in the
        /// active list, so it is never listed twice.
        /// </summary>
        private AudioSourceWithExtraData GetLoopAudioSourceFromPool()
        {
            AudioSourceWithExtraData audioSourceWithData = null;

            if (loopAudioSourcesInActive.Count > 0)
            {
                audioSourceWithData = loopAudioSourcesInActive[loopAudioSourcesInActive.Count - 1];
                loopAudioSourcesActive.Add(audioSourceWithData);
                loopAudioSourcesInActive.RemoveAt(loopAudioSourcesInActive.Count - 1);
            }
            else if (loopAudioSourcesActive.Count < MAX_SFX_AUDIO_SOURCES)
            {
                audioSourceWithData = CreateNewAudioSourceWithGameObjectID();
                loopAudioSourcesActive.Add(audioSourceWithData);
            }
            else
            {
                // Here is where we do bad things to free up an audio source - but we do have to look for one that is not music type
                for (int i = 0; i < loopAudioSourcesActive.Count; i++)
                {
                    if (loopAudioSourcesActive[i].type != AudioSourceType.Music)
                    {
                        audioSourceWithData = loopAudioSourcesActive[i];
                        break;
                    }

                }

                if (audioSourceWithData == null)
                {
                    audioSourceWithData = loopAudioSourcesActive[0];
                }


                Debug.LogWarning("We ran out of audio sources and reused one. Consider increasing MAX_SFX_AUDIO_SOURCES or hunting leaks");
                audioSourceWithData.audioSource.Stop();
            }

            // initialize status here
            audioSourceWithData.currentFadeTime = 0;
            // Default fade times of one second. PlayLoop overwrites fadeInTime when a fade-in is
            // requested.
            audioSourceWithData.fadeInTime = 1.0f;
            audioSourceWithData.fadeOutTime = 1.0f;
            audioSourceWithData.fadingOut = false;

            return audioSourceWithData;
        }
        #endregion

        /// <summary>
        /// Replaces whatever the fixed source for this type was playing. It never loops, and the
        /// source volume is set directly to volumeMultiplier.
        /// </summary>
        public void PlayClipOnSource(AudioSourceType type, AudioClip clip, float volumeMultiplier = 1.0f)
        {
            AudioSource source = GetAudioSourceForType(type);
            source.clip = clip;
            source.volume = volumeMultiplier;
            source.loop = false;

            source.Play();
        }

        /// <summary>
        /// Turns the GameObject into an instance id, or -1 when there is none, so loops can later
        /// be stopped or faded by owner.
        /// </summary>
        public AudioSource PlayLoop(AudioSourceType type, AudioClip clip, float fadeInTime = 0f, GameObject relatedGO = null, float volumeMultiplier = 1.0f, bool loop = true)
        {
            int gameObjectInstanceID = -1;
            if (relatedGO != null)
                gameObjectInstanceID = relatedGO.GetInstanceID();
            return PlayLoop(type, clip, fadeInTime, gameObjectInstanceID, volumeMultiplier, loop);
        }
        /// <summary>
        /// The target volume is kept both on the source and in the wrapper, so fades and restores
        /// know what to return to. Indexing mixerGroupsByType requires Start to have run.
        /// </summary>
        public AudioSource PlayLoop(AudioSourceType type, AudioClip clip, float fadeInTime = 0f, int uniqueOwnerID = -1, float volumeMultiplier = 1.0f, bool loop = true)
        {
            AudioSourceWithExtraData audioSourceWithData = GetLoopAudioSourceFromPool();
            audioSourceWithData.audioSource.volume = audioSourceWithData.volume = volumeMultiplier;
            audioSourceWithData.audioSource.loop = loop;
            audioSourceWithData.audioSource.outputAudioMixerGroup = mixerGroupsByType[(int)type];

            // A fade-in is requested only when fadeInTime exceeds 0.001. In that case the source
            // starts at volume 0.
            audioSourceWithData.fadingIn = fadeInTime > 0.001f;

            // The sound will be faded in
            if (audioSourceWithData.fadingIn)
            {
                audioSourceWithData.fadeInTime = fadeInTime;
                audioSourceWithData.audioSource.volume = 0;
            }

            audioSourceWithData.audioSource.clip = clip;
            audioSourceWithData.audioSource.Play();

            audioSourceWithData.type = type;
            audioSourceWithData.gameObjectInstanceID = uniqueOwnerID;

            return audioSourceWithData.audioSource;
        }


        /// <summary>
        /// Passing -1 stops every loop that was started without an owner.
        /// </summary>
        public void StopLoopsByGameObject(int relatedInstanceID)
        {
            int i = loopAudioSourcesActive.Count;
            while ((--i) >= 0)
            {
                if (loopAudioSourcesActive[i].gameObjectInstanceID == relatedInstanceID)
                {
                    ReturnToLoopPool(i);
                }
            }
        }

        public void StopLoopsByType(AudioSourceType type)
        {

            int i = loopAudioSourcesActive.Count;
            while ((--i) >= 0)
            {
                if (loopAudioSourcesActive[i].type == type)
                    ReturnToLoopPool(i);
            }
        }

        public void StopAllLoops()
        {
            int i = loopAudioSourcesActive.Count;
            while ((--i) >= 0)
            {
                loopAudioSourcesActive[i].audioSource.Stop();
                ReturnToLoopPool(i);
            }
        }

        /// <summary>
        /// Only marks the matching loops to fade. Update returns them to the pool once their fade
        /// completes.
        /// </summary>
        public void FadeOutLoopsByGameObject(int relatedInstanceID, float fadeOutTime = 1.0f)
        {
            int i = loopAudioSourcesActive.Count;
            while ((--i) >= 0)
            {
                var source = loopAudioSourcesActive[i];
                if (source.gameObjectInstanceID == relatedInstanceID)
                    source.FadeOut(fadeOutTime);
            }
        }

        /// <summary>
        /// Any loop playing unlessItHasThisAudioClip is spared, whatever its type. If it was fading
        /// out, it is restored to its stored volume. The return value is true when at least one
        /// such loop was found.
        /// </summary>
        public bool FadeOutLoopsByType(AudioSourceType type, float fadeOutTime = 1.0f, AudioClip unlessItHasThisAudioClip = null)
        {
            bool didRemoveClip = false;
            int i = loopAudioSourcesActive.Count;
            while ((--i) >= 0)
            {
                AudioSourceWithExtraData source = loopAudioSourcesActive[i];
                if (source.audioSource.clip == unlessItHasThisAudioClip)
                {
                    if (source.fadingOut)
                    {
                        source.fadingOut = false;
                        source.audioSource.volume = source.volume;
                    }
                    didRemoveClip = true;
                    continue;
                }
                if (source.type == type)
                    source.FadeOut(fadeOutTime);
            }
            return didRemoveClip;
        }

        /// <summary>
        /// Marks every active loop to fade out over the same time, regardless of type or owner.
        /// </summary>
        public void FadeOutAllLoops(float fadeOutTime = 1.0f)
        {
            int i = loopAudioSourcesActive.Count;
            while ((--i) >= 0)
            {
                loopAudioSourcesActive[i].FadeOut(fadeOutTime);
            }
        }

        /// <summary>
        /// Each key is written only when absent, so the raw dB values come from the first launch
        /// and are never overwritten by later runs.
        /// </summary>
        private void SaveOriginalMixerVolumes()
        {
            if (PlayerPrefs.HasKey(FirstLaunchMusicMixerVolume) == false)
            {
                PlayerPrefs.SetFloat(FirstLaunchMusicMixerVolume, GetMixerVolume(AudioSourceType.Music, true));
            }

            if (PlayerPrefs.HasKey(FirstLaunchFoleyMixerVolume) == false)
            {
                PlayerPrefs.SetFloat(FirstLaunchFoleyMixerVolume, GetMixerVolume(AudioSourceType.Foley, true));
            }

            if (PlayerPrefs.HasKey(FirstLaunchUIMixerVolume) == false)
            {
                PlayerPrefs.SetFloat(FirstLaunchUIMixerVolume, GetMixerVolume(AudioSourceType.UIEffect, true));
            }

        }
        /// <summary>
        /// Master has no stored level and gives 0.
        /// </summary>
        private float GetOriginalMixerVolume(AudioSourceType sourceType)
        {
            switch (sourceType)
            {
                case AudioSourceType.Music:
                    return PlayerPrefs.GetFloat(FirstLaunchMusicMixerVolume);
                case AudioSourceType.Foley:
                    return PlayerPrefs.GetFloat(FirstLaunchFoleyMixerVolume);
                case AudioSourceType.UIEffect:
                    return PlayerPrefs.GetFloat(FirstLaunchUIMixerVolume);
                default:
                    return 0f;
            }
        }
        /// <summary>
        /// Applies volumes that were changed but not saved. The SFX value is applied to both Foley
        /// and UIEffect.
        /// </summary>
        private void SetSavedVolumes()
        {
            if (PlayerPrefs.HasKey(UpdatedButNotSavedMusicVolume))
            {
                SetMixerVolume(AudioSourceType.Music, PlayerPrefs.GetFloat(UpdatedButNotSavedMusicVolume));
            }

            if (PlayerPrefs.HasKey(UpdatedButNotSavedSFXVolume))
            {
                SetMixerVolume(AudioSourceType.Foley, PlayerPrefs.GetFloat(UpdatedButNotSavedSFXVolume));
                SetMixerVolume(AudioSourceType.UIEffect, PlayerPrefs.GetFloat(UpdatedButNotSavedSFXVolume));
            }
        }


        /// <summary>
        /// Mathf.Lerp clamps its t, so any volume at or below 0.1 (log10 gives -1 or less) maps to
        /// -80 dB, and 1 maps to the original level. For example, with an original of -10 dB, 0.5
        /// gives t = 0.699 and a level of about -31.07 dB.
        /// </summary>
        public void SetMixerVolume(AudioSourceType sourceType, float volume)
        {
            float mixerVolume = Mathf.Log10(volume) + 1f; //convert linear scale between 0.0001 & 1 to exponential between [0.00, 1.00]

            string mixerString = MixerVariables.Instance.GetForAudioSourceType(sourceType);

            float originalMixerVol = GetOriginalMixerVolume(sourceType);
            float mixerVol = Mathf.Lerp(-80.0f, originalMixerVol, mixerVolume); //maps original mixer volume to actual mixer volume

            if (masterAudioMixer != null)
                masterAudioMixer.SetFloat(mixerString, mixerVol);
        }

        /// <summary>
        /// With unadjusted set, returns the raw dB value. Otherwise it inverts SetMixerVolume:
        /// -31.07 dB with an original of -10 gives t = 0.699, which returns 0.5. At -80 dB, t is 0
        /// and the result is 0.1.
        /// </summary>
        internal float GetMixerVolume(AudioSourceType sourceType, bool unadjusted = false)
        {
            float volume;
            string mixerString = MixerVariables.Instance.GetForAudioSourceType(sourceType);

            if (masterAudioMixer != null)
                masterAudioMixer.GetFloat(mixerString, out volume);
            else
                volume = 1f;

            if (unadjusted)
                return volume;

            volume = Mathf.InverseLerp(-80.0f, GetOriginalMixerVolume(sourceType), volume); //invert from SetMixerVolume Lerp function
            volume = Mathf.Pow(10f, (volume - 1f)); //convert exponential volume scale between [0.00, 1.00] to linear scale between 0.0001 & 1

            return volume;
        
        }

        /// <summary>
        /// Lets each current pass finish. Once the source stops playing, Update returns it to the
        /// pool.
        /// </summary>
        public void TurnOffLoopOnChannel(AudioSourceType type)
        {
            int i = loopAudioSourcesActive.Count;
            while ((--i) >= 0)
            {
                AudioSourceWithExtraData source = loopAudioSourcesActive[i];
                if (source.type == type)
                    source.audioSource.loop = false;
            }
        }

        /// <summary>
        /// The same fadingTime fades out existing loops of this type and fades in the new clip. The
        /// new loop has owner -1.
        /// </summary>
        public void CrossFade(AudioSourceType type, AudioClip clipToPlay, float maxVolume, float fadingTime, float delay_before_crossFade = 0f, bool loop = true)
        {
            if (clipToPlay == null)
                return;

            FadeOutLoopsByType(type, fadingTime);

            PlayLoop(type, clipToPlay, fadingTime, -1, maxVolume, loop);
        }
        #endregion

        /// <summary>
        /// Reads the Audio Mixer Volumes, then stores them in the dictionary as json formatted strings
        /// </summary>
        /// <returns>Dictionary of AudioManager data to be save for each save reference type</returns>
        public Dictionary<SaveReferenceType, string> GetAudioManagerData()
        {
            // Stores slider-scale values for Foley and Music only. UIEffect is not stored, because
            // loading applies the Foley value to it.
            Dictionary<SaveReferenceType, string> audioManagerDataDict = new Dictionary<SaveReferenceType, string>();

            SaveReferenceType srt;

            // Serialize Audio Mixer Foley
            srt = SaveReferenceType.Audio_MixerVolumeFoley;
            fsData serializedAudioMixerVolumes;
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(float), GetMixerVolume(AudioSourceType.Foley, false), out serializedAudioMixerVolumes).AssertSuccessWithoutWarnings();
            var currentAudioMixerVolumes = fsJsonPrinter.CompressedJson(serializedAudioMixerVolumes);
            audioManagerDataDict.Add(srt, currentAudioMixerVolumes);

            // Serialize Audio Mixer Music
            srt = SaveReferenceType.Audio_MixerVolumeMusic;
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(float), GetMixerVolume(AudioSourceType.Music, false), out serializedAudioMixerVolumes).AssertSuccessWithoutWarnings();
            currentAudioMixerVolumes = fsJsonPrinter.CompressedJson(serializedAudioMixerVolumes);
            audioManagerDataDict.Add(srt, currentAudioMixerVolumes);

            return audioManagerDataDict;
        }


        /// <summary>
        /// The Audio manager can apply json formatted preferences for audio mixer. Unsaved volumes in the PlayerPrefs take precedence.
        /// </summary>
        /// <param name="audioDataDict">Dictionary with Audio Manager data, including Audio Mixer Volume variables</param>
        public void SetAudioManagerData(Dictionary<SaveReferenceType, string> audioDataDict)
        {
            // Each channel takes its value from the first of these that exists: the unsaved
            // PlayerPrefs value, then the saved entry, then the current mixer volume.
            fsData serializedAudioMixerVolumes;

            float audioMixerVolume = 0f;
            if (PlayerPrefs.HasKey(UpdatedButNotSavedSFXVolume))
            {
                audioMixerVolume = PlayerPrefs.GetFloat(UpdatedButNotSavedSFXVolume);
            }
            else
            {
                // This current volume is the fallback. Deserializing through ref overwrites it
                // only when the dictionary has the key.
                audioMixerVolume = GetMixerVolume(AudioSourceType.Foley, false);
                if (audioDataDict.ContainsKey(SaveReferenceType.Audio_MixerVolumeFoley))
                {
                    serializedAudioMixerVolumes = fsJsonParser.Parse(audioDataDict[SaveReferenceType.Audio_MixerVolumeFoley]);
                    MainDirector.Instance.SaveManager._serializer.TryDeserialize(serializedAudioMixerVolumes, ref audioMixerVolume).AssertSuccessWithoutWarnings();
                }
            }

            SetMixerVolume(AudioSourceType.Foley, audioMixerVolume);
            SetMixerVolume(AudioSourceType.UIEffect, audioMixerVolume);

            if (PlayerPrefs.HasKey(UpdatedButNotSavedMusicVolume))
            {
                audioMixerVolume = PlayerPrefs.GetFloat(UpdatedButNotSavedMusicVolume);
            }
            else
            {
                audioMixerVolume = GetMixerVolume(AudioSourceType.Music, false);
                if (audioDataDict.ContainsKey(SaveReferenceType.Audio_MixerVolumeMusic))
                {
                    serializedAudioMixerVolumes = fsJsonParser.Parse(audioDataDict[SaveReferenceType.Audio_MixerVolumeMusic]);
                    MainDirector.Instance.SaveManager._serializer.TryDeserialize(serializedAudioMixerVolumes, ref audioMixerVolume).AssertSuccessWithoutWarnings();
                }
            }

            SetMixerVolume(AudioSourceType.Music, audioMixerVolume);
        }
    }
}
