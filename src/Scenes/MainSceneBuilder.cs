using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Arch.Utilities;
using Core.Control.Controllers;
using Core.Control.Directors;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using Core.ScriptableObjects;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static Scenes.SceneKit;

namespace Scenes
{
    /// <summary>
    /// The main scene (scene 0): the directors, managers, data model, input and event system. It
    /// stays loaded and is never hidden.
    /// </summary>
    public static class MainSceneBuilder
    {
        public static void Build()
        {
            var states = GameScenes.States;
            var roots = new List<GameObject>();

            GameObject Root(string name)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                roots.Add(go);
                return go;
            }

            // Input: the Unity event system with Rewired's input module, and Rewired's input manager
            // with the project's actions.
            var eventSystemGo = Root("EventSystem");
            eventSystemGo.AddComponent<EventSystem>();
            eventSystemGo.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();

            var rewiredGo = Root("Rewired Input Manager");
            var inputManager = rewiredGo.AddComponent<Rewired.InputManager>();
            inputManager.actionNames = new List<string> { "UIHorizontal", "UIVertical", "UISubmit" };

            // Singletons that others reach through Instance while waking.
            Root("GlobalEvents").AddComponent<GlobalEvents>();
            Root("AsyncUtil").AddComponent<AsyncUtil>();
            Root("NavigationMain").AddComponent<NavigationMain>();

            // Camera: Camera.main is read by the splash screen. (After the singletons: its blur
            // controller reaches GlobalEvents while waking.)
            var cameraGo = Root("Main Camera");
            cameraGo.tag = "MainCamera";
            var camera = cameraGo.AddComponent<Camera>();
            // The blur image effects over the location, driven by the blur controller.
            var superBlur = cameraGo.AddComponent<SuperBlur.SuperBlur>();
            superBlur.enabled = false;
            var superBlurFast = cameraGo.AddComponent<SuperBlur.SuperBlurFast>();
            superBlurFast.enabled = false;
            var blur = cameraGo.AddComponent<BlurController>();
            Set(blur, "_tweenDuration", 0.5f);
            Set(blur, "_superBlur", superBlur);
            Set(blur, "_superBlurFast", superBlurFast);

            // Audio: the mixer's names, then the manager with its sources.
            Root("MixerVariables").AddComponent<MixerVariables>();
            var audioGo = Root("AudioManager");
            var audioManager = audioGo.AddComponent<AudioManager>();
            Set(audioManager, "masterAudioMixer", GameAssets.MasterMixer());
            Set(audioManager, "musicAudioSource", audioGo.AddComponent<AudioSource>());
            Set(audioManager, "folioAudioSource", audioGo.AddComponent<AudioSource>());
            Set(audioManager, "uiEffectAudioSource", audioGo.AddComponent<AudioSource>());

            // Data model: language detection, story, maps.
            var dataModelGo = Root("DataModel");
            var languageDetect = dataModelGo.AddComponent<LanguageDetect>();
            var dataModel = dataModelGo.AddComponent<DataModel>();
            Set(dataModel, "_languageDetect", languageDetect);
            Set(dataModel, "_mapA", GameAssets.MapA);
            Set(dataModel, "_mapB", GameAssets.MapB);
            dataModel.OnLanguageChange = new UnityEvent();
            dataModel.MapStateChangeEvent = new UnityEvent();

            // Main director with its data managers, audio helpers and the debug menu.
            var mainDirectorGo = Root("MainDirector");
            var musicSting = mainDirectorGo.AddComponent<MusicStingPlaying>();
            Set(musicSting, "_mapping", GameAssets.MusicStingMapping);
            var locationAudio = mainDirectorGo.AddComponent<LocationAudio>();
            var mainDirector = mainDirectorGo.AddComponent<MainDirector>();
            mainDirector.SaveManager = GameAssets.SaveManager;
            mainDirector.TutorialManager = GameAssets.TutorialManager;
            Set(mainDirector, "_musicStingPlaying", musicSting);
            Set(mainDirector, "_locationAudio", locationAudio);
            mainDirector.DebugMenu = BuildDebugMenu(mainDirectorGo.transform);

            // Steam, save files and achievements.
            var steamGo = Root("SteamworksManager");
            var steam = steamGo.AddComponent<SteamworksManager>();
            var saveFileGo = Root("SaveFileManager");
            Set(saveFileGo.AddComponent<SaveFileManager>(), "_steamworksManager", steam);
            var achievementGo = Root("AchievementManager");
            Set(achievementGo.AddComponent<AchievementManager>(), "_steamworksManager", steam);

            // Gamepad helpers: the selection highlighter and the cursor hider.
            var highlighterCanvas = Root("HighlighterCanvas");
            highlighterCanvas.AddComponent<Canvas>();
            var highlighterImage = Image("Highlighter", highlighterCanvas.transform, "Highlighter");
            highlighterImage.raycastTarget = false;
            Set(highlighterImage.gameObject.AddComponent<Highlighter>(), "_camera", camera);
            Root("CursorHide").AddComponent<CursorHide>();

            // Scene director last: its Awake starts loading the start zone.
            var sceneDirectorGo = Root("SceneDirector");
            var sceneDirector = sceneDirectorGo.AddComponent<SceneDirector>();
            Set(sceneDirector, "_states", states.All);
            Set(sceneDirector, "_mainScene", new SceneReference { ScenePath = GameScenes.MainScene });
            Set(sceneDirector, "_postcardState", states.Postcard);
            Set(sceneDirector, "_locationState", states.Location);
            Set(sceneDirector, "_newspaperScene", states.Newspaper);
            Set(sceneDirector, "_journalState", states.Journal);
            Set(sceneDirector, "_mapState", states.Map);
            Set(sceneDirector, "_pauseState", states.Pause);

            // Saved active, in this order: the order the objects wake in.
            foreach (var root in roots)
            {
                root.SetActive(true);
            }
        }

        /// <summary>
        /// The debug menu: shown by scaling it to one (MainDirector.OpenDebugMenu), with a field for
        /// an ink path and its buttons.
        /// </summary>
        private static GameObject BuildDebugMenu(Transform parent)
        {
            var menu = Ui("DebugMenu", parent);
            menu.AddComponent<Canvas>();
            menu.AddComponent<GraphicRaycaster>();
            menu.transform.localScale = Vector3.zero;
            var panel = Ui("DebugPanel", menu.transform);
            var debug = panel.AddComponent<DebugController>();
            debug.DebugCanvas = Ui("DebugCanvas", panel.transform);
            var inputGo = Ui("InkLink", panel.transform);
            debug.InkLink = inputGo.AddComponent<TMP_InputField>();
            Button("GoToInkPath", panel.transform, debug.GoToInkVar, "Go");
            Button("AlignLeft", panel.transform, debug.AlignLeft, "<");
            Button("AlignRight", panel.transform, debug.AlignRight, ">");
            Button("CloseDebug", panel.transform, debug.Close, "X");
            // Mouse only: the gamepad's navigation never lands on the hidden menu.
            NoNavigation(panel);
            return menu;
        }
    }
}
