/*
 * Drives a booted game through the pause menu's debug entry, with and without the
 * development-build environment variable, and through a postcard answered by gamepad presses
 * alone. xUnit builds a new instance for each test, so Boot runs before each one. Environment
 * variables and Console.Error are shared by the whole process, so the debug test restores both in
 * finally to keep them out of the other tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// The pause menu's debug menu (a development build only) and a postcard played by gamepad.
    /// </summary>
    public class DebugAndGamepadTests
    {
        public DebugAndGamepadTests()
        {
            Boot();
        }

        [Fact]
        public void TheDebugMenuMovesTheStoryToATypedPathInADevelopmentBuild()
        {
            var log = new StringWriter();
            var stderr = Console.Error;
            Environment.SetEnvironmentVariable("GAME_DEVELOPMENT_BUILD", "1");
            Console.SetError(log);
            try
            {
                // Boot ran in the constructor before the variable was set, so the game is
                // restarted only after setting it.
                Restart();
                StartStory("StoryA", "Chiasso");
                Walk("PauseButton", "DebugButton", "GoToInkPath");
                // The prompt text is checked in the captured error stream, and the location is
                // still Chiasso because no path has been entered yet.
                Assert.Contains("Please enter a string", log.ToString());
                Assert.True(Shows("LocationName: \"Chiasso\""));

                Assert.True(Host.Type("InkLink", "RivaSanVitale.intro"));
                Walk("GoToInkPath", "CloseDebug");

                Assert.True(WaitFor("LocationTitle: \"Riva San Vitale\"", 30));
            }
            finally
            {
                Console.SetError(stderr);
                Environment.SetEnvironmentVariable("GAME_DEVELOPMENT_BUILD", null);
            }
        }

        [Fact]
        public void OutsideADevelopmentBuildTheDebugButtonOpensNothing()
        {
            StartStory("StoryA", "Chiasso");
            Walk("PauseButton", "DebugButton");

            Assert.False(Shows("DebugMenu/DebugPanel"));
            Assert.False(Host.Click("GoToInkPath"));
        }

        [Fact]
        public void APostcardIsPlayedWithTheGamepadAlone()
        {
            StartStory("StoryA", "Chiasso");
            Walk("Wolff(Clone)");

            Press("UIVertical+");
            Host.Wait(1);
            Assert.True(Shows("StampPreviewText: \"I offer him a cigarette.\""));
            Press("UISubmit");
            Assert.True(WaitFor("ContinueButton", 10));
            Assert.True(Shows("He laughs, and forgets me at once."));
            Host.Wait(3);
            Press("UIVertical-");
            Press("UISubmit");
            Host.Wait(4);

            Assert.False(Shows("PostcardCanvas"));
            Assert.True(Shows("JournalButton: [Image JournalButton] [Button]"));
        }
    }
}
