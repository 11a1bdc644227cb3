using System.Collections.Generic;
using Core.Arch.Enums;
using Core.Objects.Scripts.VariableScripts;
using UnityEngine;

namespace Core.Objects.Classes
{
    /// <summary>
    /// One place on a map: its layers, sounds, tappables and the routes that leave it. DataModel
    /// runs a copy of the map's asset, so scripts may rewrite the layer names of that copy.
    /// </summary>
    [CreateAssetMenu(fileName = "New Location", menuName = "Location/Location")]
    public class Location : ScriptableObject
    {
        public string Name;
        /// <summary>
        /// The Ink variable that holds the location's display name; saves store it as well.
        /// </summary>
        public string InkVarName;
        public GameStoryType Story;
        public int ActNumber;
        public LocationType type;

        /// <summary>
        /// One entry per ScenarioLayer, in that order: background, midground, player, foreground.
        /// </summary>
        [Header("Layers")]
        public List<Background> BackgroundImages = new List<Background>();
        public string BackgroundName;
        public string MidgroundName;
        public string PlayerImageName;
        public string ForegroundName;
        public float offsetMinYOffset;
        public Color SkyTextColour = Color.white;

        [Header("Audio")]
        public string FoleyClipName;
        public string MusicClipName;

        [Header("Content")]
        public List<Tappable> Tappables = new List<Tappable>();
        public List<Tappable> BackgroundTappables = new List<Tappable>();
        public List<Route> Routes = new List<Route>();
        /// <summary>
        /// Run in order when the location loads; each may swap one layer's image name.
        /// </summary>
        public List<LocationBackgroundVariableScript> VariableScripts = new List<LocationBackgroundVariableScript>();

        [Header("Story")]
        public bool TriggerAct;
        public bool HasInLocationNewspapers;
        public bool AutoTriggerMap;

        public Color GetSkyTextColour()
        {
            return SkyTextColour;
        }

        public void RunOnLoad()
        {
            foreach (var script in VariableScripts)
            {
                script.ResolveScript(this);
            }
        }

        /// <summary>
        /// Null when no route of this location has that link.
        /// </summary>
        public Route GetRouteByInkLink(string inkLink)
        {
            return Routes.Find(route => route != null && route.InkLink == inkLink);
        }
    }
}
