using Core.Arch.Enums;
using Core.Arch.Models;
using Core.Control.Directors;
using Core.Extensions.TMProExtensions;
using DG.Tweening;
using Ink.Runtime;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Core.Control.Controllers
{
    /// <summary>
    /// The title card of an act, loaded from the ActTitleCanvas prefab. Its text is the Ink
    /// variable ActTitle followed by the story and act, e.g. ActTitleA2. It stays for ShowTime
    /// seconds, then sends the choice it was given, if any, so the story goes on.
    /// </summary>
    public class ActTitleController : MonoBehaviour
    {
        public static ActTitleController Instance;

        /// <summary>
        /// True from the request until the card is gone, including while its prefab loads.
        /// </summary>
        public static bool Open { get; private set; }

        public InkTextMeshProUGUI titleTMP;
        public float ShowTime = 3f;

        private Choice _choiceToSendOnClose;

        public static void InstanceCreate(GameStoryType story, int actNumber, Choice choiceToSendOnClose)
        {
            Open = true;
            Addressables.InstantiateAsync("ActTitleCanvas").Completed += handle =>
            {
                Instance = handle.Result.GetComponentInChildren<ActTitleController>(true);
                Instance.Show(story, actNumber, choiceToSendOnClose);
            };
        }

        private void Show(GameStoryType story, int actNumber, Choice choiceToSendOnClose)
        {
            _choiceToSendOnClose = choiceToSendOnClose;
            titleTMP.SetInkText(DataModel.Instance.GetInkVar<string>("ActTitle" + story + actNumber));
            DOVirtual.DelayedCall(ShowTime, Close);
        }

        private void Close()
        {
            Open = false;
            Destroy(gameObject);
            if (_choiceToSendOnClose != null)
            {
                MainDirector.Instance.RequestChoice(_choiceToSendOnClose);
            }
        }

        private void OnDestroy()
        {
            Open = false;
            Instance = null;
        }
    }
}
