using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is a class that fires off AudioManager stuff on your screen position whenever you press the button
///     It is a debug device, use with discression if in production
/// </summary>
public class AudioTestBedButton : MonoBehaviour
{
    public AudioClip audioClipMain;
    public AudioClip audioClipStart;
    public AudioClip audioClipStop;
    public AudioSourceType sourceType;
    public bool fadeOutOthersOfType = false;
    public float fadeInTime = 1f;
    public float fadeOutTime = 1f;
    
    //Loop stuff
    private bool _pressed = false;
    private AudioSource myCurrentAudioSource;
    
    public TestBedAction testBedAction;
    
    //valid test bed actions:
    public enum TestBedAction
    {
        OneShot, // Play the given clips one time
        Loop, // Play an infinite loop
        FadeOut // Fade out current clips
    }
    
    //Visuals
    private Image myImage;
    /// <summary>
    /// Setting this recolours the button, so it needs myImage from Start first.
    /// </summary>
    bool pressed
    {
        get
        {
            return _pressed;
        }
        set
        {
            _pressed = value;
            if (_pressed)
            {
                myImage.color = Color.green;
            }
            else
            {
                myImage.color = Color.white;
            }
        }
    }
    
    public void OnMouseDown()
    {
        if (fadeOutOthersOfType)
        {
            // When the manager returns true, the press ends here and the chosen action does not
            // run.
            if (AudioManager.Instance.FadeOutLoopsByType(sourceType, 1f))
            {
                return;
            }
        }
        
        switch (testBedAction)
        {
            case TestBedAction.OneShot:
                AudioManager.Instance.PlayClipOnSource(sourceType, audioClipMain, 1f);
                break;
            case TestBedAction.Loop:
                if (!pressed)
                {
                    if (audioClipStart != null)
                    {
                        AudioManager.Instance.PlayClipOnSource(sourceType, audioClipStart, 1f);
                    }
                    // Kept so Update can notice when the loop has stopped on its own.
                    myCurrentAudioSource = AudioManager.Instance.PlayLoop(sourceType, audioClipMain, fadeInTime, gameObject, 1, true);
                }
                else
                {
                    // A fade time at or below 0.001 counts as zero and stops loops at once.
                    if (fadeOutTime > 0.001f)
                    {
                        AudioManager.Instance.FadeOutLoopsByGameObject(gameObject.GetInstanceID());
                    }
                    else
                    {
                        AudioManager.Instance.StopLoopsByGameObject(gameObject.GetInstanceID());
                    }

                    if (audioClipStop != null)
                    {
                        AudioManager.Instance.PlayClipOnSource(sourceType, audioClipStop, 1f);
                    }
                }
                // Flips after either branch, so each press alternates between starting and
                // stopping.
                pressed = !pressed; // Toggle button
                break;
            case TestBedAction.FadeOut:
                // Does not depend on toggle
                if (fadeOutTime > 0.001f)
                {
                    AudioManager.Instance.FadeOutLoopsByGameObject(gameObject.GetInstanceID());
                }
                else
                {
                    AudioManager.Instance.StopLoopsByGameObject(gameObject.GetInstanceID());
                }
                break;
                
        }
    }
    
    // Start is called before the first frame update
    void Start()
    {
        // Takes the first Image on this object or its children.
        myImage = GetComponentInChildren<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if (pressed)
        {
            // Clears the toggle when the loop source is gone or has stopped, so the next press
            // starts a new loop.
            if (myCurrentAudioSource == null || !myCurrentAudioSource.isPlaying)
            {
                pressed = false;
                myCurrentAudioSource = null;
            }
        }
    }
}
