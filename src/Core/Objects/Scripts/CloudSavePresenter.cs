/*
 * Shows a dialog that compares the local and cloud saves by date, device and last location, and
 * lets the player pick one. On enable it fills the labels from the save manager and then opens. A
 * confirm handler passes the choice to the save manager and closes. Closing shrinks and fades the
 * dialog, advances the scene director, then destroys the object.
 */
using Core.Control.Directors;
using Core.Extensions.TMProExtensions;
using Core.ScriptableObjects;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Core.Arch;
using Core.Arch.Models;

namespace Core.Objects.Scripts
{
    public partial class CloudSavePresenter : MonoBehaviour
    {
        [SerializeField] private RectTransform _dialogueBackground;
        [SerializeField] private Image BackgroundFadeOut;
        [SerializeField] private GraphicRaycaster myCanvasRayCaster;

        [SerializeField] private TextMeshProUGUI ID;
        [SerializeField] private InkTextMeshProUGUI _localString;
        [SerializeField] private TextMeshProUGUI _localDate;
        [SerializeField] private TextMeshProUGUI _localSaveDevice;
        [SerializeField] private InkTextMeshProUGUI _localGameLocation;

        [SerializeField] private TextMeshProUGUI _cloudDate;
        [SerializeField] private TextMeshProUGUI _cloudSaveDevice;
        [SerializeField] private InkTextMeshProUGUI _cloudGameLocation;

        public Selectable firstSelection;
        private const float _tweenDuration = 0.45f;

        private void OnEnable()
        {
            GetSaveInformation();
            Open();
        }

        private void Close()
        {
            // Focus goes to the continue object on the navigation singleton, because this dialog's
            // own selectables are about to be destroyed.
            EventSystem.current.SetSelectedGameObject(Singleton<NavigationMain>.Instance.KnollingContinueGO);

            // Turning off the raycaster stops pointer clicks on this canvas during the 0.225 s
            // (0.45 × 0.5) shrink.
            myCanvasRayCaster.enabled = false;
            // Scales to 10% with InSine. Only this tween's completion triggers FinaliseClose; the
            // fade on the next line runs alongside it for the same length.
            _dialogueBackground.DOScale(Vector3.one * 0.1f, _tweenDuration * 0.5f)
                               .SetEase(Ease.InSine)
                               .OnComplete(FinaliseClose);
            BackgroundFadeOut.DOFade(0, _tweenDuration * 0.5f);
        }

        private void FinaliseClose()
        {
            // The scene director moves on only after the close animation has finished, and then
            // the dialog object is destroyed.
            Singleton<SceneDirector>.Instance.Next();
            Destroy(gameObject);
        }

        private void CloudSaveConfirm()
        {
            Debug.Log("Fetch the cloud stuff");
            // false selects the cloud save; LocalSaveConfirm passes true for the local one.
            Singleton<MainDirector>.Instance.SaveManager.ChooseSaveGame(false);
            Close();
        }

        private void LocalSaveConfirm()
        {
            Debug.Log("Fetch the local stuff");
            Singleton<MainDirector>.Instance.SaveManager.ChooseSaveGame(true);
            Close();
        }

        /// <summary>
        /// Gets save information on Device, Save Date, and location
        /// of last played levels
        /// </summary>
        private void GetSaveInformation()
        {
            SaveGame localSave = Singleton<MainDirector>.Instance.SaveManager.GetLocalSave();
            // Without a local save, every local label keeps its prefab text, and the cloud part
            // below still runs.
            if(localSave != null)
            {
                // The device caption comes from an ink variable, not from the save itself.
                _localString.SetInkText(Singleton<DataModel>.Instance.GetInkVar<string>("LocalDevice"));
                _localDate.text = localSave.DateTime.ToString(CultureInfo.CurrentCulture);
                _localSaveDevice.text = localSave.Device;

                // The save's Location is used as an ink variable name, and the string looked up
                // under it is what gets shown.
                string localLocation = Singleton<DataModel>.Instance.GetInkVar<string>(localSave.Location);
                // An empty or null lookup clears the label with plain text rather than calling
                // SetInkText.
                if (string.IsNullOrEmpty(localLocation))
                {
                    _localGameLocation.SetText("");
                }
                else
                {
                    _localGameLocation.SetInkText(localLocation);
                }
            }

            SaveGame cloudSave = Singleton<MainDirector>.Instance.SaveManager.GetCloudSave();
            // Without a cloud save the method stops here, and the cloud labels keep their prefab
            // text.
            if(cloudSave == null)
            {
                return;
            }

            // The date follows the player's current culture, so the day/month order depends on
            // locale.
            _cloudDate.text = cloudSave.DateTime.ToString(CultureInfo.CurrentCulture);
            _cloudSaveDevice.text = cloudSave.Device;
            string cloudLocation = Singleton<DataModel>.Instance.GetInkVar<string>(cloudSave.Location);
            if (string.IsNullOrEmpty(cloudLocation))
            {
                _cloudGameLocation.SetText("");
            }
            else
            {
                _cloudGameLocation.SetInkText(cloudLocation);
            }
        }
    }
}
