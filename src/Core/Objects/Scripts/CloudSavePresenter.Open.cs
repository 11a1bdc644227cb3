using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public partial class CloudSavePresenter
    {
        [SerializeField] private Button _cloudSaveButton;
        [SerializeField] private Button _localSaveButton;

        /// <summary>
        /// The reverse of Close: the dialog grows in and the background fades in, then the two save
        /// buttons are wired and the first selection gets focus.
        /// </summary>
        private void Open()
        {
            _cloudSaveButton.onClick.AddListener(CloudSaveConfirm);
            _localSaveButton.onClick.AddListener(LocalSaveConfirm);

            myCanvasRayCaster.enabled = true;
            _dialogueBackground.DOScale(Vector3.one, _tweenDuration).From(Vector3.one * 0.1f)
                               .SetEase(Ease.OutBack);
            BackgroundFadeOut.DOFade(BackgroundFadeOut.color.a, _tweenDuration).From(0f);
            EventSystem.current.SetSelectedGameObject(firstSelection.gameObject);
        }
    }
}
