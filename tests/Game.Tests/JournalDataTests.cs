/*
 * Tests JournalData on its own, without booting the game: how AddContentAutoDisplayType files text
 * into sections and picks a block type, what Reset keeps, how category names are read, the save
 * and restore pair, and the refresh after a language change.
 */
using Core.Arch.Enums;
using Core.Objects.Classes;
using UnityEngine;
using Xunit;
using BlockTypes = Core.Objects.Classes.JournalContentBlockData.JournalContentBlockTypes;
using Types = JournalData.JournalDataTypes;

namespace Game.Tests
{
    public class JournalDataTests
    {
        [Fact]
        public void SnippetsAreFiledBySectionAndTheLastSectionIsKept()
        {
            var journal = new JournalData();
            journal.AddContentAutoDisplayType("J_A_1", null, Types.Story);
            // With a sprite and an image name, the block becomes textWithImageRight and keeps
            // "boatman" as its image source. Without a sprite, the first block is plain text.
            journal.AddContentAutoDisplayType("J_A_2", Sprite.Create(null, new Rect(), Vector2.zero), Types.Lyrics, "boatman");

            Assert.Equal(BlockTypes.text, Assert.Single(journal.GetDataByType(Types.Story)).blockType);
            var withImage = Assert.Single(journal.GetDataByType(Types.Lyrics));
            Assert.Equal((BlockTypes.textWithImageRight, "boatman"), (withImage.blockType, withImage.imageSrc));
            Assert.True(journal.IsDataEmptyByType(Types.Diary));
            // lastAddedDataType follows the latest add, here Lyrics.
            Assert.Equal(Types.Lyrics, journal.lastAddedDataType);
        }

        [Fact]
        public void ResetLeavesOnlyTheTwoAchievementPages()
        {
            var journal = new JournalData();
            journal.AddContentAutoDisplayType("J_A_1", null, Types.Story);
            journal.Reset();

            Assert.True(journal.IsDataEmptyByType(Types.Story));
            // Reset empties Story yet leaves the Achievements section with four blocks whose texts
            // are 0, 0, 16 and 16, the same four counted after the restore below.
            Assert.Equal(new[] { "0", "0", "16", "16" }, journal.GetDataByType(Types.Achievements).ConvertAll(b => b.text));
        }

        [Fact]
        public void CategoriesAreReadIgnoringCaseAndUnknownOnesGoToStory()
        {
            Assert.Equal(Types.Diary, JournalData.DataTypeFromString("diary"));
            // The lowercase "diary" still maps to Diary, and a name that is not a known section
            // falls back to Story.
            Assert.Equal(Types.Story, JournalData.DataTypeFromString("Recipes"));
        }

        [Fact]
        public void SavedJournalRestoresItsContent()
        {
            var journal = new JournalData();
            journal.AddContentAutoDisplayType("J_A_1", null, Types.Story);
            // A comma-joined id stays a single block with the whole text.
            journal.AddContentAutoDisplayType("J_A_2,J_A_3", null, Types.Diary);
            var content = journal.GetJournalData(GameStoryType.A);
            var extra = journal.GetJournalExtraData();

            var restored = new JournalData();
            // This stale Lyrics block must be gone after the restore, so SetJournalData replaces
            // the sections rather than adding to them.
            restored.AddContentAutoDisplayType("stale", null, Types.Lyrics);
            restored.SetJournalData(content);
            restored.SetJournalExtraData(extra);

            Assert.Equal("J_A_1", Assert.Single(restored.GetDataByType(Types.Story)).text);
            Assert.Equal("J_A_2,J_A_3", Assert.Single(restored.GetDataByType(Types.Diary)).text);
            Assert.True(restored.IsDataEmptyByType(Types.Lyrics));
            Assert.Equal(4, restored.GetDataByType(Types.Achievements).Count);
            // After both restore calls, the last added section is Diary again, not the stale
            // Lyrics.
            Assert.Equal(Types.Diary, restored.lastAddedDataType);
        }

        [Fact]
        public void LanguageChangeMeasuresEveryBlockAgain()
        {
            var journal = new JournalData();
            journal.AddContentAutoDisplayType("J_A_1", null, Types.Story);
            // Marks the block as already measured, so that clearing the flag can only come from
            // RefreshAfterLanguageChange.
            journal.GetDataByType(Types.Story)[0].calculatedHeight = true;

            journal.RefreshAfterLanguageChange();

            Assert.False(journal.GetDataByType(Types.Story)[0].calculatedHeight);
        }
    }
}
