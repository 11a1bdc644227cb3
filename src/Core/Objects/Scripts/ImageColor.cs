/*
 * Sets the colour of the Image on the same object from HSV or RGB values, in either 0–1 or larger
 * integer scales, and can restore the colour it had at Awake.
 */
using Core.Objects.Classes;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class ImageColor : MonoBehaviour
    {
        Image image;
        Color originalColor;

        void Awake()
        {
            image = GetComponent<Image>();
            originalColor = image.color;
        }

        public void ResetToOriginalColor()
        {
            image.color = originalColor;
        }

        public void SetColorHSVFloat( float h, float s, float v)
        {
            image.color = Color.HSVToRGB(h, s, v);
        }
    
        /// <summary>
        /// Hue is divided by 400 and saturation and value by 255, so (200, 255, 128) becomes
        /// roughly (0.5, 1, 0.5).
        /// </summary>
        public void SetColorHSV256( float h, float s, float v)
        {
            //Scale Normalize from the aberrant scales in the background file
            image.color = Color.HSVToRGB(h/400, s/255, v/255);
        }
        
        public void SetColorRGBFloat( float r, float g, float b)
        {
            image.color = new Color(r,g,b);
        }
    
        public void SetColorRGB256( float r, float g, float b)
        {
            image.color = new Color(r/255,g/255,b/255);
        }

        public void SetColor( Background background)
        {
            // An all-zero HSV triple leaves the current colour untouched.
            if(background.ColourHue == 0 && background.ColourSaturation == 0 && background.ColourValue == 0)
                return;

            SetColorHSV256(background.ColourHue,background.ColourSaturation,background.ColourValue);
        }
    }
}
