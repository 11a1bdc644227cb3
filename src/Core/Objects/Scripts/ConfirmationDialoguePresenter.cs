/*
 * Shows a modal dialog, either two-button or single-OK, loaded from Addressables, and runs a
 * caller-supplied callback for the chosen button. A static instance is set in Awake and cleared in
 * OnDestroy, and the create calls return without doing anything while it is set. Callbacks and
 * ink-variable text are attached once instantiation completes. The first button press runs its
 * callback, then the box shrinks, fades and destroys itself.
 */
using Core.Extensions.TMProExtensions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;

namespace Core.Objects.Scripts
{
    public partial class ConfirmationDialoguePresenter : MonoBehaviour
    {
        [SerializeField] private RectTransform _dialogueBackground;
        [SerializeField] private InkVarTextMeshProUGUI _titleTextBox;
        [SerializeField] private InkVarTextMeshProUGUI _contentTextBox;
        [SerializeField] private Image BackgroundFadeOut;
        private const float _tweenDuration = 0.45f;
        Vector2 toV2;
        Vector2 fromV2;
        public Selectable firstSelection;
        private GraphicRaycaster myCanvasRayCaster;
        private DialogueBoxReturn OnOKDelegate;
        private DialogueBoxReturn OnCancelDelegate;
        private bool pressed = false;
        /// <summary>
        /// Non-null from Awake until OnDestroy; both create overloads read it to refuse a second
        /// dialog.
        /// </summary>
        private static ConfirmationDialoguePresenter Instance;

        public delegate void DialogueBoxReturn();
        /// <summary>
        /// Two-button form: loads the prefab by address and returns at once. Both callbacks and the
        /// title and content text are wired later, in the Completed handler.
        /// </summary>
        public static void CreateDialogue(string inkTitle, string inkContent, DialogueBoxReturn _OnOKDelegate, DialogueBoxReturn _OnCancelDelegate)
        {
            if (Instance != null)
                return;

            Addressables.InstantiateAsync("ConfirmationDialogueBoxCanvas").Completed += handle =>
            {
                // Awake and OnEnable have already run during instantiation, so Open has started
                // before the callbacks and text are set here.
                ConfirmationDialoguePresenter res = handle.Result.GetComponent<ConfirmationDialoguePresenter>();
                res.OnOKDelegate = _OnOKDelegate;
                res.OnCancelDelegate = _OnCancelDelegate;
                res.SetText(inkTitle, inkContent);
            };

        }

        /// <summary>
        /// Single-choice form: uses a different prefab and sets only the OK callback and a title,
        /// so OnCancelDelegate stays null.
        /// </summary>
        public static void CreateDialogue(string inkTitle, DialogueBoxReturn _OnOKDelegate)
        {
            if (Instance != null)
                return;

            Addressables.InstantiateAsync("ConfirmationDialogueBoxSingleChoiceCanvas").Completed += handle =>
            {
                ConfirmationDialoguePresenter res = handle.Result.GetComponent<ConfirmationDialoguePresenter>();
                res.OnOKDelegate = _OnOKDelegate;
                res.SetText(inkTitle);
            };
        }

        private void Awake()
        {
            Instance = this;
            myCanvasRayCaster = GetComponent<GraphicRaycaster>();
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        public void OnCancelPressed()
        {
            // pressed lets the first press of either button win; any later press of either button
            // is ignored while the close animation runs.
            if (pressed)
                return;

            // A null callback is allowed; the dialog still closes.
            if (OnCancelDelegate != null)
                OnCancelDelegate.Invoke();

            pressed = true;
            Close();
        }

        public void OnOKPressed()
        {
            if (pressed)
                return;

            if (OnOKDelegate != null)
                OnOKDelegate.Invoke();

            pressed = true;
            Close();
        }

        private void OnEnable()
        {
            Open();
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Resizes the background by the change in content height. For example, height 400 with old
        /// content 100 and new content 160 gives 400 − 100 + 160 = 460.
        /// </summary>
        public void SetText(string titleInkName, string contentInkName)
        {
            Vector2 temp = _dialogueBackground.sizeDelta;
            // Measured before the new variable is set, so only the difference between old and new
            // text is applied.
            temp.y -= _contentTextBox.GetPreferredValues().y;

            _titleTextBox.SetInkVariableName(titleInkName);
            _contentTextBox.SetInkVariableName(contentInkName);

            temp.y += _contentTextBox.GetPreferredValues().y;
            _dialogueBackground.sizeDelta = temp;
        }

        /// <summary>
        /// The title-only overload leaves the background size unchanged.
        /// </summary>
        public void SetText(string titleInkName)
        {
            _titleTextBox.SetInkVariableName(titleInkName);
        }

        private void HandleCloseButtonPressed()
        {
            Close();
        }

        private void FinaliseOpen()
        {

        }

        private void Close()
        {
            // Blocks pointer input on the canvas while the box shrinks over 0.225 s; FinaliseClose
            // runs when the scale tween ends.
            myCanvasRayCaster.enabled = false;
            _dialogueBackground.DOScale(Vector3.one * 0.1f, _tweenDuration * 0.5f)
                               .SetEase(Ease.InSine)
                               .OnComplete(FinaliseClose);
            BackgroundFadeOut.DOFade(0, _tweenDuration * 0.5f);
        }

        private void FinaliseClose()
        {
            Destroy(gameObject);
        }
    }
}
