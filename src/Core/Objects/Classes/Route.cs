using Core.Objects.Scripts;
using FullSerializer;
using Ink.Runtime;

namespace Core.Objects.Classes
{
    /// <summary>
    /// A way out of a location. InkLink is the location's Name joined with the suffix its Ink
    /// choice carries; the choice and the map line are linked while playing and never saved.
    /// </summary>
    [System.Serializable]
    public class Route
    {
        public string InkLink;
        public RouteData Data = new RouteData();

        [fsIgnore] public Choice RelatedInkChoice;
        [fsIgnore] public LineScript lineScript;

        /// <summary>
        /// Breaks out of the route halfway along the map line; an Ink variable named by
        /// breakOutIfInkVarName, when set, decides instead.
        /// </summary>
        public bool breakOutOfRouteOnMap;
        public string breakOutIfInkVarName;
        public string breakOutIfInkVarContains;
    }
}
