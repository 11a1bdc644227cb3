using UnityEngine;
using Core.Arch.Models;
using Sirenix.OdinInspector;
using Core.Control.Controllers;
using Core.Arch.Enums;

namespace Core.Objects.Classes
{
    /// <summary>
    /// Wraps an AudioSource with linear fade state; volume is the full target level that fades
    /// scale between.
    /// </summary>
    public class AudioSourceWithExtraData
    {
        public AudioSource audioSource;
        public int gameObjectInstanceID;
        public AudioSourceType type;

        public float volume;

        /// <summary>
        /// Seconds into the current fade, shared by fade in and fade out, so only one fade should
        /// run at a time.
        /// </summary>
        public float currentFadeTime;
        public float fadeInTime;
        public float fadeOutTime;

        public bool fadingOut;
        public bool fadingIn;

        /// <summary>
        /// Starts a fade out of length time seconds, carrying over from any fade in that is still
        /// running.
        /// </summary>
        public void FadeOut(float time)
        {
            fadeOutTime = time;

            if (fadingIn)
            {
                //Tween to the position we would be at at this time
                var percentageIn = currentFadeTime/fadeInTime; //0.0 - 1.0
                // Starts the fade out at the point matching the current loudness. Example: halfway
                // through a 2s fade in with a 4s fade out gives (1-0.5)*4 = 2s, which is
                // volume*0.5.
                currentFadeTime = (1 - percentageIn) * fadeOutTime;

                fadingIn = false;
            }
            else if (!fadingOut)
            {
                // A source that was not fading in or out is at full volume, so the fade out starts
                // from zero; a fade out already running goes on from where it is.
                currentFadeTime = 0; //Reset here
            }

                fadingOut = true;
        }

        /// <summary>
        /// Call once per frame; the caller should stop or remove the source once this returns true.
        /// </summary>
        public bool UpdateFades()
        {
            //Return true if the fade is complete
            if(fadingOut)
            {
                currentFadeTime += Time.deltaTime;
                float percentage = currentFadeTime / fadeOutTime;

                // The volume is not set to zero here, so the caller has to deal with the source
                // once the fade finishes.
                if(percentage >= 1)
                {
                    return true;
                }

                audioSource.volume = volume * (1 - percentage);
            }

            if(fadingIn)
            {
                currentFadeTime += Time.deltaTime;
                float percentage = currentFadeTime / fadeInTime;

                if (percentage >= 1)
                {
                    audioSource.volume = volume;
                    fadingIn = false;
                    currentFadeTime = 0;

                    //We complement the correct amount in Fadeout so should be fine not to do it here
                }
                else
                    audioSource.volume = volume * percentage;
            }

            return false;
        }
    }
}
