/*
 * Tests the branch bookkeeping of Postcard and its static index counter directly, then the
 * postcard scroll view in a running story. Because the counter is static,
 * EachNewPostcardTakesTheNextIndex sets it before counting. The scroll test sets content sizes by
 * hand to see where a drag released near the end settles as the text grows.
 */
using Core.Control.Controllers;
using Core.Objects.Classes;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.GameSession;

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

            // Returning branches marks them played, so a later call gives only branches added
            // since: "third" once, then nothing.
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
            // The counter starts at -1 so the first constructor leaves 0; postcards built
            // elsewhere would otherwise shift it.
            Postcard.CurrentPostcardIndex = -1;
            new Postcard(false);
            Assert.Equal(0, Postcard.CurrentPostcardIndex);
            new Postcard(false);
            Assert.Equal(1, Postcard.CurrentPostcardIndex);
        }

        [Fact]
        public void ADragLetGoNearTheEndScrollsToTheEndAsTheTextGrows()
        {
            Boot();
            StartStory("StoryA", "Chiasso");
            Walk("Wolff(Clone)");
            var scroll = PostcardController.Instance.postcardScrollRect;

            // Content 1000 high is scrolled to 450, near its end. It then grows to 1200, and two
            // seconds later its position is 700, 200 further down, so it follows the end.
            scroll.content.sizeDelta = 1000 * Vector2.up;
            scroll.content.anchoredPosition = 450 * Vector2.up;
            scroll.OnEndDrag(new PointerEventData(EventSystem.current));
            Host.Wait(0.1f);
            scroll.content.sizeDelta = 1200 * Vector2.up;
            Host.Wait(2);

            Assert.Equal(700, scroll.content.anchoredPosition.y, 0.1f);
        }
    }
}
