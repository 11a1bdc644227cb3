/*
 * Plays Clip on the chosen audio source, UIEffect unless set otherwise, each time the Button on
 * the same object is clicked; the listener is added in Start.
 */
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
public class SimpleButtonAudioScript : MonoBehaviour
{
    public AudioClip Clip;
    public AudioSourceType AudioSourceType = AudioSourceType.UIEffect;
    
    private Button button;
    
    private void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(PlayClip);
    }

    private void PlayClip()
    {
        Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType, Clip);
    }
}
}
