using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial prompts of a new game, as play drives them, and the settings toggle that
    /// turns them off.
    /// </summary>
    public class TutorialTests
    {
        public TutorialTests()
        {
            Boot();
        }

        [Fact]
        public void EachPromptShowsAtItsStepAndGoesWhenTheStepIsDone()
        {
            StartStory("StoryA", "Chiasso");
            Assert.True(WaitFor("TapPrompt/Hand: [Image TutorialHand]", 5));

            Walk("Wolff(Clone)", "Stamp_Sly/StampImage");
            Assert.False(Shows("TapPrompt/Hand"));
            Assert.True(WaitFor("StampPrompt/Hand", 5));

            Walk("Stamp_Sly/StampImage");
            Assert.False(Shows("StampPrompt/Hand"));
            Walk("ContinueButton");
            Assert.False(Shows("TapPrompt/Hand"));

            Walk("MapButton");
            Assert.True(WaitFor("RoutePrompt/Hand", 5));
            Walk("Line_ChiassoRivaSanVitale");
            Assert.False(Shows("RoutePrompt/Hand"));
            Assert.True(WaitFor("ConfirmPrompt/Hand", 5));
            Walk("Line_ChiassoRivaSanVitale/ConfirmCircle");
            Assert.False(Shows("ConfirmPrompt/Hand"));
        }

        [Fact]
        public void TheSettingsLabelTheirControlsAndTutorialsOffShowNoPrompt()
        {
            ToMenu();
            Host.Click("MenuItem_Glasses");
            Host.Click("MenuItem_Glasses");
            Assert.True(WaitFor("CloseSettings", 3));
            Host.Wait(1);
            foreach (var label in new[] { "Sound", "Music", "Tutorials", "Fullscreen", "Resolution", "Language" })
            {
                Assert.True(Shows(label + "Label: \"" + label + "\""), label);
            }

            Host.Click("TutorialsToggle");
            Host.Click("CloseSettings");
            Host.Wait(3);
            Host.Click("MenuItem_PostCards");
            Host.Click("MenuItem_PostCards");
            Assert.True(WaitFor("StoryA", 2));
            Host.Click("StoryA");
            Assert.True(WaitFor("LocationTitle: \"Chiasso\"", 30));

            Assert.False(WaitFor("TapPrompt/Hand", 15));
        }
    }
}
