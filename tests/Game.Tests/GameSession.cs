using System;
using System.IO;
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
            Host.Reset();
            GameScenes.Register();
            Host.LoadFirstScene(GameScenes.MainScene);
        }

        public static bool Shows(string text) => Host.Describe().Contains(text);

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
    }
}
