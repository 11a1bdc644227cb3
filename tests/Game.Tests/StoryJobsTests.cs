/*
 * Drives stories A and B in a booted game and checks what the Ink content sets off: the act title
 * card, audio that shows as [Audio ...] entries, a map the story opens itself, and capture after a
 * risky route. ControlsShown is the map button's line and serves as the sign that the play
 * controls are back. The last test skips the scene and runs the Ink story directly, changing
 * policeDistance to change which tags the same knot gives.
 */
using Core.Arch.Enums;
using Core.Arch.Models;
using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// What the story content sets going: the act title card, ink audio and music stings, the
    /// story opening the map, and capture by the spycatcher after a risky route.
    /// </summary>
    public class StoryJobsTests
    {
        private const string ControlsShown = "MapButton: [Image MapButton] [Button]";

        public StoryJobsTests()
        {
            Boot();
        }

        [Fact]
        public void TheFirstLocationOfAnActShowsItsTitleCardAndHandsBack()
        {
            ToMenu();
            Host.Click("MenuItem_PostCards");
            Host.Click("MenuItem_PostCards");
            Assert.True(WaitFor("StoryA", 2));
            Host.Click("StoryA");

            // The title card must appear and then give way to the controls, with its canvas gone,
            // before the first character can be clicked.
            Assert.True(WaitFor("ActTitle: \"Act One: The Border\"", 30));
            Assert.True(WaitFor(ControlsShown, 20));
            Assert.False(Shows("ActTitleCanvas"));
            Walk("Wolff(Clone)");
            Assert.True(Shows("A man in a grey coat watches the platform."));
        }

        [Fact]
        public void InkAudioPlaysOnceOrLoopingAndAStampPlaysItsSting()
        {
            StartStory("StoryB", "Rivera");
            Host.Click("Dog(Clone)");
            // dog_bark shows at 0.5 s and is gone two seconds later, so it played once;
            // fire_crackle later shows with loop.
            Host.Wait(0.5f);
            Assert.True(Shows("[Audio dog_bark]"));
            Host.Wait(2);
            Assert.False(Shows("[Audio dog_bark]"));

            Walk("ContinueButton", "Fischer(Clone)");
            Host.Click("Stamp_Honorable/StampImage");
            Host.Wait(0.5f);
            Assert.True(Shows("[Audio sting_fischer]"));

            Host.Wait(4);
            // Taking the route to Monte Ceneri and reading the newspaper leads to the next
            // location, where the shepherd starts the looping sound after ten seconds.
            Walk("ContinueButton", "Line_RiveraMonteCeneri", "Line_RiveraMonteCeneri/ConfirmCircle");
            Assert.True(WaitFor("NewspaperButton", 30));
            Host.Wait(3);
            Walk("NewspaperButton");
            Assert.True(WaitFor(ControlsShown, 20));
            Walk("Shepherd(Clone)");
            Host.Wait(10);
            Assert.True(Shows("[Audio fire_crackle loop]"));
        }

        [Fact]
        public void TheStoryOpensTheMapByItselfAndItsRouteCanBeTaken()
        {
            StartStory("StoryB", "Rivera");
            Walk("Fischer(Clone)", "Stamp_Honorable/StampImage", "ContinueButton");

            // Without any MapButton click, the stamp and continue leave ActMapB1 already instanced
            // with the route's line.
            Assert.True(Shows("ActMapB1(Clone)/Line_RiveraMonteCeneri"));
            Walk("Line_RiveraMonteCeneri", "Line_RiveraMonteCeneri/ConfirmCircle");
            Assert.True(WaitFor("LocationTitle: \"Monte Ceneri\"", 30));
        }

        [Fact]
        public void ARiskyRouteEndsInCaptureThatResetsThePoliceAndGoesOn()
        {
            StartStory("StoryB", "Rivera");
            TakeRoute("Line_RiveraSmugglers");

            // The capture text may take up to 90 s. Afterwards policeDistance is 4, and play goes
            // on at Monte Ceneri with its newspaper.
            Assert.True(WaitFor("The spycatcher's men stop the lorry below the pass.", 90));
            Assert.Equal(4, DataModel.Instance.policeDistance);
            Walk("ContinueButton");
            Assert.True(WaitFor("LocationTitle: \"Monte Ceneri\"", 30));
            Assert.True(WaitFor("NewspaperButton", 30));
        }

        [Fact]
        public void TheStoryAsksWhetherTheSpycatcherCaughtYouAndBranchesOnTheAnswer()
        {
            // InitialiseStory loads story B without a scene. With the policeDistance it leaves,
            // the smugglers knot gives SetLocation(MonteCeneri); with 0 the same knot gives the
            // capture tag instead.
            DataModel.Instance.InitialiseStory(GameStoryType.B);
            var story = DataModel.Instance.InkStory;

            story.ChoosePathString("MonteCeneri.smugglers");
            story.Continue();
            Assert.Contains("SetLocation(MonteCeneri)", story.currentTags);

            DataModel.Instance.policeDistance = 0;
            story.ChoosePathString("MonteCeneri.smugglers");
            story.Continue();
            Assert.Contains("ResetCluesMisdirectionsAfterCapture", story.currentTags);
        }
    }
}
