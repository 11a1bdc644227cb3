/*
 * Builds the Map ScriptableObjects of both stories in code. Each Location is made through a helper
 * that derives its layer, audio and asset names from the location's name, and each Tappable
 * through one that fills defaults. Map gathers the locations and flags the first one of each act.
 * Story A has three locations joined by two routes; story B has two locations, the first with two
 * routes.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Arch.Enums;
using Core.Objects.Classes;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The Map assets of stories A and B, with the locations, tappables and routes the story files
    /// name. A location's asset name is its Addressables key for its layer sprites.
    /// </summary>
    public static class Maps
    {
        public static Map BuildMapA()
        {
            // Location arguments are name, ink variable, story, act, tappables, then any routes;
            // the last location of each map gets no route.
            return Map("MapA",
                Location("Chiasso", "1Chiasso", GameStoryType.A, 1,
                    new[] { Tappable("Wolff", -400, 300), Tappable("Luggage", 300, 250) },
                    Route("ChiassoRivaSanVitale")),
                Location("RivaSanVitale", "2RivaSanVitale", GameStoryType.A, 1,
                    new[] { Tappable("Boatman") },
                    Route("RivaSanVitaleBellinzona")),
                Location("Bellinzona", "3Bellinzona", GameStoryType.A, 1,
                    new[] { Tappable("Guard") }));
        }

        public static Map BuildMapB()
        {
            // Rivera is the only location here with two routes.
            return Map("MapB",
                Location("Rivera", "B1Rivera", GameStoryType.B, 1,
                    new[] { Tappable("Fischer"), Tappable("Dog") },
                    Route("RiveraMonteCeneri"), Route("RiveraSmugglers")),
                Location("MonteCeneri", "B2MonteCeneri", GameStoryType.B, 1,
                    new[] { Tappable("Shepherd") }));
        }

        private static Map Map(string name, params Location[] locations)
        {
            var map = ScriptableObject.CreateInstance<Map>();
            map.name = name;
            // The array is copied into a new list in argument order, which is the order the act
            // grouping below relies on.
            map.Locations = new List<Location>(locations);
            // The first location of each act opens with the act's title card.
            foreach (var act in map.Locations.GroupBy(location => location.ActNumber))
            {
                // GroupBy keeps groups in order of first appearance and items in list order, so
                // First is the earliest-listed location of that act. With every location here in
                // act 1, only Chiasso and Rivera get the flag.
                act.First().TriggerAct = true;
            }
            return map;
        }

        private static Location Location(string name, string inkVarName, GameStoryType story, int act, Tappable[] tappables, params Route[] routes)
        {
            var location = ScriptableObject.CreateInstance<Location>();
            location.name = name;
            location.Name = name;
            location.InkVarName = inkVarName;
            location.Story = story;
            location.ActNumber = act;
            // Four default-constructed backgrounds for every location.
            location.BackgroundImages = new List<Background> { new Background(), new Background(), new Background(), new Background() };
            // Derived names: Chiasso gives Chiasso_Background, Chiasso_Midground, Chiasso_Player,
            // Chiasso_Foreground, Chiasso_foley and Chiasso_music. The two audio suffixes are
            // lower case.
            location.BackgroundName = name + "_Background";
            location.MidgroundName = name + "_Midground";
            location.PlayerImageName = name + "_Player";
            location.ForegroundName = name + "_Foreground";
            location.FoleyClipName = name + "_foley";
            location.MusicClipName = name + "_music";
            location.Tappables = new List<Tappable>(tappables);
            location.Routes = new List<Route>(routes);
            return location;
        }

        /// <summary>
        /// Position defaults to (0, 0) when no coordinates are given, as for Boatman. The prefab
        /// path equals the name and the tap clip is the name plus _tap, so Wolff plays Wolff_tap.
        /// </summary>
        private static Tappable Tappable(string name, float x = 0, float y = 0)
        {
            var tappable = ScriptableObject.CreateInstance<Tappable>();
            tappable.name = name;
            tappable.Name = name;
            tappable.ContentPrefabPath = name;
            tappable.AudioClipName = name + "_tap";
            // Every tappable built here sits on the midground layer.
            tappable.Layer = ScenarioLayer.Midground;
            tappable.PositionX = x;
            tappable.PositionY = y;
            return tappable;
        }

        private static Route Route(string inkLink)
        {
            return new Route { InkLink = inkLink };
        }
    }
}
