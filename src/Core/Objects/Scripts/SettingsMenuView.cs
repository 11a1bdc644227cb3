/*
 * Binds the settings screen's controls to the audio mixer, the data model, the taptic vibration
 * flag, PlayerPrefs and Screen. On each enable it hides the vibration row and the achievements
 * button, rewires explicit navigation, loads current values into the controls and rebuilds the
 * resolution list. Only then is the dropdown listener added, so setting the initial index does not
 * apply a resolution. Volume changes update the mixer at once but play a sample only after the
 * slider has been still for 0.1 s. The screen mode is kept in PlayerPrefs under "ScreenMode" and
 * read back on enable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Enums;
using Core.Objects.Classes;
using Core.Arch.Models;
using Core.Arch.Managers;
using TapticPlugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;
using System.Linq;

namespace Core.Objects.Scripts
{
/// <summary>
/// This is a marvellously convoluted class because we need to support fullscreen with label Windowed.
/// Unfortunately on WebGL if you hit native resolution, it returns PC and Mac Standalone for fullscreen mode.
/// So we need to detect the correct and incorrect API values to label things correctly.
/// Oh what fun... especially because the correct resolution appears to trigger a false positive and labels the screen wrong
/// See here for more info https://forum.unity.com/threads/implement-full-screen-and-windows-mode-correct-confusion.1023996/
/// </summary>
public class SettingsMenuView : MonoBehaviour
{
    [SerializeField] private ScrollRect _scrollRect = null;
    [SerializeField] private Slider _sfxSlider = null;
    [SerializeField] private Slider _musicSlider = null;
    [SerializeField] private Toggle _tutorialToggle = null;
    [SerializeField] private Toggle _vibrationToggle = null;
    [SerializeField] private Toggle _fullScreenToggle = null;
    [SerializeField] private TMP_Dropdown _resolutionDropdown = null;
    [SerializeField] private ScrollRect _resDropdownScrollRect = null;
    [SerializeField] private GameObject _vibrationSetting = null;
    [SerializeField] private Button _closeButton = null;
    [SerializeField] private Button _languageButton = null;
    [SerializeField] private Button _achievementsButton = null;
    public event Action CloseButtonPressed;

    public AudioClip volumeUpdateNoise;
    public GameObject languageMenuResource;
    /// <summary>
    /// The running NoiseClipPlayer coroutine, or null when none is pending; at most one runs at a
    /// time.
    /// </summary>
    private Coroutine myCoroutine;

    /// <summary>
    /// Quiet time in seconds a slider must rest before the sample plays; samplePlayCurrentDelay
    /// counts down from it.
    /// </summary>
    float defaultSampleDelay = 0.1f;
    float samplePlayCurrentDelay = 0.5f;
    /// <summary>
    /// True while SetInitialValues writes control values, so the change handlers fired by those
    /// writes return early.
    /// </summary>
    private bool settingUpValues;
    /// <summary>
    /// Source the sample plays on, taken from whichever slider moved last.
    /// </summary>
    private AudioSourceType currentAudioSourceType;

    /// <summary>
    /// Control to reselect when the view regains focus; set by the presenter and by
    /// RequestOpenLanguageMenu.
    /// </summary>
    internal Selectable previousSelectable;

    private void Start()
    {
        _scrollRect.scrollSensitivity = 5;
    }

    private void OnEnable()
    {
        SetVibrationOption();
        SetInitialValues();

        FillResolutionDropdown();

        // GetInt returns 0 for a missing key, which casts to ExclusiveFullScreen.
        _screenMode = (FullScreenMode)PlayerPrefs.GetInt("ScreenMode");
        // This listener is added on every enable and removed in OnDisable.
        _resolutionDropdown.onValueChanged.AddListener((int a) => { OnResolutionChanged(_resolutionDropdown); });
    }

    private void OnDisable()
    {
        // RemoveAllListeners drops only listeners added from code, not ones set in the Inspector.
        _resolutionDropdown.onValueChanged.RemoveAllListeners();
    }

    private void SetVibrationOption()
    {
        _vibrationSetting.SetActive(false);
        if (_vibrationSetting.activeInHierarchy)
        {
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _languageButton, _vibrationToggle, _achievementsButton, null, _closeButton, Navigation.Mode.Explicit);
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _achievementsButton, _languageButton, _fullScreenToggle, null, _closeButton, Navigation.Mode.Explicit);
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _musicSlider, _sfxSlider,_vibrationToggle, null, null, Navigation.Mode.Explicit);

        } else
        {
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _languageButton, _musicSlider, _achievementsButton, null, _closeButton, Navigation.Mode.Explicit);
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _achievementsButton, _languageButton, _fullScreenToggle, null, _closeButton, Navigation.Mode.Explicit);
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _musicSlider, _sfxSlider, _languageButton, null, null, Navigation.Mode.Explicit);
        }

        // The second pass links the language button to the full-screen toggle now that the
        // achievements button is hidden.
        _achievementsButton.gameObject.SetActive(false);
        if (_vibrationSetting.activeInHierarchy)
        {
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _languageButton, _vibrationToggle, _fullScreenToggle, null, _closeButton, Navigation.Mode.Explicit);
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _musicSlider, _sfxSlider, _vibrationToggle, null, null, Navigation.Mode.Explicit);
        } else
        {
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _languageButton, _musicSlider, _fullScreenToggle, null, _closeButton, Navigation.Mode.Explicit);
            Singleton<NavigationMain>.Instance.ConfigureNavigation(ref _musicSlider, _sfxSlider, _languageButton, null, null, Navigation.Mode.Explicit);
        }
    }

    private void SetInitialValues()
    {
        settingUpValues = true;
        _sfxSlider.value = Singleton<AudioManager>.Instance.GetMixerVolume(AudioSourceType.Foley);
        _musicSlider.value = Singleton<AudioManager>.Instance.GetMixerVolume(AudioSourceType.Music);
        _tutorialToggle.isOn = !Singleton<DataModel>.Instance.disableTutorials;
        _vibrationToggle.isOn = !TapticButton.VibrationDisabled;
        // The toggle shows on for every stored mode except Windowed, including when no mode is
        // saved.
        _fullScreenToggle.isOn = !(PlayerPrefs.GetInt("ScreenMode") == (int)FullScreenMode.Windowed);
        settingUpValues = false;
    }

    public void ReFocusView()
    {
        if (previousSelectable != null)
        {
            StartCoroutine(RefocusRoutine());
        }
    }

    private IEnumerator RefocusRoutine()
    {
        // The select is deferred by one frame and skipped if previousSelectable was cleared
        // meanwhile.
        yield return null;

        if (previousSelectable != null)
        {
            previousSelectable.Select();
        }
    }

    public void OnCloseButtonPressed()
    {
        if(CloseButtonPressed != null)
            CloseButtonPressed.Invoke();
    }

    public void OnVolumeSFXChange()
    {
        if (settingUpValues) return;
        Singleton<AudioManager>.Instance.SetMixerVolume(AudioSourceType.Foley, _sfxSlider.value);
        // The SFX slider drives both the Foley and UIEffect mixer groups, and its sample plays on
        // Foley.
        Singleton<AudioManager>.Instance.SetMixerVolume(AudioSourceType.UIEffect, _sfxSlider.value);
        currentAudioSourceType = AudioSourceType.Foley;
        TriggerNoise();

        PlayerPrefs.SetFloat("UpdatedButNotSavedSFXVolume", _sfxSlider.value);
    }

    public void OnVolumeMusicChange()
    {
        if (settingUpValues) return;
        Singleton<AudioManager>.Instance.SetMixerVolume(AudioSourceType.Music, _musicSlider.value);
        currentAudioSourceType = AudioSourceType.Music;
        TriggerNoise();

        PlayerPrefs.SetFloat("UpdatedButNotSavedMusicVolume", _musicSlider.value);
    }

    public void OnTutorialsToggleChange(bool value)
    {
        // The argument is ignored and the toggle's own state is read; an on toggle means tutorials
        // are enabled.
        Singleton<DataModel>.Instance.disableTutorials = !_tutorialToggle.isOn;
    }

    public void OnVibrationToggle()
    {
        TapticButton.VibrationDisabled = !_vibrationToggle.isOn;
    }

    public void OnAchievements()
    {
        Singleton<AchievementManager>.Instance.ViewAchievements();
    }

    void OpenLanguageMenu()
    {
        // Only one language menu may exist at a time; closing it restores focus through
        // ReFocusView.
        if (LanguageMenuView.Instance != null) return;
        var languageMenu = Instantiate(languageMenuResource).GetComponent<LanguageMenuPresenter>();
        languageMenu.OnClosed += ReFocusView;
    }

    /// <summary>
    /// This is done because sometimes the lanugage menu ends up with a selectable settings from the control panel,
    /// so we have to store it if we're going to open the language menu.
    /// </summary>
    public void RequestOpenLanguageMenu()
    {
        previousSelectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
        OpenLanguageMenu();

    }

    FullScreenMode _screenMode;

    public void ToggleWindowed()
    {
        // Windowed switches to FullScreenWindow and any other mode switches to Windowed; the
        // result is saved and applied at once.
        _screenMode = _screenMode == FullScreenMode.Windowed ?
                                            FullScreenMode.FullScreenWindow :
                                            _screenMode = FullScreenMode.Windowed;
        PlayerPrefs.SetInt("ScreenMode", (int)_screenMode);
        Screen.fullScreenMode = _screenMode;
    }

    /// <summary>
    /// Intercepting so we can properly insert what we believe is the correct aspect ratio
    /// </summary>
    private void FillResolutionDropdown()
    {
        _resolutionDropdown.options.Clear();

        foreach (var res in ScreenResolutions.Resolutions)
        {
            var nextOption = new TMP_Dropdown.OptionData($"{res.height} x {res.width}");
            _resolutionDropdown.options.Add(nextOption);
        }

        var rHeight = Screen.height;
        var rWidth = Screen.width;

        // Each stored dimension overrides the live screen value on its own: with only
        // ResolutionWidth saved, the stored width pairs with Screen.height.
        if (PlayerPrefs.HasKey("ResolutionHeight"))
        {
            rHeight = PlayerPrefs.GetInt("ResolutionHeight");
        }

        if (PlayerPrefs.HasKey("ResolutionWidth"))
        {
            rWidth = PlayerPrefs.GetInt("ResolutionWidth");
        }

        var resolution = ScreenResolutions.Resolutions.FirstOrDefault(x => x.height == rHeight && x.width == rWidth);
        var curOption = ScreenResolutions.Resolutions.IndexOf(resolution);
        _resolutionDropdown.value = curOption;
    }

    private void OnResolutionChanged(TMP_Dropdown dropdown)
    {
        var i = dropdown.value;
        var h = ScreenResolutions.Resolutions[i].height;
        var w = ScreenResolutions.Resolutions[i].width;
        // The choice is saved for the next FillResolutionDropdown and applied with the current
        // _screenMode.
        PlayerPrefs.SetInt("ResolutionHeight", h);
        PlayerPrefs.SetInt("ResolutionWidth", w);
        Screen.SetResolution(h, w, _screenMode);
    }

    void TriggerNoise()
    {
        if (settingUpValues) return;
        // Each change resets the countdown. Example: moving a slider every frame for half a second
        // at 60 fps keeps one coroutine alive and plays a single sample about 0.1 s after the last
        // move.
        samplePlayCurrentDelay = defaultSampleDelay;
        if (myCoroutine == null)
            myCoroutine = StartCoroutine(NoiseClipPlayer());
    }

    IEnumerator NoiseClipPlayer()
    {
        while (samplePlayCurrentDelay > 0)
        {
            yield return null;
            // Counts down by frame time; myCoroutine is cleared after playing so the next change
            // starts a new run.
            samplePlayCurrentDelay -= Time.deltaTime;
        }
        Singleton<AudioManager>.Instance.PlayClipOnSource(currentAudioSourceType, volumeUpdateNoise);
        myCoroutine = null;
    }
}
}
