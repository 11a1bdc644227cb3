using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Core.Arch;
using Core.Objects.Scripts;
using Core.Control.Controllers;
using Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Boots the game through the registration play uses, in a data folder of its own, and drives
    /// it with the host's calls.
    /// </summary>
    internal static class GameSession
    {
        public static void Boot()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            Restart();
        }

        /// <summary>Starts the game again on the data folder of the last boot, as a second run of play.</summary>
        public static void Restart()
        {
            Host.Reset();
            // As in a new process: the message canvas's "loading started" flag outlives the canvas
            // that the reset destroys, and would drop every message of the next session.
            typeof(MessagePresenter).GetField("_startedInstantiation", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Likewise an act title card still loading when the last session ended.
            typeof(ActTitleController).GetProperty("Open").SetValue(null, false);
            GameScenes.Register();
            Host.LoadFirstScene(GameScenes.MainScene);
        }

        public static bool Shows(string text) => Host.Describe().Contains(text);

        /// <summary>The actions that a global event would call now.</summary>
        public static Delegate[] Listeners(GlobalEvent globalEvent)
        {
            var events = (Dictionary<GlobalEvent, Action>)typeof(GlobalEvents).GetField("_events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<GlobalEvents>.Instance);
            return events.TryGetValue(globalEvent, out var listeners) && listeners != null ? listeners.GetInvocationList() : new Delegate[0];
        }

        /// <summary>Runs frames until the screen shows the text, for at most the given time.</summary>
        public static bool WaitFor(string text, float seconds)
        {
            for (float waited = 0; waited < seconds; waited += 0.1f)
            {
                if (Shows(text)) return true;
                Host.Wait(0.1f);
            }
            return Shows(text);
        }

        /// <summary>A Rewired action for one frame.</summary>
        public static void Press(string action)
        {
            Assert.True(Host.Press(action));
            Host.Frame();
        }

        /// <summary>Skips the intro and waits until the table can be used.</summary>
        public static void ToMenu()
        {
            Assert.True(WaitFor("IntroCanvas", 30));
            Press("UISubmit");
            Press("UISubmit");
            Assert.True(WaitFor("MenuItem_PostCards", 10));
            Host.Wait(2.5f);
        }

        /// <summary>Starts a new game of a story from the table and waits until its first location has arrived.</summary>
        public static void StartStory(string storyButton, string firstLocation)
        {
            ToMenu();
            Host.Click("MenuItem_PostCards");
            Host.Click("MenuItem_PostCards");
            Assert.True(WaitFor(storyButton, 2));
            Host.Click(storyButton);
            Assert.True(WaitFor("LocationTitle: \"" + firstLocation + "\"", 30));
            for (float waited = 0; waited < 30 && LocationController.Instance.BackgroundTransition.inTransition; waited += 0.1f)
            {
                Host.Wait(0.1f);
            }
            Assert.False(LocationController.Instance.BackgroundTransition.inTransition);
        }

        /// <summary>Clicks each object in turn, giving each click time to play out.</summary>
        public static void Walk(params string[] names)
        {
            foreach (var name in names)
            {
                Assert.True(Host.Click(name), name);
                Host.Wait(4);
            }
        }

        /// <summary>Opens the map, picks the route's line and confirms it.</summary>
        public static void TakeRoute(string line)
        {
            Walk("MapButton", line, line + "/ConfirmCircle");
        }
    }
}
