using System.Collections.Generic;
using Core.Arch.Models;
using Core.Objects.Scripts;

namespace Core.Objects.Classes
{
    /// <summary>
    /// Lays one journal section out into columns of at most COLUMN_HEIGHT and pages through them.
    /// A page is one column; the open journal shows two pages side by side, so currentPage is
    /// always the left page and moves in steps of two.
    /// </summary>
    public class JournalPaging
    {
        private const float COLUMN_HEIGHT = 666f;

        public JournalData.JournalDataTypes currentDataType;
        public int currentPage;
        public int totalPageCount;

        private readonly List<List<JournalContentBlockData>> _pages = new List<List<JournalContentBlockData>>();

        /// <summary>
        /// A different section, or resetPage, opens on the first page; otherwise the page is kept
        /// within the section's pages. A block starts a new page when it would not fit under the
        /// ones before it; a pageBreak block always does.
        /// </summary>
        public void SetCurrentBlockDataFromDataModel(JournalData.JournalDataTypes type, bool resetPage = false)
        {
            if (resetPage || type != currentDataType)
            {
                currentPage = 0;
            }
            currentDataType = type;

            _pages.Clear();
            var page = new List<JournalContentBlockData>();
            float y = 0f;
            foreach (var block in DataModel.Instance.journalData.GetDataByType(type))
            {
                if (!block.calculatedHeight && JournalContentBlockView.BlockViewSamplesByBlockType != null)
                {
                    JournalContentBlockView.SetupBlockDataHeight(block);
                }

                if (page.Count > 0 && (y + block.height > COLUMN_HEIGHT || block.blockType == JournalContentBlockData.JournalContentBlockTypes.pageBreak))
                {
                    _pages.Add(page);
                    page = new List<JournalContentBlockData>();
                    y = 0f;
                }

                block.leftPage = _pages.Count % 2 == 0;
                block.pageY = -y;
                y += block.height;
                page.Add(block);
            }
            if (page.Count > 0)
            {
                _pages.Add(page);
            }

            totalPageCount = _pages.Count;
            if (currentPage >= totalPageCount)
            {
                currentPage = System.Math.Max(0, (totalPageCount - 1) / 2 * 2);
            }
        }

        public void NextPage()
        {
            if (GetNextAvailable())
            {
                currentPage += 2;
            }
        }

        public void PrevPage()
        {
            if (GetPrevAvailable())
            {
                currentPage -= 2;
            }
        }

        public bool GetNextAvailable()
        {
            return currentPage + 2 < totalPageCount;
        }

        public bool GetPrevAvailable()
        {
            return currentPage > 0;
        }

        /// <summary>
        /// Column 0 is the left page, column 1 the right; a page past the end is empty.
        /// </summary>
        public List<JournalContentBlockData> GetBlocksForCurrentPage(int column)
        {
            int index = currentPage + column;
            return index < _pages.Count ? _pages[index] : new List<JournalContentBlockData>();
        }

        /// <summary>
        /// The section's title is the Ink variable named after it, or the section name itself.
        /// </summary>
        public string GetPageTitle()
        {
            return DataModel.Instance.GetInkVar<string>(currentDataType.ToString(), true) ?? currentDataType.ToString();
        }
    }
}
