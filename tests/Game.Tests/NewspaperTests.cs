/*
 * Checks that a new Newspaper counts no strings, counts each AddTo call as one (0, then 2 after
 * two calls), and is not marked played by adding.
 */
using Core.Objects.Classes;
using Xunit;

namespace Game.Tests
{
    public class NewspaperTests
    {
        [Fact]
        public void StringCountCountsEveryLineAdded()
        {
            var newspaper = new Newspaper();
            Assert.Equal(0, newspaper.StringCount());
            newspaper.AddTo("Headline\n");
            newspaper.AddTo("Body\n");
            Assert.Equal(2, newspaper.StringCount());
            Assert.False(newspaper.WasPlayed);
        }
    }
}
