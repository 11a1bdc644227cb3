/*
 * A debug panel that jumps the Ink story to a typed path and reruns the ink loop. It also nudges
 * its own position and offers hotkeys in Update.
 */
using Core.Arch.Models;
using Core.Control.Directors;
using TMPro;
using UnityEngine;

namespace Core.Control.Controllers
{
	public class DebugController : MonoBehaviour
	{
		public GameObject DebugCanvas;
		public TMP_InputField InkLink;
		private void Awake()
		{
			this.DebugCanvas.SetActive(false);
		}

		public void GoToInkVar()
		{
			string text = this.InkLink.text;
            if (string.IsNullOrEmpty(text))
            {
				Debug.LogWarning("Please enter a string to go to it in Ink");
				return;
            }

			// Trimming happens after the empty check, so input of only spaces reaches
			// ChoosePathString as an empty path.
			text = text.Trim();

			if (DataModel.Instance.InkStory == null)
            {
				Debug.LogWarning("No Ink story has been found.");
				return;
			}

			DataModel.Instance.InkStory.ChoosePathString(text);
			MainDirector.Instance.InkLoop();
		}

		public void AlignRight()
		{
			gameObject.transform.localPosition += new Vector3(100f,0);
		}
		public void AlignLeft()
		{
			gameObject.transform.localPosition += new Vector3(-100f,0);
		}

		public void Close()
		{
			MainDirector.Instance.CloseDebugMenu();
		}
        public void Update()
        {
            // S jumps straight to a fixed path without the checks GoToInkVar makes. W logs each
            // potential route's footprints, diversions and text.
            if (Input.GetKeyDown(KeyCode.S))
            {
                DataModel.Instance.InkStory.ChoosePathString("ChiassoComplete");
				MainDirector.Instance.InkLoop();
			}

			if (Input.GetKeyDown(KeyCode.W))
			{
				foreach (var route in DataModel.Instance.PotentialRoutes)
				{
					Debug.Log($"{route.Data.footprints} {route.Data.diversions} {route.Data.Text}");
				}
			}
        }
	}
}
