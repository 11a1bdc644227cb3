/*
 * On Awake, narrows the carousel by 500 units when Utilities.FloatComparison matches the canvas
 * aspect ratio to 1.6 (16:10) with a 0.1 margin, as with a 1920×1200 canvas; other ratios keep the
 * authored width.
 */
using Core.Arch.Utilities;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class CarouselFitterScript : MonoBehaviour
    {
        public RectTransform ScenarioCanvas;
        public RectTransform CarouselRectTransform;

        private void Awake()
        {
            var aspectRatio = ScenarioCanvas.rect.width / ScenarioCanvas.rect.height;
        
            if (Utilities.FloatComparison(aspectRatio, 1.6f, 0.1f ))
            {
                CarouselRectTransform.sizeDelta = new Vector2(CarouselRectTransform.sizeDelta.x - 500f,
                    CarouselRectTransform.sizeDelta.y);
            }
        }
    }
}
