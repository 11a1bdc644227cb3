/*
 * Nudges the chosen panel once on Awake by an offset picked from the canvas aspect ratio, added to
 * its authored local position.
 */
using Core.Arch.Utilities;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class ChosenPanelScript : MonoBehaviour
    {
        public RectTransform ScenarioCanvas;
        public RectTransform ChosenPanel;
        
        private void Awake()
        {
            var aspectRatio = ScenarioCanvas.rect.width / ScenarioCanvas.rect.height;
            
            //16:9
            if (Utilities.FloatComparison(aspectRatio,1.7777778f,0.1f))
            {
                // Example: a 1920×1080 canvas gives 1.7778 and moves the panel 125 right and 50
                // up. This check runs first, so it wins for any ratio that would also match 1.6.
                ChosenPanel.localPosition = new Vector3(ChosenPanel.localPosition.x + 125f,
                    ChosenPanel.localPosition.y + 50f,
                    ChosenPanel.localPosition.z);
            }
            //16:10
            else if (Utilities.FloatComparison(aspectRatio, 1.6f, 0.1f ))
            {
                // A 1920×1200 canvas gives 1.6 and moves the panel 60 left and 25 down.
                ChosenPanel.localPosition = new Vector3(ChosenPanel.localPosition.x - 60f,
                    ChosenPanel.localPosition.y - 25f,
                    ChosenPanel.localPosition.z);
            }
            else if (aspectRatio > 1.7777778f)
            {
                // Wider ratios that match neither check, such as 2560×1080 at about 2.37, shift by
                // (50, 25).
                ChosenPanel.localPosition = new Vector3(ChosenPanel.localPosition.x + 50f,
                    ChosenPanel.localPosition.y + 25f,
                    ChosenPanel.localPosition.z);
            }
            else if (aspectRatio < 1.7777778f)
            {
                // Narrower ratios such as 4:3 at 1.33 shift by (25, 5).
                ChosenPanel.localPosition = new Vector3(ChosenPanel.localPosition.x + 25f,
                    ChosenPanel.localPosition.y + 5f,
                    ChosenPanel.localPosition.z);
            }
        }
    }
}
