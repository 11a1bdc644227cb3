/*
 * Drives the tutorial prompts in a booted game, then tests TutorialScript and TutorialManager on
 * objects the test builds. Tutorial makes a TutorialInstance with a name, an order and a
 * three-second delay. Prompt adds a TutorialScript and an Animator to a GameObject named after the
 * tutorial. Container builds a TutorialManager whose one on group and one off group list every
 * tutorial, installs it on MainDirector, subscribes it and creates each prompt. Invoking
 * OpenNewspaper then starts the group, and the tests read CurrentTutorial and each tutorial's
 * State.
 */
using Core.Arch;
using Core.Control.Directors;
using Core.ScriptableObjects.Tutorials;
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
            // Each hand appears at its step and goes once the step is done: tap before Wolff,
            // stamp after a stamp is chosen, route when the map opens, and confirm after a line is
            // picked.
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
            // The extra second lets the labels fill in before each is checked against its own
            // name.
            Host.Wait(1);
            foreach (var label in new[] { "Sound", "Music", "Tutorials", "Fullscreen", "Resolution", "Language" })
            {
                Assert.True(Shows(label + "Label: \"" + label + "\""), label);
            }

            // One click turns tutorials off; WaitFor returning false after 15 s means no tap hand
            // appeared in that time.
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

        [Fact]
        public void AKilledCountdownShowsNoPrompt()
        {
            var prompt = Prompt(Tutorial("Killed", 0));
            prompt.Tutorial.State = TutorialState.Listening;
            // With SecondsBeforeShowing at 3, killing the timer at 1.5 s and waiting 3 s more
            // passes the original deadline, yet State stays Listening.
            prompt.StartTimer();
            Host.Wait(1.5f);

            prompt.KillTimer();
            Host.Wait(3);

            Assert.Equal(TutorialState.Listening, prompt.Tutorial.State);
        }

        [Fact]
        public void ACountdownResetInItsLastSecondRunsItsWholeTimeAgain()
        {
            var prompt = Prompt(Tutorial("Reset", 0));
            prompt.Tutorial.State = TutorialState.Listening;
            prompt.StartTimer();
            Host.Wait(2.5f);

            // The reset comes at 2.5 s, half a second before the deadline. Two seconds later it is
            // still Listening, and 3.5 s after the reset it is Animating, so the reset restarted
            // the full 3 s.
            prompt.ResetTimer();
            Host.Wait(2);
            Assert.Equal(TutorialState.Listening, prompt.Tutorial.State);
            Host.Wait(1.5f);
            Assert.Equal(TutorialState.Animating, prompt.Tutorial.State);
        }

        [Fact]
        public void DisablingAPromptInTheBacklogLeavesTheShowingOneThatSharesItsOffEvent()
        {
            var showing = Tutorial("Showing", 0);
            var waiting = Tutorial("Waiting", 1);
            var manager = Container(showing, waiting);
            // Order 0 makes Showing the current tutorial, with Waiting at order 1 behind it.
            GlobalEvents.Instance.Invoke(GlobalEvent.OpenNewspaper);
            Assert.Same(showing, manager.CurrentTutorial);

            // Disabling Waiting's prompt, which shares the CloseNewspaper group, must neither end
            // nor replace the tutorial that is showing.
            GameObject.Find("WaitingPrompt").SetActive(false);

            Assert.Same(showing, manager.CurrentTutorial);
            Assert.Equal(TutorialState.Listening, showing.State);
        }

        [Fact]
        public void TheLessPlayedTutorialBeginsWhateverItsOrder()
        {
            var fresh = Tutorial("Fresh", 1);
            var played = Tutorial("Played", 0);
            // Played has the lower order but has run once; Fresh, never played, is chosen, so the
            // play count counts before the order.
            played.TimesPlayed = 1;
            var manager = Container(fresh, played);

            GlobalEvents.Instance.Invoke(GlobalEvent.OpenNewspaper);

            Assert.Same(fresh, manager.CurrentTutorial);
        }

        private static TutorialInstance Tutorial(string name, int order)
        {
            var tutorial = ScriptableObject.CreateInstance<TutorialInstance>();
            tutorial.Name = name;
            tutorial.Order = order;
            tutorial.SecondsBeforeShowing = 3;
            return tutorial;
        }

        /// <summary>A prompt of the tutorial, registered as a scene's prompt is when it is enabled.</summary>
        private static TutorialScript Prompt(TutorialInstance tutorial)
        {
            var go = new GameObject(tutorial.Name + "Prompt");
            // The object stays inactive while the fields are set, so the component sees its
            // Animator and Tutorial when it is enabled.
            go.SetActive(false);
            var script = go.AddComponent<TutorialScript>();
            script.TutorialAnimator = go.AddComponent<Animator>();
            script.Tutorial = tutorial;
            go.SetActive(true);
            return script;
        }

        /// <summary>
        /// A container of the game's kind in place of the game's, whose tutorials, each with its
        /// prompt, all start on OpenNewspaper and end on CloseNewspaper.
        /// </summary>
        private static TutorialManager Container(params TutorialInstance[] tutorials)
        {
            var manager = ScriptableObject.CreateInstance<TutorialManager>();
            // The first tutorial creates each group, and the rest are added to its Tutorials with
            // a null value, so all share one on event and one off event.
            manager.OnEventTriggers.Add(new TutorialEventGroup(GlobalEvent.OpenNewspaper, tutorials[0]));
            manager.OffEventTriggers.Add(new TutorialEventGroup(GlobalEvent.CloseNewspaper, tutorials[0]));
            for (var i = 1; i < tutorials.Length; i++)
            {
                manager.OnEventTriggers[0].Tutorials.Add(tutorials[i], null);
                manager.OffEventTriggers[0].Tutorials.Add(tutorials[i], null);
            }
            manager.Tutorials.AddRange(tutorials);
            // The manager is installed on MainDirector and subscribed before any prompt is
            // created.
            MainDirector.Instance.TutorialManager = manager;
            manager.SubscribeEvents();
            foreach (var tutorial in tutorials)
            {
                Prompt(tutorial);
            }
            return manager;
        }
    }
}
