/*
 * Draws one route line on the map, moving it between the LineState values that index the four
 * per-state tables. Two images are layered. The static image shows the settled look. The dynamic
 * image uses a per-line copy of its material, whose "_AlphaCutOff" float, masked by
 * alphaMaskSprite, reveals or erases the line. SetState picks one of four changes: an instant
 * swap, a fade from Selected to Potential, a reverse wipe when the state goes down, or a forward
 * wipe when it goes up. Update then advances the wipe each frame, fires timed UnityEvents while
 * drawing into Taken, and copies the finished look onto the static image. When a line finishes
 * entering Selected, it raises SelectRoute and shows a map circle whose click invokes
 * OnLineChosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Objects.Classes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{

    public class LineScript : MonoBehaviour {
        /// <summary>
        /// The time of the last key sets the wipe's length in animation-time units. With this
        /// default curve the length is 1. SetState can move that key for Taken lines, and the
        /// change stays on this instance's curve for later wipes.
        /// </summary>
        public AnimationCurve animationCurve = new AnimationCurve(new[] { new Keyframe(0.0f, 0.0f), new Keyframe(1f, 1f) });
        /// <summary>
        /// All four tables are indexed by (int)LineState, so the enum's values must stay within 0
        /// to 3. Awake fills in the sprites and two of the colours from the images authored in the
        /// scene.
        /// </summary>
        private Sprite[] spriteByState  = new Sprite[4];
        private Color[] colorByState = new[] { Color.white, Color.white ,Color.gray, Color.white };
        /// <summary>
        /// These values multiply Time.deltaTime. With a curve length of 1, a wipe at speed 3 takes
        /// about a third of a second, and the entry at index 3 takes a full second.
        /// </summary>
        private float[] animSpeedByState = new float[] { 3, 3, 3, 1 };
        private bool[] hitBoxesEnabledByState = new[] { false, true, false, false};
        public Route route;
        private Route linkedRoute;

        public Image dynamicImage;
        private Image staticImage;
        private Sprite chosenSprite;
        public Sprite alphaMaskSprite;
        private Sprite inactiveSprite;
        private InvisibleClickableUI[] myHitBoxes;
        public LineState lineState;
        public Button myButton;
        public MapCircleButtonScript mapCircleButton;

        public AudioClip audioClipSelected;
        public AudioClip audioClipChosen;
        public AudioClip musicalCue;
        private bool playInReverse;
        private bool useAnimationCurve;
        private bool _animating;
        private bool fireEvents;
        private float animationMultiplier;
        private float currentAnimTime;
        private Material cutOffMaterial;
        public bool animating { get { return _animating; } }
        /// <summary>
        /// Index of the next eventTriggerPoints entry to fire. It advances by one each time an
        /// entry fires.
        /// </summary>
        private int currentTriggerPoint;
        [Serializable]
        public struct EventAndTriggerPoint {
            public float triggerPoint;
            public UnityEvent myEvent;
        }

        public bool paused;
        /// <summary>
        /// Created on the first OnEnable and shared by every line. Lines add themselves on enable
        /// and remove themselves on disable or destroy.
        /// </summary>
        public static List<LineScript> Instances;
        public EventAndTriggerPoint[] eventTriggerPoints;
        [HideInInspector] public UnityEvent OnDrawCompleteEvent;
        public UnityEvent OnLineChosen;
        private bool haveSetupDynamicMaterials;
        internal RectTransform rectTran;
        /// <summary>
        /// The reveal fraction from 0 to 1 that Update writes to "_AlphaCutOff".
        /// </summary>
        private float _currentPercent;
        public float currentPercent { get { return _currentPercent; } }
        public Event test;

        //set up the line object references
        public void Awake() {
            // Hit boxes are looked up in children, and the search includes this object. Both
            // images start hidden until SetState gives the line a state.
            myHitBoxes = GetComponentsInChildren<InvisibleClickableUI>();
            rectTran = GetComponent<RectTransform>();
            staticImage = GetComponent<Image>();
            staticImage.enabled = false;
            dynamicImage.enabled = false;
            // The dynamic image's authored sprite becomes the Taken look. The static image's
            // sprite serves every other state.
            chosenSprite = dynamicImage.sprite;
            inactiveSprite = staticImage.sprite;
            if (lineState == LineState.Remote) {
                SetHitBoxesActive(false);
            }

            spriteByState[(int)LineState.Remote] = inactiveSprite;
            spriteByState[(int)LineState.Potential] = inactiveSprite;
            spriteByState[(int)LineState.Selected] = inactiveSprite;
            spriteByState[(int)LineState.Taken] = chosenSprite;

            // Taken uses the dynamic image's authored tint and Selected uses the static image's.
            // The other two states keep the defaults of white and gray.
            colorByState[(int)LineState.Taken] = dynamicImage.color;
            colorByState[(int)LineState.Selected] = staticImage.color;
        }
        public void OnEnable() {
            if (route != null) {
                // Finds the model route with the same InkLink and points it back at this line.
                // FirstOrDefault returns null when nothing matches, and then no link is made.
                Route actualRoute = Singleton<DataModel>.Instance.PotentialRoutes.FirstOrDefault(r => r.InkLink == route.InkLink);
                if (actualRoute != null) {
                    actualRoute.lineScript = this;
                    linkedRoute = actualRoute;
                }
            }
            if (Instances == null) {
                Instances = new List<LineScript>();
            }

            Instances.Add(this);
        }
        public void OnDisable() {
            Instances.Remove(this);
        }
        public void OnDestroy() {
            Instances.Remove(this);
            if (route != null) {
                route.lineScript = null;
            }
            // The model's route linked in OnEnable lets go of this line too, unless another line
            // has taken it since.
            if (linkedRoute != null && linkedRoute.lineScript == this) {
                linkedRoute.lineScript = null;
            }
        }
        //setup the dynamic shaders when they are needed.
        private void SetupDynamicMaterials() {
            if (!haveSetupDynamicMaterials) {
                if (alphaMaskSprite == null) {
                    Debug.LogError("alphaMaskSprite is null on LinScript " + gameObject.name);
                }
                // A per-line copy keeps this line's cutoff value from affecting other lines that
                // share the material. The flag below makes this run once per instance.
                cutOffMaterial = Instantiate(dynamicImage.material);
                cutOffMaterial.SetTexture("_AlphaMaskTex", alphaMaskSprite.texture);
                dynamicImage.color = Color.white;
                dynamicImage.material = cutOffMaterial;
                haveSetupDynamicMaterials = true;
            }
        }

        public void SetState(LineState nextLineState, bool instant = false, bool onlyIfGreaterState = false, float animDelay = 0) {
            // A Taken line no longer responds as a button.
            myButton.enabled = (nextLineState != LineState.Taken);

            // A negative start time delays the wipe, because Update clamps time below zero to 0.
            // For example, animDelay 0.5 at speed 3 holds the line still for about 0.17 s.
            currentAnimTime = -animDelay;
            _currentPercent = 0;
            if (instant) {
                dynamicImage.enabled = false;
                this.cutOffMaterial.DOKill();
                this.staticImage.DOKill();
                staticImage.sprite = spriteByState[(int)nextLineState];
                staticImage.color = colorByState[(int)nextLineState];
                staticImage.enabled = true;
                _animating = false;
                fireEvents = false;
            } else if (lineState != nextLineState) {
                if (lineState > nextLineState) {
                    // This early return happens after the button and timer changes above, so those
                    // still take effect.
                    if (onlyIfGreaterState) {
                        return;
                    }
                    this.cutOffMaterial.DOKill();
                    this.staticImage.DOKill();

                    // A drop from Selected to Potential fades instead of wiping. If a wipe is
                    // still showing, the material fades to alpha 0 over 0.4 s on top of a static
                    // image that already shows Potential. Otherwise the static tint tweens from
                    // the Selected colour to the Potential colour over 0.5 s. In both cases it
                    // returns before any wipe is set up.
                    if (nextLineState == LineState.Potential && lineState == LineState.Selected) {
                        mapCircleButton.Hide();
                        if (dynamicImage.enabled) {
                            this.staticImage.enabled = true;
                            staticImage.sprite = spriteByState[(int)nextLineState];
                            staticImage.color = colorByState[(int)nextLineState];
                            cutOffMaterial.DOFade(0, .4f);

                        } else {
                            this.staticImage.enabled = true;
                            staticImage.sprite = spriteByState[(int)nextLineState];
                            dynamicImage.enabled = false;
                            staticImage.DOColor(colorByState[(int)nextLineState], .5f).From(colorByState[(int)lineState]);
                        }
                        _animating = false;
                        lineState = nextLineState;
                        SetHitBoxesActive(hitBoxesEnabledByState[(int)lineState]);
                        return;
                    }

                    // For any other drop, the dynamic image keeps the old look and is erased in
                    // reverse. The cutoff starts at 1 and the timing is linear, which uncovers the
                    // static image set to the new look.
                    SetupDynamicMaterials();

                    dynamicImage.enabled = true;
                    //copy sprite/color to dynamic
                    dynamicImage.sprite = spriteByState[(int)lineState];
                    cutOffMaterial.color = colorByState[(int)lineState];

                    //set nextStates color to static
                    if (nextLineState > LineState.Remote) {
                        this.staticImage.enabled = true;
                        staticImage.sprite = spriteByState[(int)nextLineState];
                        staticImage.color = colorByState[(int)nextLineState];
                    } else {
                        staticImage.enabled = false;
                        dynamicImage.color = staticImage.color;
                    }


                    animationMultiplier = animSpeedByState[(int)nextLineState];
                    playInReverse = true;


                    _animating = true;
                    fireEvents = false;
                    cutOffMaterial.SetFloat("_AlphaCutOff", 1);
                    useAnimationCurve = false;
                } else {
                    // For a rise, the dynamic image shows the new look and draws forward from
                    // cutoff 0. The static image underneath keeps the old look, and it is hidden
                    // if the old state was Remote.
                    this.cutOffMaterial.DOKill();
                    this.staticImage.DOKill();

                    SetupDynamicMaterials();
                    dynamicImage.enabled = true;
                    //copy sprite/color to dynamic
                    dynamicImage.sprite = spriteByState[(int)nextLineState];
                    cutOffMaterial.color = colorByState[(int)nextLineState];

                    this.staticImage.enabled = (lineState != LineState.Remote);
                    staticImage.sprite = spriteByState[(int)lineState];
                    staticImage.color = colorByState[(int)lineState];



                    animationMultiplier = animSpeedByState[(int)nextLineState];
                    playInReverse = false;
                    _animating = true;
                    if (nextLineState == LineState.Taken) {
                        Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, audioClipChosen);
                        if (musicalCue != null) {//Change music with first taken route
                            Singleton<AudioManager>.Instance.CrossFade(AudioSourceType.Music, musicalCue, 1, 1, 0, true);
                        }

                        fireEvents = true;
                        useAnimationCurve = true;
                        //this is a little bit unreadable but it takes the thickness of the lines, puts it into the risks and converts it to a time as if it was linear.
                        if (route != null && route.Data.risks > 0) {
                            // For example, risks of 2 moves the last key to time 5.0 with value
                            // 1.02. The wipe then lasts five curve units. Because the value
                            // overshoots to 1.02, the clamped percent reaches 1 just before the
                            // end.
                            animationCurve.MoveKey(animationCurve.keys.Length - 1, new Keyframe(route.Data.risks * 1.5f + 2.0f, 1.02f));
                        }
                    } else {
                        if (nextLineState == LineState.Selected) {
                            Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, audioClipSelected);
                        }

                        fireEvents = false;
                        useAnimationCurve = true;
                    }


                    cutOffMaterial.SetFloat("_AlphaCutOff", 0);
                }
            }

            // Only paths that did not return early reach this point. Hit boxes follow the table
            // for the new state.
            lineState = nextLineState;
            SetHitBoxesActive(hitBoxesEnabledByState[(int)lineState]);
        }
        private void SetHitBoxesActive(bool active) {
            if (myHitBoxes == null) {
                return;
            }
            for (int i = 0; i < myHitBoxes.Length; i++) {
                myHitBoxes[i].enabled = active;
            }
        }
        private void Update() {

            if (_animating && !paused) {
                currentAnimTime += (Time.deltaTime * animationMultiplier);
                // endTime is 1 for the default curve, or the moved key's time for a risky Taken
                // line.
                float endTime = animationCurve.keys[animationCurve.length - 1].time;
                bool isComplete = currentAnimTime >= endTime;
                _currentPercent = 0;
                if (useAnimationCurve) {
                    if (playInReverse) {
                        // Example: with endTime 1 and speed 3, after 0.1 s the time is 0.3. A
                        // linear forward wipe gives 0.3 and a linear reverse gives 0.7. Curve mode
                        // reads the curve at t, or at endTime − t when reversed.
                        _currentPercent = Mathf.Clamp01(animationCurve.Evaluate(endTime - Mathf.Max(0, currentAnimTime)));
                    } else {
                        _currentPercent = Mathf.Clamp01(animationCurve.Evaluate(Mathf.Max(0, currentAnimTime)));
                    }
                } else {
                    if (playInReverse) {
                        _currentPercent = Mathf.Clamp01((endTime - Mathf.Max(0, currentAnimTime)) / endTime);
                    } else {
                        _currentPercent = Mathf.Clamp01((Mathf.Max(0, currentAnimTime)) / endTime);
                    }
                }
                if (fireEvents) {
                    if (currentTriggerPoint < eventTriggerPoints.Length && eventTriggerPoints[currentTriggerPoint].triggerPoint <= _currentPercent) {
                        eventTriggerPoints[currentTriggerPoint].myEvent.Invoke();
                        currentTriggerPoint++;
                    }
                }
                // The final frame skips the cutoff write because the dynamic image is hidden
                // below.
                if (isComplete) {
                    currentAnimTime = endTime;
                    if (fireEvents) {
                        // Only Taken draws set fireEvents, so only they report completion.
                        OnDrawCompleteEvent.Invoke();
                    }
                    _animating = false;
                    if (playInReverse) {
                        dynamicImage.enabled = false;
                    } else {
                        // After a forward wipe, the static image takes over the drawn sprite and
                        // the material colour, so hiding the dynamic image leaves the look
                        // unchanged.
                        staticImage.sprite = dynamicImage.sprite;
                        staticImage.color = cutOffMaterial.color;
                        dynamicImage.enabled = false;
                        staticImage.enabled = (lineState > LineState.Remote);
                    }

                    if (lineState == LineState.Selected) {
                        Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.SelectRoute);
                        ShowMapCircle();
                    }

                } else {
                    cutOffMaterial.SetFloat("_AlphaCutOff", _currentPercent);
                }
            }
        }

        private void ShowMapCircle() {
            mapCircleButton.Show();
            // Old listeners are removed first so that repeated selections do not stack extra
            // OnLineChosen calls on a single click.
            mapCircleButton.OnCircleClicked.RemoveAllListeners();
            mapCircleButton.OnCircleClicked.AddListener(OnLineChosen.Invoke);
        }
    }
}
