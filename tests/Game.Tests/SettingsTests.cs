/*
 * Drives the menu table's glasses and matchbox in a booted game that the constructor brings to the
 * menu for each test. OpenSettings clicks the glasses twice and waits up to three seconds for
 * CloseSettings. The tests check the shown slider, toggle and dropdown values and what PlayerPrefs
 * stores, that choices survive reopening and a restart, relabelling after a language change, that
 * a destroyed InkTextMeshProUGUI is not updated, and the credits headings.
 */
using Core.Arch.Models;
using Core.Extensions.TMProExtensions;
using Core.ScriptableObjects;
using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// The glasses and the matchbox on the table, as play drives them: settings (volume,
    /// resolution), the language menu and the credits.
    /// </summary>
    public class SettingsTests
    {
        public SettingsTests()
        {
            Boot();
            ToMenu();
        }

        private static void OpenSettings()
        {
            Host.Click("MenuItem_Glasses");
            Host.Click("MenuItem_Glasses");
            Assert.True(WaitFor("CloseSettings", 3));
        }

        [Fact]
        public void AVolumeSliderSetsTheMixerAndIsKeptForTheNextRun()
        {
            OpenSettings();
            // Music starts at 1.00. It must show 0.50 after closing and reopening, with SFX still
            // at 1.00, and again after Restart, so the value lasts beyond the session.
            Assert.True(Shows("MusicVolume: [Slider 1.00]"));

            Assert.True(Host.Slide("MusicVolume", 0.5f));
            Host.Click("CloseSettings");
            Host.Wait(3);
            OpenSettings();
            Assert.True(Shows("MusicVolume: [Slider 0.50]"));
            Assert.True(Shows("SFXVolume: [Slider 1.00]"));

            Restart();
            ToMenu();
            OpenSettings();
            Assert.True(Shows("MusicVolume: [Slider 0.50]"));
        }

        [Fact]
        public void TheFullScreenToggleSwitchesToWindowedAndStoresIt()
        {
            OpenSettings();
            Assert.True(Shows("FullScreenToggle: [Toggle on]"));
            // No ScreenMode key exists before the click; one click stores Windowed's integer value
            // and switches Screen.fullScreenMode.
            Assert.False(PlayerPrefs.HasKey("ScreenMode"));

            Assert.True(Host.Click("FullScreenToggle"));
            Assert.True(Shows("FullScreenToggle: [Toggle off]"));
            Assert.Equal((int)FullScreenMode.Windowed, PlayerPrefs.GetInt("ScreenMode"));
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        }

        [Fact]
        public void AChosenResolutionIsStoredAndShownOnTheNextOpening()
        {
            OpenSettings();
            Assert.True(Shows("ResolutionDropdown: [Dropdown: 1280 x 720]"));

            // Option index 7 must store 1920 under ResolutionHeight and 1080 under
            // ResolutionWidth, and reopening must show 1920 x 1080.
            Assert.True(Host.Choose("ResolutionDropdown", 7));
            Assert.Equal(1920, PlayerPrefs.GetInt("ResolutionHeight"));
            Assert.Equal(1080, PlayerPrefs.GetInt("ResolutionWidth"));
            Host.Click("CloseSettings");
            Host.Wait(3);
            OpenSettings();

            Assert.True(Shows("ResolutionDropdown: [Dropdown: 1920 x 1080]"));
        }

        [Fact]
        public void ChoosingArabicRelabelsTheTable()
        {
            OpenSettings();
            Host.Click("LanguageButton");
            Assert.True(WaitFor("Language_Arabic", 2));
            Host.Click("Language_Arabic");
            // Choosing a language first asks for confirmation. Only after OK and three seconds are
            // the title and menu text in Arabic, and no text reads Settings any more.
            Assert.True(WaitFor("\"Changing the language restarts the story.\"", 2));

            Host.Click("OK");
            Host.Wait(3);

            Assert.True(Shows("SettingsTitle: \"ﺕﺍﺩﺍﺪﻋﻹﺍ\""));
            Assert.True(Shows("MenuText1: \"ﺕﺍﺩﺍﺪﻋﻹﺍ\""));
            Assert.False(Shows("\"Settings\""));
        }

        [Fact]
        public void ATextDestroyedBeforeALanguageChangeIsNoLongerCalled()
        {
            // The text is set through SetInkText and then destroyed; Unity's Destroy takes effect
            // at the end of the frame, hence Host.Frame before the change.
            var text = new GameObject("Gone").AddComponent<InkTextMeshProUGUI>();
            text.SetInkText("Settings");
            Object.Destroy(text.gameObject);
            Host.Frame();
            // What the text would show if the change still reached it.
            text._text = "Called";

            // Settings still showing proves the language change did not reach the destroyed
            // component.
            DataModel.Instance.SetCurrentLanguageFromMenu(Language.Arabic);

            Assert.Equal("Settings", text.text);
        }

        [Fact]
        public void TheMatchboxShowsTheCreditsHeadingsAndClosesToTheTable()
        {
            Host.Click("MenuItem_MatchBox");
            Host.Click("MenuItem_MatchBox");
            Assert.True(WaitFor("CloseCredits", 3));

            // The credits show headings with names under them. After closing, CreditsCanvas is
            // gone and OpenSettings still works, so the table is usable again.
            Assert.True(Shows("Title: \"Game Direction\""));
            Assert.True(Shows("Individual(Clone): \"The director\""));
            Assert.True(Shows("Title: \"Sound and Music\""));

            Host.Wait(2);
            Host.Click("CloseCredits");
            Host.Wait(3);
            Assert.False(Shows("CreditsCanvas"));
            OpenSettings();
        }
    }
}
