/*
 * Names every scene path, builds the graph of SceneState assets in code and hands Host one builder
 * method per path. Register sets States first and only then registers the builders, so
 * MainSceneBuilder.Build, which reads GameScenes.States, finds the graph in place whenever it
 * runs. StateGraph.Create makes each state through the State helper. That helper lists the state's
 * own scene followed, for overlays, by the scene it sits on. Create then links the states through
 * their Next, Back and Option fields. The same path constants feed both the registrations and the
 * states, so changing one path changes it in both places.
 */
using System.Collections.Generic;
using Core.Arch.Enums;
using Core.Objects.Classes;
using Core.ScriptableObjects;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The build's scene list, prefabs and assets, registered with the engine once per start: what
    /// Unity's build settings, Resources folders and Addressables groups hold.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// The main scene belongs to no SceneState; MainSceneBuilder hands it to the SceneDirector
        /// separately as _mainScene.
        /// </summary>
        public const string MainScene = "Assets/Scenes/Main.unity";

        /// <summary>
        /// Each path below is used twice: as a key in Register and as a scene of one or more states
        /// in StateGraph.Create. Knolling and Location also serve as the base scene of every
        /// overlay in their zone.
        /// </summary>
        public const string SplashScene = "Assets/Scenes/Splash.unity";
        public const string IntroScene = "Assets/Scenes/IntroVideo.unity";
        public const string KnollingScene = "Assets/Scenes/Knolling.unity";
        public const string StorySelectScene = "Assets/Scenes/StorySelect.unity";
        public const string SettingsScene = "Assets/Scenes/Settings.unity";
        public const string CreditsScene = "Assets/Scenes/Credits.unity";
        public const string CloudSaveScene = "Assets/Scenes/CloudSave.unity";
        public const string LocationScene = "Assets/Scenes/Location.unity";
        public const string PostcardScene = "Assets/Scenes/Postcard.unity";
        public const string NewspaperScene = "Assets/Scenes/Newspaper.unity";
        public const string MapScene = "Assets/Scenes/Map.unity";
        public const string JournalScene = "Assets/Scenes/Journal.unity";
        public const string PauseScene = "Assets/Scenes/Pause.unity";
        public const string DemoEndScene = "Assets/Scenes/DemoEnd.unity";

        /// <summary>The SceneState assets of this start, as the SceneDirector's Inspector lists them.</summary>
        public static StateGraph States { get; private set; }

        public static void Register()
        {
            // A fresh graph on each call: calling Register again replaces States with new
            // SceneState instances, and anything already holding the old ones keeps those.
            States = StateGraph.Create();

            // One builder per path; these fifteen calls cover every path constant above, MainScene
            // included.
            Host.RegisterScene(MainScene, MainSceneBuilder.Build);
            Host.RegisterScene(SplashScene, FrontEndScenes.BuildSplash);
            Host.RegisterScene(IntroScene, FrontEndScenes.BuildIntro);
            Host.RegisterScene(KnollingScene, FrontEndScenes.BuildKnolling);
            Host.RegisterScene(StorySelectScene, FrontEndScenes.BuildStorySelect);
            Host.RegisterScene(SettingsScene, MenuScenes.BuildSettings);
            Host.RegisterScene(CreditsScene, MenuScenes.BuildCredits);
            Host.RegisterScene(CloudSaveScene, MenuScenes.BuildCloudSave);
            Host.RegisterScene(LocationScene, LocationScenes.BuildLocation);
            Host.RegisterScene(PostcardScene, LocationScenes.BuildPostcard);
            Host.RegisterScene(NewspaperScene, LocationScenes.BuildNewspaper);
            Host.RegisterScene(MapScene, LocationScenes.BuildMap);
            Host.RegisterScene(JournalScene, LocationScenes.BuildJournal);
            Host.RegisterScene(PauseScene, LocationScenes.BuildPause);
            Host.RegisterScene(DemoEndScene, LocationScenes.BuildDemoEnd);

            GameAssets.Register();
            Prefabs.Register();
        }
    }

    /// <summary>
    /// The SceneState graph: splash → intro → main menu (knolling table) and its overlays, then the
    /// location zone. Zone0 holds the start screens, Zone1 the menu, Zone2 the game.
    /// </summary>
    public class StateGraph
    {
        /// <summary>
        /// One field per state. Each is filled by Create and also listed in All, so a new state has
        /// to be added in all three places.
        /// </summary>
        public SceneState Splash, Intro, Menu, StorySelect, Settings, Credits, CloudSave;
        public SceneState Location, Postcard, Newspaper, Map, Journal, Pause, DemoEnd;

        /// <summary>
        /// Builds a new list on every read, in field order, and MainSceneBuilder passes it to the
        /// SceneDirector as _states. A state left out here is missing from that list even if Create
        /// links it.
        /// </summary>
        public List<SceneState> All => new List<SceneState>
        {
            Splash, Intro, Menu, StorySelect, Settings, Credits, CloudSave,
            Location, Postcard, Newspaper, Map, Journal, Pause, DemoEnd
        };

        public static StateGraph Create()
        {
            var g = new StateGraph
            {
                Splash = State("SplashState", MemoryZone.Zone0, GameScenes.SplashScene),
                Intro = State("IntroState", MemoryZone.Zone0, GameScenes.IntroScene),
                Menu = State("MenuState", MemoryZone.Zone1, GameScenes.KnollingScene),
                StorySelect = State("StorySelectState", MemoryZone.Zone1, GameScenes.StorySelectScene, GameScenes.KnollingScene),
                Settings = State("SettingsState", MemoryZone.Zone1, GameScenes.SettingsScene, GameScenes.KnollingScene),
                Credits = State("CreditsState", MemoryZone.Zone1, GameScenes.CreditsScene, GameScenes.KnollingScene),
                CloudSave = State("CloudSaveState", MemoryZone.Zone1, GameScenes.CloudSaveScene, GameScenes.KnollingScene),
                Location = State("LocationState", MemoryZone.Zone2, GameScenes.LocationScene),
                Postcard = State("PostcardState", MemoryZone.Zone2, GameScenes.PostcardScene, GameScenes.LocationScene),
                Newspaper = State("NewspaperState", MemoryZone.Zone2, GameScenes.NewspaperScene, GameScenes.LocationScene),
                Map = State("MapState", MemoryZone.Zone2, GameScenes.MapScene, GameScenes.LocationScene),
                Journal = State("JournalState", MemoryZone.Zone2, GameScenes.JournalScene, GameScenes.LocationScene),
                Pause = State("PauseState", MemoryZone.Zone2, GameScenes.PauseScene, GameScenes.LocationScene),
                DemoEnd = State("DemoEndState", MemoryZone.Zone2, GameScenes.DemoEndScene),
            };

            // Splash is the only state marked as the start, and the chain splash → intro → menu
            // runs through NextState alone.
            g.Splash.StartState = true;
            g.Splash.NextState = g.Intro;
            g.Intro.NextState = g.Menu;

            // From the menu, Next opens story select and Option1 to Option3 open settings, credits
            // and cloud save. Each of those four returns to Menu through NextState, and story
            // select also through BackState.
            g.Menu.NextState = g.StorySelect;
            g.Menu.Option1State = g.Settings;
            g.Menu.Option2State = g.Credits;
            g.Menu.Option3State = g.CloudSave;
            g.StorySelect.NextState = g.Menu;
            g.StorySelect.BackState = g.Menu;
            g.Settings.NextState = g.Menu;
            g.Credits.NextState = g.Menu;
            g.CloudSave.NextState = g.Menu;

            // Leaving the location by Back lands on the menu. Option4 leads to the demo-end state,
            // which lists only its own scene and no base scene.
            g.Location.BackState = g.Menu;
            g.Location.Option4State = g.DemoEnd;
            // The end credits roll over the last postcard's location; closing them (outside the
            // credits state) takes Option1 back to the menu.
            g.Location.Option1State = g.Menu;
            // The postcard's Option1 also leads to the menu, while its Next, like that of
            // newspaper, map and journal, returns to Location.
            g.Postcard.Option1State = g.Menu;
            g.Postcard.NextState = g.Location;
            g.Newspaper.NextState = g.Location;
            g.Map.NextState = g.Location;
            g.Journal.NextState = g.Location;
            // Pause and demo end exit to the menu rather than back to the location.
            g.Pause.NextState = g.Menu;
            g.DemoEnd.NextState = g.Menu;
            return g;
        }

        /// <summary>
        /// The first path is the state's own scene, and any further one is the scene it overlays:
        /// Settings gets [Settings.unity, Knolling.unity], Splash only [Splash.unity].
        /// </summary>
        private static SceneState State(string name, MemoryZone zone, params string[] scenes)
        {
            // CreateInstance makes an in-memory asset with no file behind it, so it exists only
            // for this run.
            var state = ScriptableObject.CreateInstance<SceneState>();
            state.name = name;
            state.MemoryZone = zone;
            state.Scenes = new List<SceneReference>();
            foreach (var path in scenes)
            {
                // Paths are stored in the order given, which keeps the state's own scene first.
                state.Scenes.Add(new SceneReference { ScenePath = path });
            }
            return state;
        }
    }
}
