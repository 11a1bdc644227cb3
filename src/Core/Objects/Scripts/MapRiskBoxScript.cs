/*
 * Shows, in a map UI box, the items a route drops as the player follows it. SetRiskDisplayForRoute
 * reads the route's data, builds a shuffled list of item codes and turns the threat needle. It
 * clears tracking, so StartTrackingLine must be called afterwards. Update then compares the
 * watched line's progress with a threshold for the next item and calls FinaliseCurrentItem, which
 * plays a coin animation and sound and updates the counters. Reset hides the coin template and
 * clears state by passing null to SetRiskDisplayForRoute.
 */
namespace Core.Objects.Scripts {
    using System.Collections.Generic;
    using Core.Arch;
    using Core.Arch.Enums;
    using Core.Arch.Managers;
    using Core.Objects.Classes;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class MapRiskBoxScript : MonoBehaviour {

        // references
        public Image threatLevelIndicator;

        public RectTransform needleRect, risksCoinRect, itemBoxRect;

        /// <summary>
        /// Template only: Reset hides it, and FinaliseCurrentItem shows a clone under the same
        /// parent for each released item.
        /// </summary>
        public Animator FlippyCoinResource;

        //these texts are the old initial value representative, not to be mistaken for be the same displays as the
        //footprint count and diversion count that get displayed in the checkoutscreen where a player has bought diversions and fps
        public TMPro.TextMeshProUGUI footprintCountText, diversionCountText, riskCountText;

        // references to route
        LineScript watchThisLineScript;

        //components
        internal RectTransform rectTransform;

        //number of risk item spaces that we have drawn, 0 at start
        int riskCount, currentRiskIndex;

        // tracks how many items to show at full percentage reveal
        int stockOfFootprints, stockOfDiversions;

        //this is how many footprints and diversions the player has been given from this route
        int currentFootprintCount, currentDiversionCount;

        float flickerTime;

        //percent by threat level item drop
        float riskPercent = 1f;
        float choicePercent;

        bool trackingLine;

        /// <summary>
        /// One code per risk slot: 1 footprint, 2 diversion, 0 nothing. Slots are used from the
        /// last index down to 0.
        /// </summary>
        List<int> finalSpriteValues;

        //cache
        Vector2 tv2;
        public AudioClip FootprintReleaseSound, DiversionReleaseSound, NoDropReleaseSound;

        /// <summary>
        /// Needle angle for each threat level, indexed by the level's integer value.
        /// </summary>
        public float[] threatAngles = new [] {100f, 100f, 50f, 30f, 0f, 0f, 0f};
        public float cursorFlashRate = 2f;

        /// <summary>
        /// Sets the template inactive, resets the counts, puts the box scale back to one and puts
        /// the item box pivot at (0, 0.5).
        /// </summary>
        public void Reset () {
            FlippyCoinResource.gameObject.SetActive (false);

            SetRiskDisplayForRoute(null);
            trackingLine = false;
            
            // Reset can run before Start has cached the component, so it is fetched here too.
            if (rectTransform == null) {
                rectTransform = GetComponent<RectTransform> ();
            }
            rectTransform.localScale = Vector3.one;
            
            currentFootprintCount = 0;
            currentDiversionCount = 0;
            tv2 = Vector2.zero;
            tv2.x = 0f;
            tv2.y = 0.5f;
            itemBoxRect.pivot = tv2;
        }

        /// <summary>
        /// A null line sets riskCount to 0, so Update never reads the line while it is null.
        /// </summary>
        public void SetRiskDisplayForRoute (LineScript _lineScript) {
            trackingLine = false;

            currentRiskIndex = 0;
            watchThisLineScript = _lineScript;
            if (watchThisLineScript != null) {

                // Risks are clamped to 0..10. The first footprint slots become 1, the next
                // diversion slots become 2 and the rest become 0, then the list is shuffled.
                // Example: risks 5, footprints 2, diversions 1 gives [1,1,2,0,0] before shuffling.
                // Stock beyond the risk count is never shown.
                stockOfFootprints = _lineScript.route.Data.footprints;
                stockOfDiversions = _lineScript.route.Data.diversions;

                //derive the number of risk here
                riskCount = Mathf.Clamp(_lineScript.route.Data.risks, 0, 10);

                currentRiskIndex = riskCount - 1;

                int threatVal = (int) _lineScript.route.Data.threatLevel;

                // Level 0 and any level past the table's end both give zero percentages.
                if (threatVal > 0 && threatVal < RouteData.percentageDropChanceByThreatLevels.Length) {
                    riskPercent = RouteData.percentageDropChanceByThreatLevels[(int) _lineScript.route.Data.threatLevel];

                    choicePercent = RouteData.percentagePreferenceByThreatLevels[(int) _lineScript.route.Data.threatLevel];
                } else {
                    riskPercent = 0f;
                    choicePercent = 0f;
                }

                finalSpriteValues = new List<int> (riskCount);
                for (int i = 0; i < riskCount; i++) {
                    if (i < stockOfFootprints) {
                        finalSpriteValues.Add (1); //its a footprint!
                    } else if (i < stockOfFootprints + stockOfDiversions) {
                        finalSpriteValues.Add (2); //it's a diversion!
                    } else {
                        finalSpriteValues.Add (0); //it's a nothing!
                    }
                }

                ShuffleFinalSpriteValues ();

                UpdateThreatIndicator (_lineScript.route.Data.threatLevel);

            } else {
                //zero the existing set up
                riskCount = 0;
            }

            // The item box pivot X tweens to 0 over one second when there are no risks, otherwise
            // to 1.
            if (riskCount == 0) {
                itemBoxRect.DOPivotX (0f, 1f);
            } else {
                itemBoxRect.DOPivotX (1f, 1f);
            }

            //show text counters as 0.
            riskCountText.text = riskCount.ToString ();
            diversionCountText.text = "0";
            footprintCountText.text = "0";
        }

        internal void Open () {
            // Pivot X tweens to 1 over half a second, starting after a half-second delay. Close
            // tweens it back to 0.
            rectTransform.DOPivotX (1f, 0.5f).From (Vector2.zero, true).SetDelay (0.5f);
        }

        internal void Close () {
            rectTransform.DOPivotX (0f, 0.5f);
        }

        void UpdateThreatIndicator (RouteData.ThreatLevels threatLevel) {
            float angle = threatAngles[(int) threatLevel];

            needleRect.DOLocalRotate (Vector3.forward * angle, 2f).SetEase (Ease.OutElastic, 1.2f);
        }

        /// <summary>
        /// Swaps each position with a random index in 0..riskCount-1. Range's upper bound is
        /// exclusive for ints.
        /// </summary>
        void ShuffleFinalSpriteValues () {
            for (int i = 0; i < riskCount; i++) {
                int tempIndex = UnityEngine.Random.Range (0, riskCount);

                int tempHold = finalSpriteValues[tempIndex];
                finalSpriteValues[tempIndex] = finalSpriteValues[i];
                finalSpriteValues[i] = tempHold;
            }
        }
        
        public void StartTrackingLine () {
            trackingLine = true;
        }

        void Start () {
            
            rectTransform = GetComponent<RectTransform> ();
            
        }

        /// <summary>
        /// Releases the slot at currentRiskIndex and then steps down one. Once the index is below
        /// 0, later calls do nothing.
        /// </summary>
        public void FinaliseCurrentItem () {
            if (currentRiskIndex < 0) return;

            Animator instance;
            if (finalSpriteValues[currentRiskIndex] == 0) {
                // Each clone is destroyed after one second, whether or not its animation state has
                // finished.
                instance = Instantiate (FlippyCoinResource, FlippyCoinResource.transform.parent);
                instance.gameObject.SetActive (true);
                Destroy (instance.gameObject, 1f);
                instance.Play("None");
                if (NoDropReleaseSound != null) {
                    Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, NoDropReleaseSound, 1f);
                }

            } else if (finalSpriteValues[currentRiskIndex] == 1) {
                instance = Instantiate (FlippyCoinResource, FlippyCoinResource.transform.parent);
                instance.gameObject.SetActive (true);
                Destroy (instance.gameObject, 1f);
                instance.Play("Footprint");
                currentFootprintCount++;
                if (FootprintReleaseSound != null) {
                    Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, FootprintReleaseSound, 1f);
                }
            } else if (finalSpriteValues[currentRiskIndex] == 2) {
                instance = Instantiate (FlippyCoinResource, FlippyCoinResource.transform.parent);
                instance.gameObject.SetActive (true);
                Destroy (instance.gameObject, 1f);
                instance.Play("Diversion");
                currentDiversionCount++;
                if (DiversionReleaseSound != null) {
                    Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, DiversionReleaseSound, 1f);
                }
            }

            // Shown before the decrement, this is the number of slots still left. Example: with 4
            // risks the first release shows 3.
            riskCountText.text = currentRiskIndex.ToString ();
            // The footprint and diversion counters change half a second later, after the coin has
            // had time to flip.
            DOVirtual.DelayedCall (0.5f, UpdateCountTexts);

            currentRiskIndex--;
            
            // Pops the risk coin from zero scale back to full after 0.1 seconds.
            risksCoinRect
                .DOScale (Vector3.one, 0.2f)
                .From (Vector3.zero, true).SetDelay (0.1f);

        }

        void UpdateCountTexts () {
            diversionCountText.text = currentDiversionCount.ToString ();
            footprintCountText.text = currentFootprintCount.ToString ();
        }

        void Update () {
            // Slot k (1-based) releases once currentPercent*(riskCount+3) > k. Example: riskCount
            // 4 releases at progress above 1/7, 2/7, 3/7 and 4/7, so every item has dropped before
            // the line is 60% done.
            if (trackingLine && riskCount > 0 && watchThisLineScript.currentPercent * (riskCount + 3) > riskCount - currentRiskIndex) {
                FinaliseCurrentItem ();
            }
        }
    }
}
