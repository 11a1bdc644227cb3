/*
 * Drives a set of MovingScenarioScroller layers. SetSpeeds stores four Background speed settings
 * in slot order, and EnableAllScrollers applies slot i to Scrollers[i] and turns it on.
 * EnableSingle sets one layer from a raw vector, while DisableAllScrollers stops them all.
 */
using Core.Objects.Classes;
using UnityEngine;

namespace Core.Control.Controllers
{
    public class ScrollersController : MonoBehaviour
    {
        [Header("Backgrounds")] 
        public MovingScenarioScroller[] Scrollers;

        private Background[] speeds;

        private void Awake()
        {
            Init();
        }

        public void Init()
        {
            // There are four slots: background, midground, player image, foreground. Scrollers is
            // matched to them by index, so it needs at most four entries, in that order. Calling
            // Init again empties every slot.
            speeds = new Background[4];
        }

        public void SetSpeeds(Background background, Background midground, Background playerImage, Background foreground)
        {
            speeds[0] = background;
            speeds[1] = midground;
            speeds[2] = playerImage;
            speeds[3] = foreground;
        }

        public void EnableSingle(int index, Vector2 speed)
        {
            Scrollers[index].SetScrollSpeed(speed);
            Scrollers[index].enabled = true;
        }

        public void EnableAllScrollers()
        {
            for (int index = 0; index < Scrollers.Length; index++)
            {
                Scrollers[index].SetScrollSpeed(speeds[index]);
                Scrollers[index].enabled = true;
            }
        }

        public void DisableAllScrollers()
        {
            for (int index = 0; index < Scrollers.Length; index++)
            {
                Scrollers[index].enabled = false;
            }
        }
    }
}
