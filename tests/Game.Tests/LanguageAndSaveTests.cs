/*
 * Sets the process-wide environment variables for the system language and Steam Cloud, then drives
 * the game through the menu. The field initialisers capture both values when the instance is
 * built, and Dispose writes them back, so each xUnit test instance leaves the process as it found
 * it. The tests cover the language list under a German system language, a save resumed from local
 * files alone, and clearing a save chosen from the local copy.
 */
using System;
using System.IO;
using Core.Arch.Enums;
using Core.Control.Directors;
using Core.ScriptableObjects;
using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// Every detected language and saves without Steam Cloud, as play drives them. The settings
    /// are process-wide environment variables, restored after each test.
    /// </summary>
    public class LanguageAndSaveTests : IDisposable
    {
        /// <summary>
        /// If the variable was unset this holds null, and SetEnvironmentVariable with null in
        /// Dispose removes the variable again.
        /// </summary>
        private readonly string _systemLanguage = Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE");
        private readonly string _steamCloud = Environment.GetEnvironmentVariable("GAME_STEAM_CLOUD");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", _systemLanguage);
            Environment.SetEnvironmentVariable("GAME_STEAM_CLOUD", _steamCloud);
        }

        [Fact]
        public void AGermanSystemLanguageListsEveryLanguageAndStartsAGame()
        {
            Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", "German");
            Boot();
            ToMenu();
            Host.Click("MenuItem_Glasses");
            Host.Click("MenuItem_Glasses");
            Assert.True(WaitFor("CloseSettings", 3));
            Host.Click("LanguageButton");

            // German is the detected language, so its entry reads Deutsch. The loop then requires
            // a text entry for every Language value, so a value added without a menu entry fails
            // here.
            Assert.True(WaitFor("Content/Language_German: \"Deutsch\" [Button]", 2));
            foreach (Language language in Enum.GetValues(typeof(Language)))
            {
                Assert.True(Shows("Content/Language_" + language + ": \""), language.ToString());
            }

            Walk("CloseLanguages", "CloseSettings", "MenuItem_PostCards", "MenuItem_PostCards", "StoryA");
            Assert.True(WaitFor("LocationTitle: \"Chiasso\"", 30));
            Assert.True(WaitFor("Wolff(Clone)", 30));
        }

        [Fact]
        public void WithoutSteamCloudASavedGameContinuesFromTheLocalFiles()
        {
            // With the value 0, saving must write both .dat files under persistentDataPath and
            // create no steam-cloud folder.
            Environment.SetEnvironmentVariable("GAME_STEAM_CLOUD", "0");
            Boot();
            StartStory("StoryA", "Chiasso");
            Walk("PauseButton", "SaveAndQuitButton");
            Assert.True(WaitFor("MenuItem_Watch", 10));

            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "OtaGameSaveData.dat")));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "OtaInkSaveDataA.dat")));
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "steam-cloud")));
            // Only the local files hold the save on the next run.
            File.Delete(Path.Combine(Application.persistentDataPath, "playerprefs.json"));
            // After the restart the Watch item resumes the game, which must come back at Chiasso
            // with Wolff present and without KnollingCanvas showing.
            Restart();
            ToMenu();
            Host.Click("MenuItem_Watch");
            Host.Click("MenuItem_Watch");

            Assert.True(WaitFor("LocationTitle: \"Chiasso\"", 30));
            Assert.True(WaitFor("Wolff(Clone)", 30));
            Assert.False(Shows("KnollingCanvas"));
        }

        [Fact]
        public void DeletingASaveChosenFromTheLocalCopyLeavesNoSave()
        {
            Boot();
            StartStory("StoryA", "Chiasso");
            var saves = MainDirector.Instance.SaveManager;
            // The save is read from the local copy and chosen with true before ClearSave, so the
            // clear must also reach a save that arrived this way; afterwards no story A save may
            // remain.
            saves.GetLocalSave();
            saves.ChooseSaveGame(true);

            saves.ClearSave();

            Assert.False(saves.IsThereASaveGame(GameStoryType.A));
        }
    }
}
