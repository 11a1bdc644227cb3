/*
 * Runs the title menu, in which four desk objects (postcard, watch, matchbox and glasses) act as
 * menu entries chosen in two steps. The first tap arms an object: it sets the object's Tapped
 * animator bool, plays its clip, shows its label and stores the follow-up action in _menuAction. A
 * second tap on the same object, or a click on the menu text, runs that action. KnollingView
 * raises the clicks, and OnEnable wires them up together with save-manager, language and
 * screen-closed events, which OnDisable removes again. Focus changes arrive through EventTrigger
 * entries added for each animator, and the pressed flags, _menuAction and _backgroundButtonClip
 * are the state the handlers share and reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.ScriptableObjects;
using Core.Control.Controllers;
using Core.Control.Directors;
using Core.Extensions.TMProExtensions;
using DG.Tweening;
using Rewired;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Steamworks;
using Steamworks.Data;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
    public class KnollingPresenter : MonoBehaviour
    {
        [SerializeField]
        private Image _backgroundFadeOut;
        
        [Header("Fade Image")]
        [SerializeField]
        private Image _fadeImage;
        
        [Header("View")]
        [SerializeField]
        private KnollingView _view;
        
        [Header("Text")]
        [SerializeField]
        private InkTextMeshProUGUI _menuText0;

        [SerializeField]
        private InkTextMeshProUGUI _menuText1;

        [SerializeField]
        private TextReveal _menuTextReveal0;

        [SerializeField]
        private TextReveal _menuTextReveal1;
        
        [Header("Buttons")]
        [SerializeField]
        private Button _postcardButton;
        
        [SerializeField]
        private Button _watchButton;
        
        [SerializeField]
        private Button _matchboxButton;
        
        [SerializeField]
        private Button _glassesButton;
        
        [SerializeField]
        private Button _menuTextButton;
        
        [SerializeField]
        private Button _backgroundButton;
        
        [SerializeField]
        private Button _quitButton;

        /// <summary>
        /// Holds the six buttons that DisableAllButtons switches off; the quit button and the popup
        /// close button are not in this list.
        /// </summary>
        private List<Button> _buttons;

        [SerializeField]
        private Button _popupCloseButton;
        
        [Header("Animators")]
        [SerializeField]
        private Animator _postcardAnimator;
        
        [SerializeField]
        private Animator _watchAnimator;
        
        [SerializeField]
        private Animator _matchboxAnimator;

        [SerializeField]
        private Animator _glassesAnimator;

        /// <summary>
        /// Holds the four object animators; null entries are skipped wherever the list is walked.
        /// </summary>
        private List<Animator> _animators;

        [SerializeField]
        private Animator _popupAnimator;

        /// <summary>
        /// These animator parameter ids are hashed once, when the type loads, so each SetTrigger
        /// and SetBool call can pass the id instead of hashing the name again.
        /// </summary>
        private static readonly int Popup = Animator.StringToHash("Popup");
        private static readonly int Popdown = Animator.StringToHash("Popdown");
        private static readonly int _available = Animator.StringToHash("Available");
        private static readonly int _tapped = Animator.StringToHash("Tapped");
        private static readonly int _rollOver = Animator.StringToHash("RollOver");
        
        // need this here because when we load from first boot, our beforehand
        // selected objects never get selected
        private bool _firstLoad;

        /// <summary>
        /// Set when the cloud-save prompt opens; together with the two flags below, it makes
        /// InitialSelect leave focus alone.
        /// </summary>
        private bool _openedCloudMenu;

        /// <summary>
        /// Cleared again by OnSettingsClosed.
        /// </summary>
        private bool _openedSettings;

        /// <summary>
        /// Cleared again by OnCreditsClosed.
        /// </summary>
        private bool _openedCredits;

        [Header("Audio Clips")]
        [SerializeField]
        private AudioClip _music;
        
        [SerializeField]
        private AudioClip _postcardClip;

        [SerializeField]
        private AudioClip _watchClip;
        
        [SerializeField]
        private AudioClip _matchboxClip;

        [SerializeField]
        private AudioClip _glassesClip;

        /// <summary>
        /// Holds the clip of the object armed last; it is replayed once when that choice is dropped
        /// by a deselect or a background click, and a deselect then clears it.
        /// </summary>
        private AudioClip _backgroundButtonClip;

        /// <summary>
        /// Holds the last team player id passed to CheckCloudSaving, so the same id in a row never
        /// opens the cloud prompt twice; OnEnable resets it to empty.
        /// </summary>
        private string _alreadyDoneWithTeamPlayerId;

        [Header("Loading")]
        [SerializeField]
        private GameObject _loadingIcon;
        
        /// <summary>
        /// Save checks and LoadGame go through this reference, while the OnTeamPlayerIdSet
        /// subscriptions and ShouldAskUser use the SaveManager on MainDirector.
        /// </summary>
        public SaveManager SaveManager;
        
        /// <summary>
        /// Builds the button and animator lists once, before the first OnEnable, hands the glasses
        /// button to NavigationMain, and makes the fade image opaque white so OnEnable can fade it
        /// out.
        /// </summary>
        private void Awake()
        {
            Singleton<AchievementManager>.Instance.Initialise();
            
            _firstLoad = true;
            
            _buttons = new List<Button>()
            {
                _postcardButton,
                _watchButton,
                _matchboxButton,
                _glassesButton,
                _menuTextButton,
                _backgroundButton
            };

            _animators = new List<Animator>()
            {
                _postcardAnimator,
                _watchAnimator,
                _matchboxAnimator,
                _glassesAnimator,
            };
            
            Singleton<NavigationMain>.Instance.glassesCase = _glassesButton;
            
            _fadeImage.color = Color.white;

            _quitButton.gameObject.SetActive(false);
            _quitButton.gameObject.SetActive(true);

            // we need to do this manually because there's a bug in Unity where it doesn't setup navigation objects correctly
            var navigation = _watchButton.navigation;
            // Keeps the watch button's existing up and right targets, points both middle slots at
            // the quit button, and uses Explicit mode so Unity does not replace these links with
            // automatic ones.
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _watchButton,
                navigation.selectOnUp,
                _quitButton,
                _quitButton,
                navigation.selectOnRight,
                Navigation.Mode.Explicit);

        }

        /// <summary>
        /// Runs on every activation of the menu: it shows the loading icon, starts the music
        /// crossfade, clears both labels, fades the white overlay out over 2 s, and then hooks up
        /// triggers and events before making the first selection.
        /// </summary>
        private void OnEnable()
        {
            // clean up memory
            Resources.UnloadUnusedAssets();
            
            _loadingIcon.SetActive(true);

            // if we've already set up our team ID we don't need this
            if (Singleton<DataModel>.Instance.TeamPlayerIdSetAlreadySet)
            {
                // A team id set on an earlier pass means there is nothing to wait for, so the
                // overlay and the loading icon go away at once.
                _backgroundFadeOut.gameObject.SetActive(false);
                _loadingIcon.SetActive(false);
            }
            
            _alreadyDoneWithTeamPlayerId = "";

            Singleton<AudioManager>.Instance.CrossFade(AudioSourceType.Music, _music, 0.5f, 0.5f);
            
            // reset these to avoid confusion
            _menuText0.SetInkText("");
            _menuText1.SetInkText("");
            
            _fadeImage.DOFade(0, 2f);

            // Adds five EventTrigger entries per animator, and it is called on each enable.
            SetUpAnimators();

            // Called before the LanguageChanged listener is added, so the label strings exist
            // before the first tap.
            SetupLocalisedMenuTextFromInk();

            // Handlers are added on every enable and removed again in OnDisable.
            _view.PopupCloseClicked += HandlePopupCloseClicked;
            _view.PostcardClicked += HandlePostcardClicked;
            _view.WatchClicked += HandleWatchClicked;
            _view.MatchboxClicked += HandleMatchboxClicked;
            _view.GlassesClicked += HandleGlassesClicked;
            _view.MenuTextButtonClicked += HandleMenuTextButtonClicked;
            _view.BackgroundButtonClicked += HandleBackgroundButtonClicked;
            _view.QuitButtonClicked += HandleQuitButtonClicked;

            // These three run when the save manager reports a team player id; InitialSelect and
            // TurnOffBackgroundFadeOut ignore the id they receive.
            Singleton<MainDirector>.Instance.SaveManager.OnTeamPlayerIdSet += CheckCloudSaving;
            Singleton<MainDirector>.Instance.SaveManager.OnTeamPlayerIdSet += TurnOffBackgroundFadeOut;
            Singleton<MainDirector>.Instance.SaveManager.OnTeamPlayerIdSet += InitialSelect;
            
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.LanguageChanged, SetupLocalisedMenuTextFromInk);
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.SettingsClosed, OnSettingsClosed);
            Singleton<GlobalEvents>.Instance.AddListener(GlobalEvent.CreditsClosed, OnCreditsClosed);

            // Both are also called directly, with an argument they ignore, so the overlay fades
            // and the first object gets focus without waiting for the event.
            TurnOffBackgroundFadeOut("");

            InitialSelect("");

            // Applies the stored audio settings after the music crossfade has been started.
            SetVolumeFromSaveData();

            AnalyticsEvent.ScreenVisit("KnollingMenu");
        }

        /// <summary>
        /// Removes the view, save-manager and global-event subscriptions made in OnEnable.
        /// </summary>
        private void OnDisable()
        {
            _view.PopupCloseClicked -= HandlePopupCloseClicked;
            _view.PostcardClicked -= HandlePostcardClicked;
            _view.WatchClicked -= HandleWatchClicked;
            _view.MatchboxClicked -= HandleMatchboxClicked;
            _view.GlassesClicked -= HandleGlassesClicked;
            _view.MenuTextButtonClicked -= HandleMenuTextButtonClicked;
            _view.BackgroundButtonClicked -= HandleBackgroundButtonClicked;
            _view.QuitButtonClicked -= HandleQuitButtonClicked;

            Singleton<MainDirector>.Instance.SaveManager.OnTeamPlayerIdSet -= CheckCloudSaving;
            Singleton<MainDirector>.Instance.SaveManager.OnTeamPlayerIdSet -= TurnOffBackgroundFadeOut;
            Singleton<MainDirector>.Instance.SaveManager.OnTeamPlayerIdSet -= InitialSelect;

            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.LanguageChanged);
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.SettingsClosed);
            Singleton<GlobalEvents>.Instance.RemoveListener(GlobalEvent.CreditsClosed);
        }
        
        /// <summary>
        /// Releases assets that are no longer referenced once the menu is destroyed, as OnEnable
        /// does on the way in.
        /// </summary>
        private void OnDestroy()
        {
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Handles OnTeamPlayerIdSet; while a cloud, credits or settings screen opened from here is
        /// showing, it leaves focus alone so the event cannot pull the selection back to the desk
        /// objects.
        /// </summary>
        private void InitialSelect(string teamPlayerId)
        {
            if (_openedCloudMenu || _openedCredits || _openedSettings)
            {
                return;
            }
            
            SetFirstObjectSelect();
        }

        /// <summary>
        /// With a save for any of stories A, B or C, focus starts on the watch; with none, it
        /// starts on the postcard, and the watch is made non-interactable so it cannot be chosen.
        /// </summary>
        private void SetFirstObjectSelect()
        {
            if (SaveManager.IsThereASaveGame(GameStoryType.A) || SaveManager.IsThereASaveGame(GameStoryType.B) || SaveManager.IsThereASaveGame(GameStoryType.C))
            {
                EventSystem.current.SetSelectedGameObject(_watchButton.gameObject);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(_postcardButton.gameObject);
                _watchButton.interactable = false;
            }
        }

        /// <summary>
        /// For each animator, marks it Available and attaches pointer enter, pointer exit, select,
        /// deselect and submit callbacks to the nearest EventTrigger on it or a parent, adding one
        /// to the animator's own object when none exists. Each lambda captures its own animator, so
        /// every callback knows which object fired.
        /// </summary>
        private void SetUpAnimators()
        {
            foreach (var animator in _animators.Where(animator => animator != null))
            {
                animator.SetBool(_available, true);
                
                var trigger = animator.GetComponentInParent<EventTrigger>();
                if (trigger == null)
                {
                    trigger = animator.gameObject.AddComponent<EventTrigger>();
                }
                
                var pointerEntry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.PointerEnter
                };
                pointerEntry.callback.AddListener(eventData => OnMenuItemPointerEnter(animator));
                trigger.triggers.Add(pointerEntry);
                
                pointerEntry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.PointerExit
                };
                pointerEntry.callback.AddListener(eventData => OnMenuItemPointerExit(animator));
                trigger.triggers.Add(pointerEntry);
                
                pointerEntry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.Select
                };
                pointerEntry.callback.AddListener(eventData => OnMenuItemSelect(animator));
                trigger.triggers.Add(pointerEntry);
                
                pointerEntry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.Deselect
                };
                pointerEntry.callback.AddListener(eventData => OnMenuItemDeselect(animator));
                trigger.triggers.Add(pointerEntry);
                
                pointerEntry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.Submit
                };
                pointerEntry.callback.AddListener(eventData => OnMenuItemSubmit(animator));
                trigger.triggers.Add(pointerEntry);
            }
        }

        /// <summary>
        /// Drops every pending two-step choice: all pressed flags go false and every animator
        /// leaves its Tapped state.
        /// </summary>
        private void SetAllAnimatorsToNotTapped()
        {
            _popupPressed = false;
            
            _postcardPressed = false;
            
            _watchPressed = false;

            _matchboxPressed = false;

            _glassesPressed = false;
            
            foreach (var animator in _animators.Where(animator => animator != null))
            {
                animator.SetBool(_tapped, false);
            }
        }

        private void OnMenuItemPointerEnter(Animator buttonAnim)
        {
        }

        private void OnMenuItemPointerExit(Animator buttonAnim)
        {
        }

        private void OnMenuItemSelect(Animator buttonAnim)
        {
        }

        /// <summary>
        /// Fires when focus leaves an object: it clears every tap, replays the stored clip if there
        /// is one, forgets that clip, and fades out both labels.
        /// </summary>
        private void OnMenuItemDeselect(Animator buttonAnim)
        {
            if (buttonAnim != null)
            {
                SetAllAnimatorsToNotTapped();
            }
            if (_backgroundButtonClip != null)
            {
                Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _backgroundButtonClip);    
            }
            _backgroundButtonClip = null;
            ResetMenuText();
        }

        /// <summary>
        /// A keyboard or pad submit sets Tapped on the object, except on the watch while there is
        /// no story A save, which matches the guard in HandleWatchClicked.
        /// </summary>
        private void OnMenuItemSubmit(Animator buttonAnim)
        {
            // if we're version A and watch a story
            if (buttonAnim == _watchAnimator && !SaveManager.IsThereASaveGame(GameStoryType.A))
            {
                return;
            }

            if (buttonAnim != null)
            {
                buttonAnim.SetBool(_tapped, true);
            }
        }

        private bool _popupPressed;
        
        private bool _popupQuitPressed;
        
        private bool _postcardPressed;

        private bool _watchPressed;

        private bool _matchboxPressed;

        private bool _glassesPressed;

        /// <summary>
        /// Chooses which of the two label slots receives the next text; SetMenuText toggles it.
        /// </summary>
        private bool _menuTextFlipFlop;
        
        /// <summary>
        /// Holds the action the second step will run; the first tap on an object sets it, the menu
        /// text runs and clears it, and a background click clears it.
        /// </summary>
        private Action _menuAction;
        
        /// <summary>
        /// The first tap clears other choices, arms the postcard, shows the New Game label and
        /// plays its clip; a second tap while it is armed opens the story select screen directly.
        /// </summary>
        private void HandlePostcardClicked()
        {
            if (_postcardPressed)
            {
                OpenStorySelectMenu();
                return;
            }
            
            AnalyticsEvent.FirstInteraction("PostcardNewGame");
            
            SetAllAnimatorsToNotTapped();
            
            _postcardPressed = true;

            _menuAction = OpenStorySelectMenu;
            SetMenuText(_newGame);

            _backgroundButtonClip = _postcardClip;
            Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _postcardClip);
            _postcardAnimator.SetBool(_tapped, true);
        }

        /// <summary>
        /// Does nothing without a story A save; otherwise the first tap arms Continue and the
        /// second starts loading the save.
        /// </summary>
        private void HandleWatchClicked()
        {
            if (!SaveManager.IsThereASaveGame(GameStoryType.A))
            {
                return;
            }

            if (_watchPressed)
            {
                ContinueSavedGame();
                return;
            }
            
            SetAllAnimatorsToNotTapped();
            
            _watchPressed = true;
            
            _menuAction = ContinueSavedGame;
            SetMenuText(_continue);
            
            _backgroundButtonClip = _watchClip;
            Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _watchClip);
            _watchAnimator.SetBool(_tapped, true);
        }

        /// <summary>
        /// Follows the same two-step flow for credits, except that the second tap opens credits
        /// after 0.1 s rather than at once.
        /// </summary>
        private void HandleMatchboxClicked()
        {
            if (_matchboxPressed)
            {
                DOVirtual.DelayedCall(0.1f, OpenCredits);
                return;
            }
            
            AnalyticsEvent.FirstInteraction("MatchboxCredits");
            
            SetAllAnimatorsToNotTapped();
            
            _matchboxPressed = true;

            _menuAction = OpenCredits;
            SetMenuText(_credits);
            
            _backgroundButtonClip = _matchboxClip;
            Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _matchboxClip);
            _matchboxAnimator.SetBool(_tapped, true);
        }

        /// <summary>
        /// Follows the same two-step flow for settings, again with the 0.1 s delay on the second
        /// tap.
        /// </summary>
        private void HandleGlassesClicked()
        {
            if (_glassesPressed)
            {
                DOVirtual.DelayedCall(0.1f, OpenSettings);
                return;
            }
            
            AnalyticsEvent.FirstInteraction("GlassesSettings");

            SetAllAnimatorsToNotTapped();
            
            _glassesPressed = true;
         
            _menuAction = OpenSettings;
            SetMenuText(_settings);
            
            _backgroundButtonClip = _glassesClip;
            Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _glassesClip);
            _glassesAnimator.SetBool(_tapped, true);
        }
        
        /// <summary>
        /// Runs the armed choice at most once: the action is nulled right after, so a repeat click
        /// does nothing until another object is armed.
        /// </summary>
        private void HandleMenuTextButtonClicked()
        {
            _menuAction?.Invoke();
            _menuAction = null;
        }

        /// <summary>
        /// A background click cancels only when something is armed: it replays the stored clip,
        /// clears the taps and fades the label; with nothing armed, it just keeps _menuAction null.
        /// </summary>
        private void HandleBackgroundButtonClicked()
        {
            if (_menuAction != null)
            {
                Singleton<AudioManager>.Instance.PlayClipOnSource(AudioSourceType.UIEffect, _backgroundButtonClip);
                SetAllAnimatorsToNotTapped();
                ResetMenuText();
            }
            _menuAction = null;
        }
        
        private void HandleQuitButtonClicked()
        {
            Application.Quit();
        }

        /// <summary>
        /// Disables the Button components rather than their objects, so the six listed buttons stop
        /// reacting while the save loads.
        /// </summary>
        private void DisableAllButtons()
        {
            foreach (var button in _buttons)
            {
                button.enabled = false;
            }
        }

        /// <summary>
        /// These getters give other code read-only access to the pressed flags.
        /// </summary>
        public bool GetPopupPressed()
        {
            return _popupPressed;
        }

        public bool GetPostcardPressed()
        {
            return _postcardPressed;
        }

        public bool GetWatchPressed()
        {
            return _watchPressed;
        }

        public bool GetMatchboxPressed()
        {
            return _matchboxPressed;
        }

        public bool GetGlassesPressed()
        {
            return _glassesPressed;
        }

        /// <summary>
        /// Fades the labels and asks SceneDirector to move to the next scene.
        /// </summary>
        private void OpenStorySelectMenu()
        {
            ResetMenuText();
            Singleton<SceneDirector>.Instance.Next();
        }

        /// <summary>
        /// Fades the music over 1 s, locks the buttons and shows the loading icon, then calls
        /// LoadGame after 1 s; the final true makes that delay ignore Time.timeScale.
        /// </summary>
        private void ContinueSavedGame()
        {
            Singleton<AudioManager>.Instance.FadeOutLoopsByType(AudioSourceType.Music, 1f);
            
            DisableAllButtons();
            
            _loadingIcon.SetActive(true);
            
            DOVirtual.DelayedCall(1f, () =>
            {
                SaveManager.LoadGame();
            },  true);
        }

        /// <summary>
        /// Marks credits as open before switching, so InitialSelect leaves focus alone until
        /// CreditsClosed arrives.
        /// </summary>
        private void OpenCredits()
        {
            _openedCredits = true;
            SetAllAnimatorsToNotTapped();
            ResetMenuText();
            Singleton<SceneDirector>.Instance.Option2();
        }

        /// <summary>
        /// Works like OpenCredits, but for the settings screen, and SettingsClosed clears the flag.
        /// </summary>
        private void OpenSettings()
        {
            _openedSettings = true;
            SetAllAnimatorsToNotTapped();
            ResetMenuText();
            Singleton<SceneDirector>.Instance.Option1();
        }

        /// <summary>
        /// These localised label strings are refreshed from Ink variables by
        /// SetupLocalisedMenuTextFromInk.
        /// </summary>
        private string _newGame;
        private string _continue;
        private string _credits;
        private string _settings;

        /// <summary>
        /// Reads the four label strings from the DataModel's Ink variables. The first call only
        /// caches them and clears _firstLoad; every later call, such as a LanguageChanged event or
        /// a later OnEnable, also writes the Settings string into both label slots.
        /// </summary>
        private void SetupLocalisedMenuTextFromInk()
        {
            _newGame = Singleton<DataModel>.Instance.GetInkVar<string>("NewGame");
            _continue = Singleton<DataModel>.Instance.GetInkVar<string>("ContinueGame");
            _credits = Singleton<DataModel>.Instance.GetInkVar<string>("Credits");
            _settings = Singleton<DataModel>.Instance.GetInkVar<string>("Settings");

            if (!_firstLoad)
            {
                _menuText0.SetInkText(_settings);
                _menuText1.SetInkText(_settings);
            }

            _firstLoad = false;
        }

        /// <summary>
        /// Alternates between the two label slots, so a new label can reveal in one while the old
        /// one fades in the other. Trace: with the flag false, the text goes into _menuText1,
        /// reveal 0 fades and the flag turns true; the next call writes _menuText0 and fades reveal
        /// 1.
        /// </summary>
        private void SetMenuText(string text)
        {
            if (_menuTextFlipFlop)
            {
                _menuText0.SetInkText("");
                _menuText0.SetInkText(text);
                _menuTextReveal1.FadeOutText();
            }
            else
            {
                _menuText1.SetInkText("");
                _menuText1.SetInkText(text);
                _menuTextReveal0.FadeOutText();
            }
            
            _menuTextFlipFlop = !_menuTextFlipFlop;
        }

        private void ResetMenuText()
        {
            _menuTextReveal0.FadeOutText();
            _menuTextReveal1.FadeOutText();
        }

        /// <summary>
        /// Opens the cloud-save prompt once per new team id, and only when the save manager says
        /// the user should be asked. Example: for the ids "a", "a", "b", the check runs for the
        /// first "a" and for "b", while the second "a" returns at once.
        /// </summary>
        private void CheckCloudSaving(string teamPlayerId)
        {
            if (_alreadyDoneWithTeamPlayerId == teamPlayerId)
            {
                return;
            }

            _alreadyDoneWithTeamPlayerId = teamPlayerId;
            
            if (!Singleton<MainDirector>.Instance.SaveManager.ShouldAskUser())
            {
                return;
            }
            
            _openedCloudMenu = true;
            Singleton<SceneDirector>.Instance.Option3();
        }

        /// <summary>
        /// Hides the loading icon, records that the team id step is done, and fades the overlay
        /// over 0.2 s. raycastTarget is turned off first so the fading overlay no longer blocks
        /// clicks, and the object is deactivated once the fade completes.
        /// </summary>
        private void TurnOffBackgroundFadeOut(string teamPlayerId)
        {
            _loadingIcon.SetActive(false);
            Singleton<DataModel>.Instance.TeamPlayerIdSetAlreadySet = true;
            _backgroundFadeOut.raycastTarget = false;
            _backgroundFadeOut.DOFade(0, 0.2f).OnComplete(() =>
            {
                _backgroundFadeOut.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Moves focus to the close button at once, then fires the Popup trigger after 0.1 s of
        /// unscaled time.
        /// </summary>
        private void ShowPopup()
        {
            EventSystem.current.SetSelectedGameObject(_popupCloseButton.gameObject);
            DOVirtual.DelayedCall(0.1f, () =>
            {
                _popupAnimator.SetTrigger(Popup);
            }, true);
        }

        /// <summary>
        /// Plays Popdown, marks the popup as pressed and returns focus to the first desk object.
        /// </summary>
        private void HandlePopupCloseClicked()
        {
            _popupPressed = true;
            _popupAnimator.SetTrigger(Popdown);

            // SeenPopup is stored only when the Steam client is valid and the subscription check
            // for this app id passes.
            if (SteamClient.IsValid && SteamApps.IsSubscribedToApp(1227400))
            {
                PlayerPrefs.SetInt("SeenPopup", 1);
            }
            
            SetFirstObjectSelect();
        }

        /// <summary>
        /// Always reports false.
        /// </summary>
        private bool ShouldShowPopup()
        {
            return false;
        }

        /// <summary>
        /// Copies the audio settings from the local save into AudioManager; with no local save, the
        /// current audio settings stay as they are.
        /// </summary>
        private void SetVolumeFromSaveData()
        {
            if (SaveManager.GetLocalSave() != null)
            {
                Singleton<AudioManager>.Instance.SetAudioManagerData(SaveManager.GetLocalSave().AudioManagerData);
            }
        }
        
        private void OnSettingsClosed()
        {
            _openedSettings = false;
        }

        private void OnCreditsClosed()
        {
            _openedCredits = false;
        }
    }
}
