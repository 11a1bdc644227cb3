using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public abstract class BaseScript : MonoBehaviour
    {
        /// <summary>
        /// Each helper acts on the first matching component in children, including this object, and
        /// throws if none exists.
        /// </summary>
        public void SetText(string input)
        {
            var component = this.gameObject.GetComponentInChildren<TextMeshProUGUI>();
            component.text = input;
        }

        public void SetButton(Action action)
        {
            var component = this.gameObject.GetComponentInChildren<Button>();
            component.onClick.AddListener(action.Invoke);
        }

        public void SetToggleInteractable(bool interactable)
        {
            var component = this.gameObject.GetComponentInChildren<Toggle>();
            component.interactable = interactable;
        }

        /// <summary>
        /// Sets the visibility for a GameObject only affecting its scale.
        /// </summary>
        /// <param name="go">GameObject to visually set.</param>
        /// <param name="set">true for visibility, false for none.</param>
        public static void SetVisiblity(GameObject go, bool set)
        {
            // Scale zero hides the object while it stays active, so its scripts and layout keep
            // running.
            go.transform.localScale = set ? new Vector3(1,1,1) : new Vector3(0, 0, 0);
        }
    }
}
