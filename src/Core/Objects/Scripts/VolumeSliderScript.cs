/*
 * Passes a UI slider's current value to the audio mixer volume for the source type set in Type.
 */
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class VolumeSliderScript : MonoBehaviour
    {
        public AudioSourceType Type;

        public void SetVolume(Slider slider)
        {
            Singleton<AudioManager>.Instance.SetMixerVolume(Type, slider.value);
        }
    }
}
