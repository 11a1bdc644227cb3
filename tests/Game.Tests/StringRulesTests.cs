/*
 * Checks the string extensions that split a choice text on a single (@Tag) marker, and the gzip
 * pair Compress and DecompressToString.
 */
using Core.Arch.Extensions;
using Core.Arch.Utilities;
using Xunit;

namespace Game.Tests
{
    // The choice-text rules every Ink choice goes through, and the gzip of the save data.
    public class StringRulesTests
    {
        [Theory]
        [InlineData("(@Complete)", "Complete", "")]
        [InlineData("Intro (@Aloof)  text", "Aloof", "text")]
        public void OneTagSplitsIntoTagAndSpokenText(string choice, string tag, string spoken)
        {
            // With one marker the result is the tag and the text after it, trimmed, with any text
            // before the marker dropped: "Intro (@Aloof)  text" gives Aloof and text.
            Assert.Equal(new[] { tag, spoken }, choice.SplitParsedTextFromString());
            Assert.Equal(tag, choice.SplitParsedTextOnly());
        }

        [Theory]
        [InlineData("Take the road")]
        [InlineData("(@A) x (@B) y")]
        [InlineData("(@)")]
        public void NoTagOrSeveralTagsGiveNull(string choice)
        {
            // No marker, two markers or an empty tag all give null from both methods.
            Assert.Null(choice.SplitParsedTextFromString());
            Assert.Null(choice.SplitParsedTextOnly());
        }

        [Fact]
        public void SaveDataSurvivesTheGzipRoundTrip()
        {
            string json = "{\"Location\":\"Chiasso\",\"Text\":\"" + new string('ü', 3000) + "\"}";
            byte[] zipped = json.Compress();
            // The first two bytes must be 1f 8b, the gzip header, and 3000 non-ASCII characters
            // must come back unchanged.
            Assert.Equal(new byte[] { 0x1f, 0x8b }, new[] { zipped[0], zipped[1] });
            Assert.Equal(json, zipped.DecompressToString());
        }
    }
}
