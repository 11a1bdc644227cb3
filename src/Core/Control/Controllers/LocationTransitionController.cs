using System.Collections;
using UnityEngine;

namespace Core.Control.Controllers
{
    /// <summary>
    /// Moves a sky texture by scrolling the vertical offset of _MainTex on the shared material, and
    /// puts the offset back when disabled.
    /// </summary>
    public class LocationTransitionController : MonoBehaviour
    {
        public float scrollSpeed;

        public float skyPosition = 1f;

        public float nextScenarioPosition;

        private Vector2 savedOffset;

        private bool transitionToSky;

        bool atSky;

        private bool transitionToNextScenario;

        bool atNextScenario;

        private float lastY;

        Material material;


        private void Start()
        {
            transitionToSky = true;
            atSky = false;
            transitionToNextScenario = false;
            atNextScenario = false;
            // The material is shared, so the offset change reaches every renderer that uses it,
            // which is why OnDisable restores it.
            material = GetComponent<Renderer>().sharedMaterial;
            savedOffset = material.GetTextureOffset("_MainTex");
            nextScenarioPosition = savedOffset.y;
            StartCoroutine(TransitionToSky());
        }

        private void LateUpdate()
        {
            if (transitionToNextScenario && !atNextScenario)
            {
                // Scrolls the opposite way to the coroutines and wraps into 0..1, stopping once
                // below the saved start offset.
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
                // The offset wraps within 0..2 and is driven by absolute time, not time since the
                // start. Arrival is set once the offset gets to skyPosition or beyond.
                float offset = Mathf.Repeat(Time.time * scrollSpeed, 2);
                Vector2 offsetToSet = new Vector2(savedOffset.x, offset);
                material.SetTextureOffset("_MainTex", offsetToSet);
                atSky |= (skyPosition - offsetToSet.y) < Mathf.Epsilon;
                yield return null;
            }
        }

        public IEnumerator TransitionToNextScenario()
        {
            transitionToNextScenario = true;
            while (transitionToNextScenario && !atNextScenario)
            {
                float offset = Mathf.Repeat(Time.time * scrollSpeed, 2);
                Vector2 offsetToSet = new Vector2(savedOffset.x, offset);
                material.SetTextureOffset("_MainTex", offsetToSet);
                // This is true at any offset at or below nextScenarioPosition, so it can stop on
                // the first frame whenever the wrapped offset already lies below the start.
                atNextScenario |= (offsetToSet.y - nextScenarioPosition) < Mathf.Epsilon;
                yield return null;
            }
        }

        private void OnDisable()
        {
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", savedOffset);
        }
    }
}
