using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Core.Objects.Scripts
{
    public partial class ConfirmationDialoguePresenter
    {
        /// <summary>
        /// The reverse of Close: the dialog grows in and the background fades in, and the first
        /// selection gets focus.
        /// </summary>
        private void Open()
        {
            myCanvasRayCaster.enabled = true;
            _dialogueBackground.DOScale(Vector3.one, _tweenDuration).From(Vector3.one * 0.1f)
                               .SetEase(Ease.OutBack).OnComplete(FinaliseOpen);
            BackgroundFadeOut.DOFade(BackgroundFadeOut.color.a, _tweenDuration).From(0f);
            EventSystem.current.SetSelectedGameObject(firstSelection.gameObject);
        }
    }
}
