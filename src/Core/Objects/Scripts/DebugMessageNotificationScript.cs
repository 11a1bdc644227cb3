/*
 * Shows a random test warning from a fixed list through MessagePresenter, either timed or held
 * behind an overlay, with the serialized sprite attached only when asked.
 */
using Core.Arch;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class DebugMessageNotificationScript : MonoBehaviour
    {
        public Sprite _defaultDebugSprite;

        void Start()
        {
            MessagePresenter.Instantiate(null);
        }

        public void ShowDebugMessage(bool withImage)
        {
            string[] messages = { "YOU DROPPED A CLUE", "YOU KICKED A SKELETON", "A SKELETON KICKED YOU OFF A LEDGE", "YOU FOUND A CLUE", "A SPEAKING DOG OVERHEARD YOUR PLAN" };
            // Random.Range with int bounds excludes the upper bound, so the index runs 0 to 4; the
            // literal 3 fills ShowTimed's fourth argument.
            MessagePresenter.ShowTimed("WARNING", messages[UnityEngine.Random.Range(0, messages.Length)], ":", 3, withImage? _defaultDebugSprite: null);
        }

        public void ShowDebugMessageWithHold(bool withImage)
        {
            string[] messages = { "YOU DROPPED A CLUE", "YOU KICKED A SKELETON", "A SKELETON KICKED YOU OFF A LEDGE", "YOU FOUND A CLUE", "A SPEAKING DOG OVERHEARD YOUR PLAN" };
            MessagePresenter.ShowWithOverlayHold("WARNING", messages[UnityEngine.Random.Range(0, messages.Length)]+ " .CLICK.", ":", null, withImage? _defaultDebugSprite: null);
        }


    }
}
