using UnityEngine;

namespace TapticPlugin
{
    /// <summary>
    /// Marks a button that gives haptic feedback when pressed. VibrationDisabled is the player's
    /// setting for the whole game and is saved with it.
    /// </summary>
    public class TapticButton : MonoBehaviour
    {
        public enum Feedback
        {
            ImpactMedium
        }

        public static bool VibrationDisabled;

        public Feedback feedback;
    }
}
