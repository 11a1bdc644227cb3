using Core.Objects.Classes;
using Xunit;

namespace Game.Tests
{
    public class PostcardTests
    {
        [Fact]
        public void EachBranchIsReturnedOnceInOrder()
        {
            var postcard = new Postcard(false);
            postcard.AddBranch("first");
            postcard.AddBranch("second");

            var unplayed = postcard.ReturnUnplayedBranches();
            Assert.Equal(new[] { "first", "second" }, unplayed.ConvertAll(b => b.Text));
            Assert.All(unplayed, b => Assert.True(b.WasPlayed));

            postcard.AddBranch("third");
            Assert.Equal(new[] { "third" }, postcard.ReturnUnplayedBranches().ConvertAll(b => b.Text));
            Assert.Empty(postcard.ReturnUnplayedBranches());
        }

        [Fact]
        public void EachNewPostcardTakesTheNextIndex()
        {
            Postcard.CurrentPostcardIndex = -1;
            new Postcard(false);
            Assert.Equal(0, Postcard.CurrentPostcardIndex);
            new Postcard(false);
            Assert.Equal(1, Postcard.CurrentPostcardIndex);
        }
    }
}
