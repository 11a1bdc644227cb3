using System;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Models;
using Core.Control.Directors;
using Core.Extensions.TMProExtensions;
using DG.Tweening;
using UnityEngine;

namespace Core.Control.Controllers
{
    /// <summary>
    /// Shows the lines of DataModel's newspaper while the newspaper scene is active. Putting the
    /// paper down marks it played, returns to the location and lets the story go on.
    /// </summary>
    public class NewspaperController : BaseController
    {
        public static ControllerStates myState = ControllerStates.Closed;

        [Header("Scene objects")]
        public RectTransform paperRectTransform;
        public InkTextMeshProUGUI newspaperTextTMP;

        [Header("Settings")]
        public float TweenTime = 0.5f;

        public event Action OnNewspaperOpenComplete;

        private void OnEnable()
        {
            Open();
        }

        private void OnDisable()
        {
            myState = ControllerStates.Closed;
        }

        private void Open()
        {
            myState = ControllerStates.Opening;

            // Each Ink line ends in a line break, so the lines are joined as they are.
            newspaperTextTMP.SetInkText(string.Concat(DataModel.Instance.Newspaper.Strings).Trim());

            paperRectTransform.DOScale(Vector3.one, TweenTime).From(Vector3.zero)
                .SetEase(Ease.OutBack).OnComplete(FinaliseOpen);

            GlobalEvents.Instance.Invoke(GlobalEvent.OpenNewspaper);
        }

        private void FinaliseOpen()
        {
            myState = ControllerStates.Open;
            OnNewspaperOpenComplete?.Invoke();
        }

        /// <summary>
        /// The newspaper button's action. Only an open paper closes, so repeated presses are
        /// ignored.
        /// </summary>
        public void Close()
        {
            if (myState != ControllerStates.Open)
            {
                return;
            }

            myState = ControllerStates.Closing;
            paperRectTransform.DOScale(Vector3.zero, TweenTime).SetEase(Ease.InBack).OnComplete(FinaliseClose);
        }

        private void FinaliseClose()
        {
            DataModel.Instance.Newspaper.WasPlayed = true;
            myState = ControllerStates.Closed;
            GlobalEvents.Instance.Invoke(GlobalEvent.CloseNewspaper);

            // The location comes back before Ink goes on, so whatever the story opens next lands
            // on top of it.
            SceneDirector.Instance.EnterLocationScene();
            MainDirector.Instance.TagComplete();
        }
    }
}
