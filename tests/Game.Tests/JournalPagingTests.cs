/*
 * Tests JournalPaging directly against the DataModel's journal data, with no scene loaded.
 * PagingOverStory resets the host and the journal, fills the Story section with blocks of the
 * given heights or page breaks, and points a new JournalPaging at Story. The tests then read the
 * page count, the blocks on each page of the current spread, their positions and the turn flags.
 */
using Core.Arch.Models;
using Core.Objects.Classes;
using UnityEngine;
using Xunit;
using BlockTypes = Core.Objects.Classes.JournalContentBlockData.JournalContentBlockTypes;
using Types = JournalData.JournalDataTypes;

namespace Game.Tests
{
    public class JournalPagingTests
    {
        /// <summary>
        /// A fresh DataModel (its Awake fails without a scene, as Unity logs and carries on) whose
        /// Story section holds blocks of the given heights.
        /// </summary>
        private static JournalPaging PagingOverStory(params object[] blocks)
        {
            Host.Reset();
            var journal = DataModel.Instance.journalData;
            journal.Reset();
            foreach (var block in blocks)
            {
                // A float argument makes a text block of that height and any other argument makes
                // a page break; both are added with calculatedHeight set to true.
                journal.AddContent(block is float height
                    ? new JournalContentBlockData { text = "J", height = height, calculatedHeight = true }
                    : new JournalContentBlockData { blockType = BlockTypes.pageBreak, calculatedHeight = true }, Types.Story);
            }

            var paging = new JournalPaging();
            paging.SetCurrentBlockDataFromDataModel(Types.Story, true);
            return paging;
        }

        [Fact]
        public void BlocksFillAPageUntilTheNextNoLongerFits()
        {
            // Heights 300 and 300 fill page 0, and 100 no longer fits there, so a page holds at
            // least 600 and less than 700. Page 1 then takes 100 and 400 at pageY 0 and -100, each
            // block placed below the previous one by that block's height, on the right-hand page.
            var paging = PagingOverStory(300f, 300f, 100f, 400f);

            Assert.Equal(2, paging.totalPageCount);
            Assert.Equal(2, paging.GetBlocksForCurrentPage(0).Count);
            var right = paging.GetBlocksForCurrentPage(1);
            Assert.Equal(new[] { 0f, -100f }, right.ConvertAll(b => b.pageY));
            Assert.False(right[0].leftPage);
        }

        [Fact]
        public void APageBreakStartsANewPage()
        {
            // The break forces the second 100 onto page 1, although both blocks would fit on one
            // page.
            var paging = PagingOverStory(100f, "break", 100f);

            Assert.Equal(2, paging.totalPageCount);
            Assert.Single(paging.GetBlocksForCurrentPage(0));
        }

        [Fact]
        public void PagesTurnTwoAtATimeWithinTheSection()
        {
            // Each 600 block fills a page alone, giving pages 0 to 2; a turn moves currentPage by
            // two to the spread 2–3, where page 3 is empty and nothing lies beyond.
            var paging = PagingOverStory(600f, 600f, 600f);

            Assert.False(paging.GetPrevAvailable());
            Assert.True(paging.GetNextAvailable());
            paging.NextPage();
            Assert.Equal(2, paging.currentPage);
            Assert.Single(paging.GetBlocksForCurrentPage(0));
            Assert.Empty(paging.GetBlocksForCurrentPage(1));
            Assert.False(paging.GetNextAvailable());
            Assert.True(paging.GetPrevAvailable());
        }

        [Fact]
        public void ASectionOpensOnItsFirstPageUnlessItIsTheOneShown()
        {
            var paging = PagingOverStory(600f, 600f, 600f);
            paging.NextPage();

            // Reloading the section already shown keeps page 2, while loading Diary, a different
            // section, starts it at page 0.
            paging.SetCurrentBlockDataFromDataModel(Types.Story);
            Assert.Equal(2, paging.currentPage);

            for (int i = 0; i < 3; i++)
            {
                DataModel.Instance.journalData.AddContent(new JournalContentBlockData { height = 600f, calculatedHeight = true }, Types.Diary);
            }
            paging.SetCurrentBlockDataFromDataModel(Types.Diary);
            Assert.Equal(0, paging.currentPage);
        }
    }
}
