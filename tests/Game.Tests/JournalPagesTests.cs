/*
 * Drives story A from Chiasso by clicking named scene objects, and checks the open journal through
 * the text it shows. xUnit builds a new instance for each test, so the constructor boots and
 * starts the story fresh every time. OpenJournalAfterTwoPostcards then plays two postcards so that
 * the Story, Diary and Lyrics sections all hold entries. The tests cover paging forward and back,
 * the section tabs, the achievements pages with their stamp detail animation, a cleared save slot,
 * and the copy of a page made while it turns.
 */
using Core.Objects.Classes;
using Core.Objects.Scripts;
using UnityEngine;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    /// <summary>
    /// The open journal as play drives it in story A: turning pages, the section tabs and the
    /// achievements pages.
    /// </summary>
    public class JournalPagesTests
    {
        public JournalPagesTests()
        {
            Boot();
            StartStory("StoryA", "Chiasso");
        }

        /// <summary>Wolff's postcard (a stamp and a snippet), then the case's (more Story, a Diary and a Lyrics entry).</summary>
        private static void OpenJournalAfterTwoPostcards()
        {
            Walk("Wolff(Clone)", "Stamp_Aloof/StampImage", "ContinueButton", "Luggage(Clone)", "ContinueButton", "JournalButton");
        }

        [Fact]
        public void PageNextShowsTheNextPagesAndPagePrevGoesBack()
        {
            OpenJournalAfterTwoPostcards();
            // Each turn moves the page number on by two, from 33 to 35, because a spread shows a
            // left and a right page.
            Assert.True(Shows("PageNumber: \"33\""));

            Walk("PageNext/Arrow");
            Assert.True(Shows("At the bottom, wrapped in a scarf"));
            Assert.True(Shows("PageNumber: \"35\""));
            // The Wolff entry sits only on the first spread, so its absence shows the spread was
            // replaced rather than added to.
            Assert.False(Shows("A man called Wolff"));

            Walk("PageNext/Arrow");
            Assert.True(Shows("PageTitle: \"Lyrics\""));
            Assert.True(Shows("the boatman sings an old, old song."));

            // Stepping back out of Lyrics lands on page 33, the Story spread that holds Wolff's
            // entry, and not on 35.
            Walk("PagePrev/Arrow");
            Assert.True(Shows("PageTitle: \"Story\""));
            Assert.True(Shows("PageNumber: \"33\""));
            Assert.True(Shows("A man called Wolff watched me at Chiasso."));
        }

        [Fact]
        public void EachTabWithContentOpensItsSectionAndEmptySectionsHaveNone()
        {
            OpenJournalAfterTwoPostcards();
            // Only sections that hold content get a tab, so Tab_Lyrics exists and Tab_Aug_29 does
            // not.
            Assert.True(Shows("Tab_Lyrics: [Image Tab_Lyrics] [Button]"));
            Assert.False(Shows("Tab_Aug_29"));

            Walk("Tab_Diary");
            Assert.True(Shows("PageTitle: \"Diary\""));
            Assert.True(Shows("The coffee at Chiasso station is worse than the war."));

            // The Story tab brings back page 33 after Diary was shown.
            Walk("Tab_Story");
            Assert.True(Shows("PageTitle: \"Story\""));
            Assert.True(Shows("PageNumber: \"33\""));
        }

        [Fact]
        public void AnEarnedStampShowsApartAndClickingItShowsItsTitleAndDescription()
        {
            // Only Wolff's postcard is played here, and one turn from the Achievements tab reaches
            // the page that holds Stamp4 and Stamp5.
            Walk("Wolff(Clone)", "Stamp_Aloof/StampImage", "ContinueButton", "JournalButton", "Tab_Achievements", "PageNext/Arrow");
            // An earned stamp shows its own image and a Button, while the unearned Stamp5 shows
            // the generic thumbnail; the newline right after the image proves it has no Button.
            Assert.True(Shows("Stamp4: [Image MeetWolff] [Button]"));
            Assert.True(Shows("Stamp5: [Image StampThumb]\n"));

            Assert.True(Host.Click("Stamp4"));
            // At 0.5 s only the animated copy is showing; a second later it has given way to
            // MainStamp with its styled title and description.
            Host.Wait(0.5f);
            Assert.True(Shows("AnimStamp: [Image MeetWolff]"));
            Assert.False(Shows("MainStamp"));

            Host.Wait(1);
            Assert.True(Shows("MainStamp: [Image MeetWolff]"));
            Assert.True(Shows("StampTitle: \"<style=\"Journal\">A Grey Coat</style>\""));
            Assert.True(Shows("StampDescription: \"<style=\"Journal\">You met Wolff on the platform.</style>\""));
            Assert.False(Shows("AnimStamp"));

            // After closing and reopening, the journal opens on Story, so the achievements tab is
            // not remembered.
            Walk("CloseJournal", "JournalButton");
            Assert.True(Shows("PageTitle: \"Story\""));
        }

        [Fact]
        public void AnEmptySaveSlotBeforeAnEarnedStampIsPassedOver()
        {
            Walk("Wolff(Clone)", "Stamp_Aloof/StampImage", "ContinueButton");
            // Slot 17 becomes a null entry ahead of the earned stamp; the page must still list
            // Wolff's stamp and its detail, so the null slot is passed over rather than ending the
            // walk.
            AchievementManager.Instance.achievementSaveData[17] = null;

            Walk("JournalButton", "Tab_Achievements", "PageNext/Arrow");

            Assert.True(Shows("Stamp4: [Image MeetWolff] [Button]"));
            Assert.True(Shows("StampTitle: \"<style=\"Journal\">A Grey Coat</style>\""));
        }

        [Fact]
        public void TheTurningPagesStampDetailIsItsOwnAndNotThePageItWasCopiedFrom()
        {
            // The test uses Click and a 0.5 s wait instead of Walk, so the check runs mid-turn
            // while the copied page exists.
            Walk("JournalButton", "Tab_Achievements");
            Assert.True(Host.Click("PageNext/Arrow"));
            Host.Wait(0.5f);

            // The copy is the achievement block whose parent is not ColumnContent; its
            // achievementItemView must be the component on the copy itself, not one still tied to
            // the source page.
            var copy = System.Array.Find(Object.FindObjectsOfType<JournalContentBlockView>(), b => b.transform.parent.name != "ColumnContent"
                && b._blockData.blockType == JournalContentBlockData.JournalContentBlockTypes.AchievementItem);
            Assert.NotNull(copy);
            Assert.Same(copy.GetComponent<JournalAchievementItemView>(), copy.achievementItemView);
        }
    }
}
