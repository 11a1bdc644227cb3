/*
 * Sets up the language buttons and switches the game's language, with a confirmation step first.
 * Start calls SetInitialValues. It links the buttons in LanguageButtons into a vertical navigation
 * chain below CloseButton and gives every button the colours of the prefab's Button. The button
 * whose language matches the DataModel gets a highlighted colour block and is selected.
 * OnLanguagePressed stores the EventSystem's selected object and hands ChangeLanguage and
 * OnRefocus to a confirmation dialogue. ChangeLanguage clears the save, makes the stored button
 * current, updates the DataModel, raises the global LanguageChanged event, and asks for the menu
 * to close through CloseButtonPressed.
 */
using System;
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Core.Control.Directors;

namespace Core.Objects.Scripts
{

    public class LanguageMenuView : MonoBehaviour {
        /// <summary>
        /// Set in Awake and set to null in OnDestroy. If more than one view exists, the last one to
        /// wake is stored, and destroying any of them clears it.
        /// </summary>
        public static LanguageMenuView Instance;
        [SerializeField] private GameObject _languageButtonResource;
        public event Action CloseButtonPressed;
        public event Action OnLanguagesSetupComplete;
        public Button CloseButton;
        public AudioClip volumeUpdateNoise;
        /// <summary>
        /// These three fields point at the current language button and its components.
        /// ClearCurrentSelection uses them to undo the highlight before a new button takes over.
        /// </summary>
        private Button currentSelectedButton;
        private GameObject currentSelectedGo;
        private TextMeshProUGUI currentSelectedTMP;
        private ColorBlock regularColorBlock;
        private ColorBlock currentLanguageColorBlock;
        /// <summary>
        /// Holds the current language's Button, and is null if that object has no Button. OnRefocus
        /// reselects it.
        /// </summary>
        private Selectable previousSelectable;
        private GameObject languageButtonSelected;
        public Color selectedColor = Color.red;
        public Color unselectedColor = Color.black;
        private List<GameObject> addedLanguageButtons = new List<GameObject>();
        public List<LanguageButtonScript> LanguageButtons = new List<LanguageButtonScript>();
        private void SetButtonColorsRegular(Button myButton) {
            myButton.colors = regularColorBlock;
        }
        private void SetButtonColorsWhite(Button myButton) {
            myButton.colors = regularColorBlock;
        }

        /// <summary>
        /// Only raises the event when it has a subscriber. The presenter subscribes while it is
        /// enabled.
        /// </summary>
        public void OnCloseButtonPressed() {

            if (CloseButtonPressed != null)
                CloseButtonPressed();
        }

        private void Awake() {

            Instance = this;
        }

        private void OnDestroy() {

            Instance = null;
        }
        private void Start()
        {

            SetInitialValues();
        }

        /// <summary>
        /// Gives focus back to the current language button so that navigation has a starting point.
        /// The presenter calls this after the open tween, and the confirmation dialogue also
        /// receives it. It does nothing when no button is current.
        /// </summary>
        internal void OnRefocus() {



            if (previousSelectable != null) {

                previousSelectable.Select();
            }
        }


        /// <summary>
        /// Resets the text colour and button colours of the old current button. It leaves the
        /// reference fields alone because SetCurrentLanguageGameObject overwrites them next.
        /// </summary>
        private void ClearCurrentSelection() {



            if (currentSelectedGo != null) {

                if (currentSelectedTMP != null) {

                    currentSelectedTMP.color = Color.white;
                }
                if (currentSelectedButton != null) {

                    currentSelectedButton.colors = regularColorBlock;
                }


            }
        }
        public GameObject GetCurrentLanguageGameObject() {



            return currentSelectedGo;
        }
        /// <summary>
        /// The argument must not be null, because its components are read without a check. The old
        /// highlight is cleared first, while the fields still point at the old button.
        /// </summary>
        private void SetCurrentLanguageGameObject(GameObject currentSelection) {



            ClearCurrentSelection();
            currentSelectedGo = currentSelection;
            currentSelectedButton = currentSelectedGo.GetComponent<Button>();
            // This reads the text component on the button object itself, not its children. If that
            // is null, ClearCurrentSelection later leaves the text colour unchanged.
            currentSelectedTMP = currentSelectedGo.GetComponent<TextMeshProUGUI>();
            previousSelectable = currentSelectedButton;
            if (currentSelectedButton != null) {

                currentSelectedButton.colors = currentLanguageColorBlock;
                currentSelectedButton.enabled = true;
            }

            LanguageButtonScript lbs = currentSelectedGo.GetComponent<LanguageButtonScript>();

            // The model's language changes only if the object carries a LanguageButtonScript.
            if (lbs != null)
                Singleton<DataModel>.Instance.SetCurrentLanguageFromMenu(lbs.Language);
        }

