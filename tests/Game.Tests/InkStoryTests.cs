/*
 * Runs the shipped ink stories through DataModel, MainDirector's ink loop and SaveManager, and
 * checks the story state behind the screen: tags, choices, routes, ink variables and saves. Most
 * tests start StoryA at Chiasso through GameSession. A few build a small Story from a string and
 * hand it to DataModel with SetStoryFromSaveFile.
 */
using System;
using System.Linq;
using Core.Arch.Enums;
using Core.Arch.Models;
using Core.Arch.Utilities;
using Core.Control.Directors;
using Core.ScriptableObjects;
using Ink.Runtime;
using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// The game's own story code (DataModel, MainDirector's ink loop, SaveManager) on the shipped
    /// stories in src/Resources/Stories.
    /// </summary>
    public class InkStoryTests
    {
        /// <summary>
        /// Tags of the Chiasso arrival line, in order. Both a new game and a loaded arrival save
        /// must stop on them.
        /// </summary>
        private static readonly string[] ChiassoArrival = { "SetLocation(Chiasso)", "SetLocationTappables()", "SetRoutes()" };

        public InkStoryTests()
        {
            Boot();
        }

        [Fact]
        public void NewGameProcessesTheArrivalLineAndWaitsOnItsChoices()
        {
            StartStory("StoryA", "Chiasso");
            var story = DataModel.Instance.InkStory;

            // The story cannot continue and waits on three choices. The single potential route has
            // 2 risks and is tied to the third choice, at index 2.
            Assert.False(story.canContinue);
            Assert.Equal(ChiassoArrival, story.currentTags);
            Assert.Equal(3, story.currentChoices.Count);
            Assert.Contains("Wolff(Clone)", Host.Describe());
            var route = Assert.Single(DataModel.Instance.PotentialRoutes);
            Assert.Equal("ChiassoRivaSanVitale", route.InkLink);
            Assert.Equal(2, route.Data.risks);
            Assert.Same(story.currentChoices[2], route.RelatedInkChoice);
        }

        [Fact]
        public void TheRouteLeadsToANewspaperThatItsSaveShowsAgain()
        {
            StartStory("StoryA", "Chiasso");
            Walk("Luggage(Clone)", "ContinueButton", "Wolff(Clone)", "Stamp_Aloof/StampImage", "ContinueButton");
            TakeRoute("Line_ChiassoRivaSanVitale");

            const string newspaper = "NewspaperText: \"SPY SEEN AT CHIASSO STATION\nPolice are searching every train to the north.\"";
            Assert.True(WaitFor(newspaper, 30));
            Host.Wait(3);
            Assert.True(Host.Click("NewspaperButton"));
            Host.Wait(5);
            // After the click and five seconds, the newspaper text is gone. LoadGame must bring it
            // back, so the save was made at the newspaper.
            Assert.DoesNotContain(newspaper, Host.Describe());

            MainDirector.Instance.SaveManager.LoadGame();

            Assert.True(WaitFor(newspaper, 30));
        }

        [Fact]
        public void ContinuingAStoryThatHasEndedGivesTheErrorLine()
        {
            var data = DataModel.Instance;
            data.SetStoryFromSaveFile(new Story("The end."));
            // The first InkContinue reads the story's only line. The second finds the story ended
            // and returns the error line.
            data.InkContinue();

            Assert.Equal("Ink Continue Error - Please Report", data.InkContinue());
        }

        [Fact]
        public void RoutesSetBeforeMoreLinesAreReadOnceTheStoryWaitsOnItsChoices()
        {
            StartStory("StoryA", "Chiasso");
            var story = new Story("The platform empties. #SetRoutes()\nA whistle blows.\n+ [(@RivaSanVitale) Take the lakeside road north.] -> END\n");
            DataModel.Instance.SetStoryFromSaveFile(story);
            DataModel.Instance.PotentialRoutes.Clear();
            // Continue reads only the first line, the one tagged SetRoutes. InkLoop must read on
            // to the choices before it builds the routes, so the route's link,
            // ChiassoRivaSanVitale, matches the current location Chiasso joined to the
            // RivaSanVitale in the choice, and the route holds choice 0.
            story.Continue();

            MainDirector.Instance.InkLoop();

            Assert.Equal("ChiassoRivaSanVitale", Assert.Single(DataModel.Instance.PotentialRoutes).InkLink);
            Assert.Same(story.currentChoices[0], DataModel.Instance.PotentialRoutes[0].RelatedInkChoice);
        }

        [Fact]
        public void InkVarsComeFromTheMainStoryThenTheConstStoryOfTheLanguage()
        {
            var data = DataModel.Instance;

            // A variable missing from the main story, NewGame, comes from the language's const
            // story. With true as the second argument only the main story is read, so NewGame
            // gives 0 and a missing string gives null.
            Assert.Equal(2, data.GetInkVar<int>("_Route1R"));
            Assert.Equal("New Game", data.GetInkVar<string>("NewGame"));
            Assert.Equal("Chiasso", data.GetInkVar<string>("1Chiasso"));
            Assert.Equal(0, data.GetInkVar<int>("NewGame", true));
            Assert.Null(data.GetInkVar<string>("NoSuchVar", true));

            data.SetCurrentLanguageFromMenu(Language.Arabic);

            // After the switch to Arabic, NewGame is read from the Arabic const story, while
            // _Route1R from the main story is unchanged.
            Assert.Equal("لعبة جديدة", data.GetInkVar<string>("NewGame"));
            Assert.Equal(2, data.GetInkVar<int>("_Route1R"));
        }

        [Fact]
        public void ArrivalSaveRestoresTheStoryThroughTheGzipKey()
        {
            StartStory("StoryA", "Chiasso");
            var story = DataModel.Instance.InkStory;
            // The arrival save is read from PlayerPrefs under the story's key, decoded from Base64
            // and then gunzipped. It must equal the story's state JSON.
            var saved = Convert.FromBase64String(PlayerPrefs.GetString(SaveManager.GetUserInkSaveKey(GameStoryType.A))).DecompressToString();
            Assert.Equal(story.state.ToJson(), saved);

            Assert.True(Host.Click("Luggage(Clone)"));
            Host.Wait(1);
            // Tapping the luggage moves the story on past the arrival choices before the save is
            // loaded.
            Assert.Equal("(@Complete)", DataModel.Instance.InkStory.currentChoices[0].text);

            MainDirector.Instance.SaveManager.LoadGame();

            var loaded = DataModel.Instance.InkStory;
            // LoadGame makes a new Story that is back at the arrival tags, with the Wolff and
            // Luggage choices first.
            Assert.NotSame(story, loaded);
            Assert.Equal(ChiassoArrival, loaded.currentTags);
            Assert.Equal(new[] { "(@Wolff)", "(@Luggage)" }, loaded.currentChoices.Take(2).Select(c => c.text));
        }
    }
}
