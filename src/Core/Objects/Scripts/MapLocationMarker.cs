/*
 * Registers each location marker in a static list for its lifetime and, on Start, hides its click
 * circle and sets its label. The label comes from the data model's ink variable for the location,
 * falling back to the location's own name. ShowCircle and HideCircle fade the circle. SetClick and
 * RemoveClick attach and clear the circle button's click action, with CanVisit recording which of
 * the two is in place.
 */
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Models;
using Core.Objects.Classes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{ 
    /// <summary>
    ///     Gets added to the location marker objects in WorldMapCanvas.
    /// </summary>
    public class MapLocationMarker : MonoBehaviour
    {
        public Image optionalImage;
        public RectTransform attachPointRect;
        public Location Location;

        public TextMeshProUGUI textLabel;

        public bool CanVisit;

        public Image clickMeCircle;

        /// <summary>
        /// Shared registry of markers, created by the first Awake and never reset; being static, it
        /// outlives scene loads.
        /// </summary>
        public static List<MapLocationMarker> Instances;

        private void Awake()
        {
            if (Instances == null)
            {
                Instances = new List<MapLocationMarker>();
            }

            Instances.Add(this);
        }

        public void OnDestroy()
        {
            if (Instances == null)
            {
                return;
            }

            Instances.Remove(this);
        }

        private void Start()
        {
            if (clickMeCircle != null)
            {
                clickMeCircle.gameObject.SetActive(false);
            }

            SetText();
        }

        /// <summary>
        ///     Called on Start to get the correct name for the location from its ink variable.
        /// </summary>
        public void SetText()
        {
            if (textLabel == null
                || Location == null)
            {
                return;
            }

            string newName = Singleton<DataModel>.Instance.GetInkVar<string>(Location.InkVarName, false);
            
            // A null or empty ink value means no override, so the fixed Location.Name is shown.
            if ( string.IsNullOrEmpty(newName) )
            {
                textLabel.text = Location.Name;
            }
            else
            {
                textLabel.text = newName;
            }
        }

        public void ShowCircle()
        {
            clickMeCircle.gameObject.SetActive(true);
            
            // The circle is activated before fading so the tween is visible; HideCircle only fades
            // alpha and leaves the object active.
            clickMeCircle.DOFade(1, 1f);
        }
        
        public void HideCircle()
        {
            clickMeCircle.DOFade(0, 0.2f);
        }

        public void SetClick(System.Action action)
        {
            // CanVisit guards against adding a click handler twice; a second call while already
            // visitable is ignored, even with a different action.
            if (CanVisit )
            {
                return;
            }
            
            CanVisit = true;
            clickMeCircle.GetComponent<Button>().onClick.AddListener(action.Invoke);
        }
        
        public void RemoveClick()
        {
            if (!CanVisit)
            {
                return;
            }
            
            CanVisit = false;
            // RemoveAllListeners clears every runtime listener on the circle's button, not only
            // the one SetClick added.
            clickMeCircle.GetComponent<Button>().onClick.RemoveAllListeners();
        }

        internal void SetPlayerHere()
        {
            
        }

        internal void SetNotTaken()
        {
           
        }

        internal void SetAsRouteTarget()
        {
            
        }
    }
}
