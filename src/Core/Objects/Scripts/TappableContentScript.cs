/*
 * Forwards the postcard-trigger animation signal to the owning TappableScript if one is set. The
 * container field isn't serialized, so code must assign it.
 */
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class TappableContentScript : MonoBehaviour
    {
        [System.NonSerialized]
        [HideInInspector]
        public TappableScript container;

        private void OnAnimationReadyForPostcardTrigger()
        {
            if (container != null)
            {
                container.OnAnimationReadyForPostcardTrigger();
            }
        }
    }
}
