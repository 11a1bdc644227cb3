/*
 * Passes a UI slider's value to the audio manager as the mixer volume for one source type.
 */
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MixerVolumes : MonoBehaviour
{
    public AudioSourceType myType;
    
    public void OnVolumeSliderUpdated()
    {
        Debug.Log("Setting value "+ GetComponent<Slider>().value);
        // Needs a Slider on the same GameObject. Its raw value is passed on unscaled.
        AudioManager.Instance.SetMixerVolume(myType, GetComponent<Slider>().value);
    }
}
