/*
 * Fades an image in on start, either from fadeColor to white or from alpha 0 to 1. It then watches
 * the location background-transition flag and fades the image out when that flag turns true: back
 * to fadeColor, or to alpha 0 after a 2 second delay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Core.Control.Controllers;

public class ImageFadeWithLocationBG : MonoBehaviour
{
    public Image myImage;

    public float fadeInTime = 1f, fadeOutTime = 1f;
    bool BGTransition = true;
    public bool useColorTransition;
    public Color fadeColor;

    void Start()
    {
        if (useColorTransition)
            myImage.DOColor(Color.white, fadeInTime).From(fadeColor);
        else
            myImage.DOFade(1, fadeInTime).From(0);

        BGTransition = true;
    }

    void Update()
    {
        if (LocationController.Instance != null)
        {
            // Only a false-to-true change triggers the fade-out; a change back to false just
            // updates the tracked state.
            if (LocationController.Instance.BackgroundTransition.inTransition != BGTransition)
            {

                BGTransition = !BGTransition;
                if (BGTransition)
                {
                    if (useColorTransition)
                        myImage.DOColor(fadeColor, fadeOutTime);
                    else
                        myImage.DOFade(0, fadeOutTime).SetDelay(2);
                }
            }
        }
    }
}
