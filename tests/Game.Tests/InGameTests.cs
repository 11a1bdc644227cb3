/*
 * Drives a booted game with the same clicks, key presses and waits that play uses, and checks the
 * results by searching the text that Host.Describe gives of the screen. The constructor boots a
 * new session in a data folder of its own for every test. Most tests start StoryA at Chiasso and
 * move through tappables, stamps, the map and the menus with GameSession's helpers. A few build
 * components by hand, such as the sky transition, the location editor and a layout, and call their
 * methods directly. Shows matches any substring, so a short check like "Stamp_Sly/StampImage" only
 * proves that the path appears somewhere.
 */
using System.Text.RegularExpressions;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Models;
using Core.Control.Controllers;
using Core.Objects.Scripts;
using Core.Control.Directors;
using Core.Objects.Classes;
using Steamworks;
using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of a running story, as play drives them: tappables, postcards, the map and its
    /// field report, the journal, notifications, achievements, pause, the purchase gate, the end
    /// credits, the debug skip key and continuing a saved game.
    /// </summary>
    public class InGameTests
    {
        /// <summary>
        /// Name of the end-of-demo canvas, looked for by both tests that arrive at Bellinzona.
        /// </summary>
        private const string DemoEnd = "DemoEndCanvas";
        /// <summary>
        /// Appears once the map button is back with its image and its button, so it marks the point
        /// where a location's controls can be used again after a newspaper closes.
        /// </summary>
        private const string ControlsShown = "MapButton: [Image MapButton] [Button]";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test boots its own session on a new
        /// data folder.
        /// </summary>
        public InGameTests()
        {
            Boot();
        }

        /// <summary>From Chiasso along both routes to Bellinzona, the first location outside the free ones.</summary>
        private static void TravelToBellinzona()
        {
            // Shared by the two demo-gate tests, which differ only in whether the game is marked
            // as owned before this runs.
            StartStory("StoryA", "Chiasso");
            TakeRoute("Line_ChiassoRivaSanVitale");
            Assert.True(WaitFor("NewspaperButton", 30));
            // Waits a further 3 seconds after the newspaper button appears before clicking it; the
            // credits test and the newspaper-save test use the same pause.
            Host.Wait(3);
            Walk("NewspaperButton");
            Assert.True(WaitFor(ControlsShown, 20));
            TakeRoute("Line_RivaSanVitaleBellinzona");
            Assert.True(WaitFor("LocationTitle: \"Bellinzona\"", 30));
        }

        [Fact]
        public void TappingATappableOpensItsPostcardWithItsStamps()
        {
            StartStory("StoryA", "Chiasso");
            // Makes sure the postcard is not open before the tap, so the checks below can only
            // come from the tap.
            Assert.False(Shows("PostcardCanvas"));

            Walk("Wolff(Clone)");

            // The branch text is matched whole, with its leading and trailing newlines, so any
            // change to the wording or spacing in the story fails here.
            Assert.True(Shows("BranchText: \"\nA man in a grey coat watches the platform.\n\nHe asks where I am headed.\n\""));
            Assert.True(Shows("Sketch: [Image wolff_neutral]"));
            Assert.True(Shows("Stamp_Aloof/StampImage: [Image Stamp_Aloof] [Button]"));
            Assert.True(Shows("Stamp_Sly/StampImage"));
        }

        [Fact]
        public void TheSelectedStampShowsItsHighlight()
        {
            StartStory("StoryA", "Chiasso");

            Walk("Wolff(Clone)");

            // Stamp_Aloof shows its highlight straight after the postcard opens, without any stamp
            // being clicked.
            Assert.True(Shows("Stamp_Aloof/StampHighlight: [Image StampHighlight]"));
        }

        [Fact]
        public void TwoTappablesMadeTogetherWithOneContentBothShowIt()
        {
            StartStory("StoryA", "Chiasso");

            // Two tappables with the same content path and layer, both made ready in the same
            // frame.
            for (int i = 0; i < 2; i++)
            {
                var tappable = ScriptableObject.CreateInstance<Tappable>();
                tappable.ContentPrefabPath = "Luggage";
                tappable.Layer = ScenarioLayer.Midground;
                LocationController.Instance.CreateTappable(tappable, TappableStateType.Ready, false, null);
            }
            Host.Wait(1);

            // Expects 3 matches: the one Luggage that the story's arrival placed, plus the two
            // made above. A count of 2 would mean that one of the pair never showed its content.
            Assert.Equal(3, Regex.Matches(Host.Describe(), @"/Luggage\(Clone\): \[Image Luggage\] \[Button\]").Count);
        }

        [Fact]
        public void AChosenStampWritesItsBranchAndContinueSendsThePostcard()
        {
            StartStory("StoryA", "Chiasso");
            Walk("Wolff(Clone)", "Stamp_Aloof/StampImage");
            // The chosen branch is written in italics, followed by the story's reply.
            Assert.True(Shows("<i>\nI turn my back on him.</i>\n\nHe shrugs and walks away.\n\nI keep my face to the timetable."));

            Walk("ContinueButton");

            // After Continue the postcard is closed, the journal button is back, and tapping the
            // luggage gives a line that only comes after the postcard was sent.
            Assert.False(Shows("PostcardCanvas"));
            Assert.True(Shows("JournalButton: [Image JournalButton] [Button]"));
            Walk("Luggage(Clone)");
            Assert.True(Shows("My case is where I left it."));
        }

        [Fact]
        public void TheMapShowsTheRouteAndTakesItToTheNextLocation()
        {
            StartStory("StoryA", "Chiasso");
            Walk("MapButton", "Line_ChiassoRivaSanVitale");
            // Picking a line without confirming it only shows the route's note and its risk count
            // of 2, the same risks value that InkStoryTests reads from the route data.
            Assert.True(Shows("NoteText: \"Take the lakeside road north.\""));
            Assert.True(Shows("RiskCount: \"2\""));

            Walk("Line_ChiassoRivaSanVitale/ConfirmCircle");

            // The chosen line's marker is checked straight after the confirm, before the next
            // location arrives.
            Assert.True(Shows("Line_ChiassoRivaSanVitale_Chosen"));
            Assert.True(WaitFor("LocationTitle: \"Riva San Vitale\"", 30));
            Assert.False(Shows("MapCanvas"));
        }

        [Fact]
        public void TheMapScrollsNoFurtherThanTheTopOfItsContent()
        {
            StartStory("StoryA", "Chiasso");
            Walk("MapButton");

            var scroll = MapController.Instance.scrollScript;
            // Straight after the map opens, the scroll is not auto-scrolling and the content sits
            // at y = 0, its top.
            Assert.False(scroll.IsAutoScrolling());
            Assert.Equal(0, scroll.content.anchoredPosition.y);
        }

        [Fact]
        public void TheFieldReportFollowsTheRouteAndHandsBack()
        {
            StartStory("StoryA", "Chiasso");
            TakeRoute("Line_ChiassoRivaSanVitale");

            // The field report for the route shows its date, the start location, the Safe
            // destination and the player's piece, then closes by itself once Riva San Vitale has
            // arrived.
            Assert.True(WaitFor("FieldReportCanvas", 10));
            Assert.True(Shows("PaperDate: \"Aug_29\""));
            Assert.True(Shows("FromRoute: \"Chiasso\""));
            Assert.True(Shows("ToRoute: \"Safe\""));
            Assert.True(Shows("ChaseBoard/PlayerPiece"));
            Assert.True(WaitFor("LocationTitle: \"Riva San Vitale\"", 30));
            Assert.False(Shows("FieldReportCanvas"));
        }

        [Fact]
        public void PoliceSteppingBackOntoThePlayerShareTheSquareWithHim()
        {
            StartStory("StoryA", "Chiasso");
            // The police distance is set to -1 before the route is taken. A single direct StepBack
            // on the chase board then puts the police on Spot4 together with the player, and that
            // spot shows the combined image.
            DataModel.Instance.policeDistance = -1;
            TakeRoute("Line_ChiassoRivaSanVitale");
            Assert.True(WaitFor("FieldReportCanvas", 10));

            FieldReportController.Instance.chaseBoard.StepBack();
            Host.Wait(0.5f);

            Assert.True(Shows("ChaseBoard/Spot4: [Image PoliceAndPlayer]"));
        }

        [Fact]
        public void TheJournalShowsTheSnippetTheStoryAddedAndCloses()
        {
            StartStory("StoryA", "Chiasso");
            Walk("Wolff(Clone)", "Stamp_Aloof/StampImage", "ContinueButton", "JournalButton");

            // The snippet text comes from choosing the Aloof stamp on the Wolff postcard, and it
            // is shown on the page titled Story.
            Assert.True(Shows("Block_text(Clone)/Text: \"<style=\"Journal\">A man called Wolff watched me at Chiasso. I gave him nothing.</style>\""));
            Assert.True(Shows("PageTitle: \"Story\""));

            Walk("CloseJournal");
            Assert.False(Shows("JournalCanvas"));
        }

        [Fact]
        public void AMessageFromTheStoryIsShownAndClosesByItself()
        {
            StartStory("StoryA", "Chiasso");
            Walk("Luggage(Clone)");

            // The luggage tap makes the story send a message with a styled header and a Footprint
            // medal. Five seconds later the message element is gone without any click.
            Assert.True(Shows("InfoText: \"<style=\"Notification\"><style=\"NotificationHeader\">Wolff</style> : Someone at the station is asking about you.</style>\""));
            Assert.True(Shows("MedalImage: [Image Footprint]"));
            Host.Wait(5);
            Assert.False(Shows("MessageSystemCanvas(Clone)/Message"));
        }

        [Fact]
        public void AMessageAskedForWhileTheCanvasLoadsIsShownToo()
        {
            ToMenu();
            // Both requests come right after the menu appears, with no frame between them, so the
            // second is asked for while the first is still bringing up the message canvas. Only
            // the second message is checked.
            MessagePresenter.ShowTimed("Wolff", "The first.", ":");
            MessagePresenter.ShowTimed("Wolff", "The second.", ":");
            Host.Wait(1);

            Assert.True(Shows("Wolff</style> : The second."));
        }

        [Fact]
        public void AnUnlockedStampReachesSteamWhenTheGameIsOwned()
        {
            // Marks the game as owned. The achievement must be absent or off before the stamp is
            // chosen, and on after it.
            SteamApps.Subscribed = true;
            StartStory("StoryA", "Chiasso");
            Assert.DoesNotContain(SteamUserStats.Achievements, a => a.Identifier == "ACH_MeetWolff" && a.State);

            Walk("Wolff(Clone)", "Stamp_Aloof/StampImage");

            Assert.Contains(SteamUserStats.Achievements, a => a.Identifier == "ACH_MeetWolff" && a.State);
        }

        [Fact]
        public void AnUnlockedStampStaysOffSteamWhenTheGameIsNotOwned()
        {
            StartStory("StoryA", "Chiasso");

            Walk("Wolff(Clone)", "Stamp_Aloof/StampImage");

            // When the game is not owned, the identifier must not appear at all, not even in the
            // off state.
            Assert.DoesNotContain(SteamUserStats.Achievements, a => a.Identifier == "ACH_MeetWolff");
        }

        [Fact]
        public void PauseShowsTheLocationAndResumeClosesIt()
        {
            StartStory("StoryA", "Chiasso");
            Walk("PauseButton");
            // The pause menu names the current location.
            Assert.True(Shows("PauseMenu/LocationName: \"Chiasso\""));

            Walk("ResumeButton");

            Assert.False(Shows("PauseCanvas"));
            Assert.True(Shows("PauseButton: [Image PauseButton] [Button]"));
        }

        [Fact]
        public void ResumePressedDuringTheSlideInStillWorksOnceTheMenuIsOpen()
        {
            StartStory("StoryA", "Chiasso");
            // Resume is clicked while the pause menu is still sliding in. A second later the
            // canvas is still there, and the later Walk click on Resume must still close it, so
            // the early click must not leave the menu stuck.
            Assert.True(Host.Click("PauseButton"));
            Assert.True(WaitFor("ResumeButton", 2));
            Assert.True(Host.Click("ResumeButton"));
            Host.Wait(1);
            Assert.True(Shows("PauseCanvas"));

            Walk("ResumeButton");

            Assert.False(Shows("PauseCanvas"));
        }

        [Fact]
        public void TheButtonBarStopsListeningForPostcardsOnceTheGameIsLeft()
        {
            StartStory("StoryA", "Chiasso");
            Walk("PauseButton", "SaveAndQuitButton");
            Assert.True(WaitFor("MenuItem_Watch", 10));

            // Listeners returns what OnPostcardOpen would call now. The cast to UnityEngine.Object
            // makes == null use Unity's equality, which is true for a destroyed object as well as
            // for a null target, so a handler left behind by the destroyed button bar fails this
            // check.
            Assert.DoesNotContain(Listeners(GlobalEvent.OnPostcardOpen), l => (Object)l.Target == null);
        }

        [Fact]
        public void ArrivingOutsideTheFreeLocationsUnpaidEndsTheDemo()
        {
            // The game is not marked as owned here, so arriving at Bellinzona must switch the
            // SceneDirector to DemoEndState and show the demo end, and the location's Guard must
            // never appear.
            TravelToBellinzona();

            Assert.True(WaitFor(DemoEnd, 20));
            Assert.Equal("DemoEndState", Singleton<SceneDirector>.Instance.CurrentState.name);
            Assert.False(Shows("Guard(Clone)"));
        }

        [Fact]
        public void ArrivingOutsideTheFreeLocationsOwnedStaysThere()
        {
            SteamApps.Subscribed = true;
            TravelToBellinzona();

            // When the game is owned, the Guard appears. Ten seconds later there is still no demo
            // end and the title is still Bellinzona.
            Assert.True(WaitFor("Guard(Clone)", 20));
            Host.Wait(10);
            Assert.False(Shows(DemoEnd));
            Assert.True(Shows("LocationTitle: \"Bellinzona\""));
        }

        [Fact]
        public void TheEndOfStoryBRollsTheCreditsAndReturnsToTheTable()
        {
            // StoryB starts at Rivera. After the Monte Ceneri route and its newspaper, choosing
            // the Charismatic stamp for the Shepherd and pressing Continue ends the story and
            // brings up the credits.
            StartStory("StoryB", "Rivera");
            TakeRoute("Line_RiveraMonteCeneri");
            Assert.True(WaitFor("NewspaperButton", 30));
            Host.Wait(3);
            Walk("NewspaperButton");
            Assert.True(WaitFor(ControlsShown, 20));
            Walk("Shepherd(Clone)", "Stamp_Charismatic/StampImage", "ContinueButton");

            Assert.True(WaitFor("CreditsCanvas(Clone)/Credits/CloseCredits", 10));
            Walk("CloseCredits");
            // Closing the credits goes back to the table, shown by the knolling canvas's watch
            // item, and the location canvas is gone.
            Assert.True(Shows("KnollingCanvas/MenuItem_Watch"));
            Assert.False(Shows("LocationCanvas"));
        }

        [Fact]
        public void TheSKeySkipsTheRestOfChiasso()
        {
            StartStory("StoryA", "Chiasso");

            // Host.Key reports whether the key was delivered. S must carry the story on to Riva
            // San Vitale and its newspaper.
            Assert.True(Host.Key("S"));

            Assert.True(WaitFor("LocationTitle: \"Riva San Vitale\"", 30));
            Assert.True(WaitFor("NewspaperButton", 30));
        }

        [Fact]
        public void TheSkyTransitionClimbsFromTheSavedOffset()
        {
            // No story is started here. The material uses a null shader and begins at texture
            // offset 0, the saved offset the climb starts from.
            Host.Wait(1.5f);
            var material = new Material((Shader)null);
            var sky = new GameObject("Sky");
            sky.AddComponent<Renderer>().sharedMaterial = material;
            sky.AddComponent<LocationTransitionController>().scrollSpeed = 0.5f;
            Host.Wait(0.05f);

            // After 0.05 seconds the offset has barely moved. Assert.Equal with precision 1 rounds
            // both values to one decimal, so a y of 0.97 rounds to 1.0 and passes.
            Assert.True(material.GetTextureOffset("_MainTex").y < 0.1f);
            Host.Wait(2.5f);
            Assert.Equal(1f, material.GetTextureOffset("_MainTex").y, 1);
        }

        [Fact]
        public void TheNextScenarioTransitionFallsFromTheSkyBackToTheSavedOffset()
        {
            var material = new Material((Shader)null);
            // The offset is set to 0.5 before the controller is added, so 0.5 is the saved offset
            // that the fall must end on.
            material.SetTextureOffset("_MainTex", new Vector2(0f, 0.5f));
            var sky = new GameObject("Sky");
            sky.AddComponent<Renderer>().sharedMaterial = material;
            var transition = sky.AddComponent<LocationTransitionController>();
            transition.scrollSpeed = 0.5f;
            Host.Wait(1.5f);

            transition.StartCoroutine(transition.TransitionToNextScenario());
            Host.Frame();
            // One frame after TransitionToNextScenario starts, the offset is up near the top
            // (above 0.9). After 1.5 seconds it is back to 0.5 to one decimal.
            Assert.True(material.GetTextureOffset("_MainTex").y > 0.9f);
            Host.Wait(1.5f);
            Assert.Equal(0.5f, material.GetTextureOffset("_MainTex").y, 1);
        }

        [Fact]
        public void TheLocationEditorGivesABackgroundTappableNoPostcardSlide()
        {
            StartStory("StoryA", "Chiasso");
            var editorObject = new GameObject("LocationEditor", typeof(RectTransform));
            var editor = editorObject.AddComponent<LocationEditorController>();
            // Disabled, so Unity does not call the editor's Update, and the calls made below are
            // all that drive it.
            editor.enabled = false;
            var panel = new GameObject("Panel", typeof(RectTransform));
            panel.transform.SetParent(editorObject.transform, false);
            // All four scenario panels are the same object, so a tappable lands under that panel
            // whatever its layer.
            editor.ScenarioPanels = new[] { panel, panel, panel, panel };
            editor._currentLocation = ScriptableObject.CreateInstance<Location>();
            // Object.Instantiate clones the first tappable of the current location, so the
            // location's own asset is not added to the editor's location.
            editor._currentLocation.BackgroundTappables.Add(Object.Instantiate(DataModel.Instance.AtLocation.Tappables[0]));
            editor.postcardPanelRectTransform = new GameObject("PostcardPanel", typeof(RectTransform)).GetComponent<RectTransform>();
            // Vector2.down, that is (0, -1), marks the postcard panel's starting anchor. Finding
            // it unchanged after the tap shows that no postcard slide moved the panel.
            editor.postcardPanelRectTransform.anchorMin = Vector2.down;
            editor.AddTappables();
            Host.Wait(0.5f);

            var tappable = panel.GetComponentInChildren<TappableScript>();
            tappable.SetTapEnabled(true);
            tappable.OnTapped();
            Host.Wait(0.3f);

            Assert.Equal(Vector2.down, editor.postcardPanelRectTransform.anchorMin);
        }

        [Fact]
        public void ALayoutFixedForATallScreenStretchesAgainOnAnUltraWideOne()
        {
            // Builds a bare BaseController whose main rect is stretched over the whole canvas.
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var main = new GameObject("Main", typeof(RectTransform)).GetComponent<RectTransform>();
            main.anchorMin = Vector2.zero;
            main.anchorMax = Vector2.one;
            var layout = new GameObject("Layout").AddComponent<BaseController>();
            layout.mainObjectRectTran = main;
            layout.currentCanvas = canvas.GetComponent<Canvas>();

            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1440, 1080);
            Screen.SetResolution(1440, 1080, true);
            // The first layout is worked out at 1440x1080 (ratio about 1.33). The second is worked
            // out at 3440x1080 (about 3.19), and after it the anchors must be back to stretching
            // from (0,0) to (1,1).
            layout.CalculateRatioMode();
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(3440, 1080);
            Screen.SetResolution(3440, 1080, true);
            layout.CalculateRatioMode();

            Assert.Equal(Vector2.zero, main.anchorMin);
            Assert.Equal(Vector2.one, main.anchorMax);
        }

        [Fact]
        public void TheWatchContinuesTheSavedGame()
        {
            StartStory("StoryA", "Chiasso");
            Walk("PauseButton", "SaveAndQuitButton");
            Assert.True(WaitFor("MenuItem_Watch", 10));
            // Waits 2.5 seconds before using the table, as ToMenu does. The watch item is then
            // clicked twice, as StartStory clicks MenuItem_PostCards.
            Host.Wait(2.5f);

            Host.Click("MenuItem_Watch");
            Host.Click("MenuItem_Watch");

            Assert.True(WaitFor("LocationTitle: \"Chiasso\"", 30));
            Assert.True(WaitFor("Wolff(Clone)", 30));
            // Continuing the save brings back Chiasso and its Wolff tappable and leaves the table.
            Assert.False(Shows("KnollingCanvas"));
        }
    }
}
