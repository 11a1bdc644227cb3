/*
 * Scrolls the vertical texture offset of this renderer's shared material. Start records the
 * current offset and runs TransitionToSky, which raises the offset toward skyPosition.
 * TransitionToNextScenario lowers it back toward the recorded start. Flags stop each movement once
 * its target is passed, and OnDisable puts the recorded offset back on the shared material.
 */
using System.Collections;
using UnityEngine;

namespace Core.Control.Controllers
{
    public class LocationTransitionController : MonoBehaviour
    {
        public float scrollSpeed;

        public float skyPosition = 1f;

        public float nextScenarioPosition;

        /// <summary>
        /// Offset at Start: its x is kept throughout, and it is restored on disable.
        /// </summary>
        private Vector2 savedOffset;

        private bool transitionToSky;

        bool atSky;

        private bool transitionToNextScenario;

        bool atNextScenario;

        private bool scrollingToNextScenario;

        private float lastY;

        Material material;


        private void Start()
        {
            transitionToSky = true;
            atSky = false;
            transitionToNextScenario = false;
            atNextScenario = false;
            material = GetComponent<Renderer>().sharedMaterial;
            savedOffset = material.GetTextureOffset("_MainTex");
            // Replaces any inspector value with the starting y, so the return trip ends where the
            // scene began.
            nextScenarioPosition = savedOffset.y;
            StartCoroutine(TransitionToSky());
        }

        private void LateUpdate()
        {
            // TransitionToNextScenario drives the offset itself, so this leaves it alone once that
            // coroutine has started.
            if (transitionToNextScenario && !atNextScenario && !scrollingToNextScenario)
            {
                // Wraps into 0..1, stopping once below the saved start offset.
                float offset = Mathf.Repeat(Time.time * -scrollSpeed, 1);
                Vector2 offsetToSet = new Vector2(savedOffset.x, offset);
                material.SetTextureOffset("_MainTex", offsetToSet);
                atNextScenario |= offsetToSet.y < nextScenarioPosition;
            }
        }

        public IEnumerator TransitionToSky()
        {
            transitionToSky = true;
            while (transitionToSky && !atSky)
            {
                // The offset climbs from where it stands, the saved start, and wraps within 0..2.
                // Arrival is set once the offset gets to skyPosition or beyond.
                float offset = Mathf.Repeat(material.GetTextureOffset("_MainTex").y + Time.deltaTime * scrollSpeed, 2);
                Vector2 offsetToSet = new Vector2(savedOffset.x, offset);
                material.SetTextureOffset("_MainTex", offsetToSet);
                // With skyPosition 1 and an offset of 0.98, the gap 0.02 is not below Epsilon, so
                // the climb continues. At 1.01 the gap is negative and arrival is set.
                atSky |= (skyPosition - offsetToSet.y) < Mathf.Epsilon;
                yield return null;
            }
        }

        public IEnumerator TransitionToNextScenario()
        {
            transitionToNextScenario = true;
            scrollingToNextScenario = true;
            while (transitionToNextScenario && !atNextScenario)
            {
                // The offset falls from where it stands, back down to nextScenarioPosition.
                float offset = material.GetTextureOffset("_MainTex").y - Time.deltaTime * scrollSpeed;
                Vector2 offsetToSet = new Vector2(savedOffset.x, offset);
                material.SetTextureOffset("_MainTex", offsetToSet);
                // Arrival is set once the offset reaches nextScenarioPosition or falls below it.
                atNextScenario |= (offsetToSet.y - nextScenarioPosition) < Mathf.Epsilon;
                yield return null;
            }
            // Cleared at the end, so LateUpdate's check can pass again.
            scrollingToNextScenario = false;
        }

        private void OnDisable()
        {
            // Writes the recorded offset back to the shared material.
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", savedOffset);
        }
    }
}
