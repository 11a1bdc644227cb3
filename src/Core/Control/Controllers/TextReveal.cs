/*
 * Fades a TextMeshPro text in or out by writing each glyph's four vertex alphas straight into the
 * mesh color arrays. It repeats passes until every vertex reaches the target alpha. Enabling makes
 * the text transparent and starts a fade-in, and any change to this text restarts it. FadeOutText
 * runs the same routine toward zero. Disabling stops the routine and restores the original color.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;
using DG.Tweening;
using UnityEngine.UI;

namespace Core.Control.Controllers
{
    public class TextReveal : MonoBehaviour
    {
        public float Speed;
        
        /// <summary>
        /// The pause between passes in seconds; each wait lasts until at least this much frame time
        /// has gone by.
        /// </summary>
        private const float frameTime = 0.05f;
        private TMP_Text textComponent;
        private Coroutine setUpCoroutine;
        private Color startColor;
        private Color startColorClear;
        /// <summary>
        /// Ensures startColor and startColorClear are taken only once, from the color the component
        /// has when SetupStartColor first runs.
        /// </summary>
        private bool haveSetStartColor;

        private void Awake()
        {
            textComponent = GetComponent<TMP_Text>();
            SetupStartColor();
        }

        private void SetupStartColor()
        {
            if (haveSetStartColor == false)
            {
                haveSetStartColor = true;
                startColor = textComponent.color;
                startColorClear = startColor;
                startColorClear.a = 0;
            }
        }

        private void OnEnable()
        {
            SetupStartColor();

            if (textComponent != null && textComponent.enabled)
            {
                // A zero alpha makes the generated vertices start transparent, so the coroutine
                // fades them up from 0.
                textComponent.color = startColorClear;
            }

            // This event fires for every TMP object, which is why OnTextChanged compares the
            // sender with this component.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(OnTextChanged);
            setUpCoroutine = StartCoroutine(SetUpLetters());
        }

        private void OnDisable()
        {
            if (setUpCoroutine != null)
            {
                StopCoroutine(setUpCoroutine);
                setUpCoroutine = null;
            }

            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(OnTextChanged);

            if (textComponent != null && textComponent.enabled)
            {
                // Restores the captured color so the text is fully shown at its authored alpha,
                // even when disabled mid-fade.
                textComponent.color = startColor;
            }
        }

        void OnTextChanged(Object obj)
        {
            if (obj == textComponent)
            {
                if (setUpCoroutine != null)
                {
                    StopCoroutine(setUpCoroutine);
                }

                // A text change rebuilds the mesh, so the fade restarts against the new vertex
                // data.
                setUpCoroutine = StartCoroutine(SetUpLetters());
            }
        }

        public void FadeOutText()
        {
            if (setUpCoroutine != null)
            {
                StopCoroutine(setUpCoroutine);
            }
            
            // Passing true sets the target alpha to 0, and the same per-vertex loop fades every
            // glyph out.
            setUpCoroutine = StartCoroutine(SetUpLetters(true));
        }

        IEnumerator SetUpLetters(bool reverse = false)
        {
            var textInfo = textComponent.textInfo;

            float delay;

            delay = frameTime;

            // Give time to setup
            if (textInfo.characterInfo.Length == 8)
            {
                delay = frameTime;
                while (delay > 0)
                {
                    yield return null;
                    delay -= Time.deltaTime;
                }
            }

            Color32 c0 = textComponent.color;
            Color32 c1 = textComponent.color;
            Color32 c2 = textComponent.color;
            Color32 c3 = textComponent.color;

            int characterCount = textInfo.characterCount;
            // Holds one flag per vertex, four per character, and the loop ends only when all are
            // true. With zero characters the array is empty, so All returns true and the routine
            // ends after one pass.
            bool[] vertexFadeCompleteCount = new bool[characterCount * 4];
            byte[] alpha = new byte[4];
            float timeElapsed = 0f;
            Color32[] newVertexColors;
            float speed;
            // Letter Loop
            int target = reverse == false ? 255 : 0;
            while (true)
            {
                int currentCharacter = 0;
                timeElapsed += Time.deltaTime;

                currentCharacter = 0;

                while (currentCharacter < characterCount)
                {
                    if (characterCount == 0)
                    {
                        delay = 0.25f;
                        while (delay > 0)
                        {
                            yield return null;
                            delay -= Time.deltaTime;
                        }
                    }
                    else
                    {
                        int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
                        newVertexColors = textInfo.meshInfo[materialIndex].colors32;
                        int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;
                        // Earlier characters get a larger factor, so the text reveals roughly from
                        // its start. For 10 characters, character 0 and Speed 1, this is 0.1 +
                        // Speed = 1.1 while timeElapsed^20 is still negligible (0.5^20 ≈
                        // 0.000001). That term reaches 1 at one second and about 38 at 1.2
                        // seconds, making lerp factors of 1 or more increasingly likely;
                        // Mathf.Lerp clamps those, landing the vertex on target.
                        speed = (characterCount - currentCharacter) * 0.01f + Mathf.Pow(timeElapsed, 20) + Speed;

                        if (textInfo.characterInfo[currentCharacter].isVisible)
                        {
                            vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;

                            // Each corner uses a different random range, so a glyph's four corners
                            // fade at uneven rates. For example, alpha 0, target 255 and factor
                            // 0.05 give 12.75, which the byte cast truncates to 12.
                            alpha[0] = (byte) Mathf.Lerp(newVertexColors[vertexIndex + 0].a, target, Random.Range(0.0f, 0.1f) * speed);
                            alpha[1] = (byte) Mathf.Lerp(newVertexColors[vertexIndex + 1].a, target, Random.Range(0.0f, 0.3f) * speed);
                            alpha[2] = (byte) Mathf.Lerp(newVertexColors[vertexIndex + 2].a, target, Random.Range(0.0f, 0.1f) * speed);
                            alpha[3] = (byte) Mathf.Lerp(newVertexColors[vertexIndex + 3].a, target, Random.Range(0.0f, 0.4f) * speed);

                            for (int j = 0; j < alpha.Length; j++)
                            {
                                // Truncation can leave a fade-in stuck just below 255. Any alpha
                                // of 249 or more is therefore set straight to target when fading
                                // in.
                                alpha[j] = !reverse && alpha[j] >= 249 ? (byte)target : alpha[j];
                                vertexFadeCompleteCount[currentCharacter * 4 + j] = alpha[j] == target;
                            }

                            // The RGB channels come from each character's own color, and only
                            // alpha comes from the fade.
                            c0.r = c1.r = c2.r = c3.r = textInfo.characterInfo[currentCharacter].color.r;
                            c0.g = c1.g = c2.g = c3.g = textInfo.characterInfo[currentCharacter].color.g;
                            c0.b = c1.b = c2.b = c3.b = textInfo.characterInfo[currentCharacter].color.b;
                            c0.a = alpha[0];
                            c1.a = alpha[1];
                            c2.a = alpha[2];
                            c3.a = alpha[3];

                            newVertexColors[vertexIndex + 0] = c0;
                            newVertexColors[vertexIndex + 1] = c1;
                            newVertexColors[vertexIndex + 2] = c2;
                            newVertexColors[vertexIndex + 3] = c3;
                        }
                        else
                        {
                            // An invisible character, such as a space, has nothing to fade.
                            for (int j = 0; j < alpha.Length; j++) vertexFadeCompleteCount[currentCharacter * 4 + j] = true;
                        }
                    }

                    currentCharacter++;
                }

                // Uploads the edited color arrays to the mesh once per pass, after every character
                // has been written.
                textComponent.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);

                if (vertexFadeCompleteCount.All(x => x))
                {
                    break;
                }

                delay = frameTime;
                timeElapsed += delay;
                while (delay > 0)
                {
                    yield return null;
                    delay -= Time.deltaTime;
                }
            }
        }
    }
}
