/*
 * Plays the front end from a fresh Boot, which xUnit repeats for every test instance, clicking,
 * pressing and waiting through Host and GameSession's helpers and asserting on what Shows and
 * WaitFor report. Most tests first reach the knolling table with ToMenu. Two tests look beneath
 * the UI: one reads TextReveal's private coroutine by reflection, and the other checks GlobalEvent
 * listeners.
 */
using System.Linq;
using System.Reflection;
using Core.Arch;
using Core.Control.Controllers;
using Core.Control.Directors;
using Core.Objects.Scripts;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// The front end from the start, as play runs it: splash, intro video, the knolling table,
    /// story select and quit.
    /// </summary>
    public class FrontEndTests
    {
        public FrontEndTests()
        {
            Boot();
        }

        [Fact]
        public void SplashItemsPlayInTurnWithoutTheArcadeAndMobileItems()
        {
            Assert.True(WaitFor("Splash_Studio", 3));
            // Right after the studio item appears, the publisher item must not yet be shown, so
            // the items play one at a time and not together.
            Assert.False(Shows("Splash_Publisher"));
            Assert.True(WaitFor("Splash_Publisher", 6));
            Assert.False(Shows("Splash_Studio:"));
            Assert.True(WaitFor("Splash_Engine", 6));
            Assert.True(WaitFor("IntroCanvas", 6));
            Assert.False(Shows("Splash_AppleArcade"));
            Assert.False(Shows("Splash_MobileOnly"));
        }

        [Fact]
        public void AFadedOutGroupThatLetClicksThroughStillLetsThemThrough()
        {
            var group = new GameObject("Fade").AddComponent<CanvasGroup>();
            group.blocksRaycasts = false;
            var fade = group.gameObject.AddComponent<FadeScript>();

            // The group was set not to block clicks before the fade, and after a second of FadeOut
            // that setting must be unchanged.
            fade.FadeOut();
            Host.Wait(1);

            Assert.False(group.blocksRaycasts);
        }

        [Fact]
        public void IntroVideoShowsSkipOnFirstSubmitAndSkipsOnSecond()
        {
            Assert.True(WaitFor("IntroCanvas", 30));
            Host.Wait(1);
            Assert.False(Shows("SkipButton"));
            Press("UISubmit");
            Host.Wait(0.5f);
            Assert.True(Shows("SkipButton"));
            Assert.False(Shows("MenuItem_PostCards"));
            Press("UISubmit");
            Assert.True(WaitFor("MenuItem_PostCards", 5));
            Assert.False(Shows("IntroCanvas"));
        }

        [Fact]
        public void FirstClickOnTheTableShowsTheLabelAndTheSecondRunsIt()
        {
            ToMenu();
            // A first click on an item only shows its label, and clicking another item switches
            // the label. Only a second click on the item whose label is showing runs it, as the
            // two PostCards clicks at the end do.
            Assert.True(Host.Click("MenuItem_PostCards"));
            Host.Wait(0.5f);
            Assert.True(Shows("\"New Game\""));
            Assert.False(Shows("StorySelectCanvas"));

            Assert.True(Host.Click("MenuItem_MatchBox"));
            Host.Wait(0.5f);
            Assert.True(Shows("\"Credits\""));

            Assert.True(Host.Click("MenuItem_Glasses"));
            Host.Wait(0.5f);
            Assert.True(Shows("\"Settings\""));

            Assert.True(Host.Click("MenuItem_PostCards"));
            Host.Click("MenuItem_PostCards");
            Host.Wait(0.5f);
            Assert.True(Shows("StorySelectCanvas"));
        }

        [Fact]
        public void TheTableLabelFinishesItsRevealAndFadesOutFromFullyShown()
        {
            ToMenu();
            Host.Click("MenuItem_PostCards");
            Host.Wait(3);
            var label = GameObject.Find("MenuText1");
            var reveal = label.GetComponent<TextReveal>();
            // setUpCoroutine is private, so it is read by reflection, and after three seconds its
            // coroutine must be finished.
            var revealing = typeof(TextReveal).GetField("setUpCoroutine", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(((Coroutine)revealing.GetValue(reveal))._finished);

            Host.Click("MenuItem_MatchBox");
            Host.Wait(0.07f);
            // TextMeshPro gives each character four vertices, so these are the first character's
            // colors. Alpha above 200 of 255 so soon after the other click means the fade began
            // from fully shown text.
            Assert.All(label.GetComponent<TMP_Text>().textInfo.meshInfo[0].colors32.Take(4), c => Assert.True(c.a > 200));
        }

        [Fact]
        public void TheTableStopsListeningForMenuEventsOnceAStoryStarts()
        {
            StartStory("StoryA", "Chiasso");

            // The cast makes the null check use UnityEngine.Object's == operator rather than a
            // plain reference check.
            Assert.DoesNotContain(Listeners(GlobalEvent.LanguageChanged), l => (Object)l.Target == null);
        }

        [Fact]
        public void GamepadMovesAlongTheTableOpeningEachItemAndSubmitRunsIt()
        {
            ToMenu();
            // From the New Game item, UIVertical- moves to Credits and UIHorizontal+ moves to
            // Settings. Moving only shows the label, and UISubmit is what opens the settings
            // canvas.
            Press("UIVertical-");
            Host.Wait(0.5f);
            Assert.True(Shows("\"Credits\""));
            Assert.False(Shows("\"New Game\""));

            Press("UIHorizontal+");
            Host.Wait(0.5f);
            Assert.True(Shows("\"Settings\""));
            Assert.False(Shows("SettingsCanvas"));

            Press("UISubmit");
            Assert.True(WaitFor("SettingsCanvas", 3));
        }

        [Fact]
        public void WatchIsIdleWithoutASaveAndShowsContinueOnceAGameIsSaved()
        {
            ToMenu();
            Host.Click("MenuItem_Watch");
            Host.Wait(0.5f);
            Assert.False(Shows("\"Continue\""));

            Host.Click("MenuItem_PostCards");
            Host.Click("MenuItem_PostCards");
            Assert.True(WaitFor("StoryA", 2));
            Host.Click("StoryA");
            Assert.True(WaitFor("\"Chiasso\"", 20));
            Host.Wait(15);
            Host.Click("PauseButton");
            Assert.True(WaitFor("SaveAndQuitButton", 5));
            Host.Click("SaveAndQuitButton");
            Assert.True(WaitFor("MenuItem_Watch", 10));
            Host.Wait(2.5f);

            Host.Click("MenuItem_Watch");
            Host.Wait(0.5f);
            Assert.True(Shows("\"Continue\""));
        }

        [Fact]
        public void StorySelectShowsItsInfoPopupAndComingSoonForStoryC()
        {
            ToMenu();
            Host.Click("MenuItem_PostCards");
            Host.Click("MenuItem_PostCards");
            Assert.True(WaitFor("StoryA", 2));

            Assert.False(Shows("InfoPopupPanel"));
            Host.Click("InfoButton");
            Host.Wait(0.2f);
            Assert.True(Shows("InfoPopupPanel"));
            Host.Click("ClosePopupButton");
            Host.Wait(0.2f);
            Assert.False(Shows("InfoPopupPanel"));

            // Clicking StoryC shows Coming soon instead of starting it. After OK the message is
            // gone and the story list still shows StoryA.
            Host.Click("StoryC");
            Assert.True(WaitFor("\"Coming soon\"", 2));
            Host.Click("OK");
            Host.Wait(1);
            Assert.False(Shows("Coming soon"));
            Assert.True(Shows("StoryA"));
        }

        [Fact]
        public void ClearingTheScenesFromTheTableLoadsTheSplashZoneAgain()
        {
            ToMenu();

            // ClearScenes is called directly on the SceneDirector singleton, not through a button,
            // and it must bring back the splash zone while the knolling canvas goes.
            Singleton<SceneDirector>.Instance.ClearScenes();

            Assert.True(WaitFor("Splash_Studio", 3));
            Assert.False(Shows("KnollingCanvas"));
        }

        [Fact]
        public void QuitOnTheTableEndsTheProgram()
        {
            ToMenu();
            Assert.False(Host.QuitRequested);
            // QuitRequested is checked right after the click with no wait, so quitting must be
            // requested within the click itself.
            Host.Click("QuitButton");
            Assert.True(Host.QuitRequested);
        }
    }
}
