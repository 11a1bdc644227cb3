/*
 * Checks map lookups on Map and Location assets built in memory with
 * ScriptableObject.CreateInstance, then drives the map in a running story A. MakeLocation gives a
 * location one route per ink link, in the order given. The scene tests cover a map prefab with no
 * line for the route, reopening the map and picking the same line again, and the halfway event of
 * a route that breaks out of the map.
 */
using System.Linq;
using Core.Arch.Models;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Game.Tests.GameSession;

namespace Game.Tests
{
    public class MapTests
    {
        private static Location MakeLocation(string name, params string[] inkLinks)
        {
            var location = ScriptableObject.CreateInstance<Location>();
            location.Name = name;
            foreach (var link in inkLinks)
            {
                location.Routes.Add(new Route { InkLink = link });
            }
            return location;
        }

        [Fact]
        public void LocationsAreFoundByNameAndByIdFromOne()
        {
            Host.Reset();
            var map = ScriptableObject.CreateInstance<Map>();
            var first = MakeLocation("Chiasso");
            var second = MakeLocation("Lugano");
            map.Locations.Add(first);
            map.Locations.Add(second);

            Assert.Same(second, map.ReturnLocationOfName("Lugano"));
            Assert.Null(map.ReturnLocationOfName("Nowhere"));
            // Ids count from one: id 1 is the first location added, 2 the second, and 3, one past
            // the end, gives null.
            Assert.Same(first, map.ReturnLocationOfId(1));
            Assert.Same(second, map.ReturnLocationOfId(2));
            Assert.Null(map.ReturnLocationOfId(3));
        }

        [Fact]
        public void RoutesAreFoundByInkLink()
        {
            Host.Reset();
            var location = MakeLocation("Lugano", "LuganoByTrain", "LuganoByPolice");

            // Routes[1] is the second link added, and an unknown link gives null.
            Assert.Same(location.Routes[1], location.GetRouteByInkLink("LuganoByPolice"));
            Assert.Null(location.GetRouteByInkLink("LuganoByBoat"));
        }

        [Fact]
        public void WithNoLineForTheRouteOnTheMapTheRouteIsTakenAndTheMapCloses()
        {
            Boot();
            // ActMapA1 is registered as an empty RectTransform, so the map has no Line objects;
            // the route must be taken and the map closed without any line click.
            Host.RegisterPrefab("ActMapA1", () => new GameObject("ActMapA1", typeof(RectTransform)));
            StartStory("StoryA", "Chiasso");

            Walk("MapButton");

            Assert.True(WaitFor("LocationTitle: \"Riva San Vitale\"", 30));
            Assert.False(Shows("MapCanvas"));
        }

        [Fact]
        public void PickingTheLineOfTheLastOpeningAgainShowsItsNoteAndRisks()
        {
            Boot();
            StartStory("StoryA", "Chiasso");

            // The first MapButton after the line closes the map and the second reopens it; picking
            // the same line again must still show its note and a risk count of 2.
            Walk("MapButton", "Line_ChiassoRivaSanVitale", "MapButton", "MapButton", "Line_ChiassoRivaSanVitale");

            Assert.True(Shows("NoteText: \"Take the lakeside road north.\""));
            Assert.True(Shows("RiskCount: \"2\""));
        }

        [Fact]
        public void ABreakOutRouteGetsOneHalfwayEventHoweverOftenTheMapOpens()
        {
            Boot();
            StartStory("StoryA", "Chiasso");
            var route = DataModel.Instance.PotentialRoutes[0];
            // The flag is set before the first opening. After that opening the line has one
            // trigger point, and a 0.25 point is placed ahead of it.
            route.breakOutOfRouteOnMap = true;
            Walk("MapButton");
            var early = new LineScript.EventAndTriggerPoint { triggerPoint = 0.25f, myEvent = new UnityEvent() };
            route.lineScript.eventTriggerPoints = new[] { early, route.lineScript.eventTriggerPoints[0] };

            // Two more MapButton clicks must leave exactly 0.25 and 0.5, so no further halfway
            // event is added on later openings.
            Walk("MapButton", "MapButton");

            Assert.Equal(new[] { 0.25f, 0.5f }, route.lineScript.eventTriggerPoints.Select(p => p.triggerPoint));
        }
    }
}