        public void OnLanguagePressed() {

            this.languageButtonSelected = EventSystem.current.currentSelectedGameObject;
            ConfirmationDialoguePresenter.CreateDialogue("Messenger_Warning", "LanguageChangeWarning", ChangeLanguage, OnRefocus);
        }
        private void ChangeLanguage() {

            // The save is cleared before the new language is applied and before anyone hears
            // LanguageChanged.
            Singleton<MainDirector>.Instance.SaveManager.ClearSave();

            SetCurrentLanguageGameObject(this.languageButtonSelected);
            Singleton<GlobalEvents>.Instance.Invoke(GlobalEvent.LanguageChanged);
            if (CloseButtonPressed != null)
                CloseButtonPressed();
        }
        public void SetInitialValues() {



            // Destroys the objects recorded by an earlier call and empties the list, then records
            // the current set again below.
            for (int i = 0; i < addedLanguageButtons.Count; i++) {
                Destroy(addedLanguageButtons[i]);
            }
            addedLanguageButtons.Clear();
            // Colours come from the prefab's Button. The current-language block is identical
            // except that its normal, highlighted, pressed and selected colours are all
            // selectedColor, so the button looks the same in every state.
            regularColorBlock = _languageButtonResource.GetComponent<Button>().colors;
            currentLanguageColorBlock = regularColorBlock;
            currentLanguageColorBlock.highlightedColor = currentLanguageColorBlock.normalColor = currentLanguageColorBlock.pressedColor = currentLanguageColorBlock.selectedColor = selectedColor;
            Button previousButton;
            // The chain starts at CloseButton. Take Close, A, B as an example: A gets up = Close,
            // Close gets down = A and right = Close; then B gets up = A, A gets down = B and right
            // = Close. The last button's down and right are left as they were.
            previousButton = CloseButton;
            foreach (LanguageButtonScript languageButtonScript in LanguageButtons) {
                GameObject newButtonGameObject = languageButtonScript.gameObject;

                addedLanguageButtons.Add(newButtonGameObject);
                newButtonGameObject.SetActive(true);
                Button newLanguageButton = newButtonGameObject.GetComponent<Button>();

                var newButtonNavigation = newLanguageButton.navigation;
                newButtonNavigation.selectOnUp = previousButton;
                newLanguageButton.navigation = newButtonNavigation;

                var previousButtonNavigation = previousButton.navigation;
                previousButtonNavigation.selectOnDown = newLanguageButton;
                previousButtonNavigation.selectOnRight = CloseButton;

                previousButton.navigation = previousButtonNavigation;

                // The Language null check avoids comparing against a model that has no language
                // yet. A match both selects the button and writes the same language back through
                // SetCurrentLanguageGameObject.
                if (Singleton<DataModel>.Instance.Language != null && Singleton<DataModel>.Instance.Language.Language == languageButtonScript.Language) {

                    Debug.Log("Current language is " + languageButtonScript.Language);
                    newLanguageButton.Select();
                    SetCurrentLanguageGameObject(newButtonGameObject);
                } else {

                    newLanguageButton.colors = regularColorBlock;
                    newLanguageButton.enabled = true;
                }

                previousButton = newLanguageButton;
            }
            var lastButtonNavigation = previousButton.navigation;


            previousButton.navigation = lastButtonNavigation;
            var closeButtonNavigation = CloseButton.navigation;


            CloseButton.navigation = closeButtonNavigation;
            // Raised only after every button has been wired and coloured.
            if (OnLanguagesSetupComplete != null)
                OnLanguagesSetupComplete();
        }
    }
}
