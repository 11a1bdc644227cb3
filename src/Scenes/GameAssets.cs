using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.ScriptableObjects;
using Core.ScriptableObjects.MusicStringMapping;
using Core.ScriptableObjects.Tutorials;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

namespace Scenes
{
    /// <summary>
    /// The ScriptableObject assets: what the Resources folders hold (Language Manager, Data Dump,
    /// the TMP default style sheet) and the assets the main scene's objects reference.
    /// </summary>
    public static class GameAssets
    {
        public const string LanguageManagerPath = "Language Manager";
        public const string DataDumpPath = "Data Dump";
        public const string DefaultStyleSheetPath = "Style Sheets/Default Style Sheet";

        public static SaveManager SaveManager { get; private set; }
        public static TutorialManager TutorialManager { get; private set; }
        public static MusicStingMapping MusicStingMapping { get; private set; }
        public static Map MapA { get; private set; }
        public static Map MapB { get; private set; }

        /// <summary>The styles code asks for by name, in every sheet.</summary>
        private static readonly string[][] Styles =
        {
            new[] { "Journal", "<size=90%>", "</size>" },
            new[] { "Notification", "<size=90%>", "</size>" },
            new[] { "NotificationHeader", "<b>", "</b>" },
            new[] { "Italic", "<i>", "</i>" },
        };

        public static void Register()
        {
            SaveManager = ScriptableObject.CreateInstance<SaveManager>();
            SaveManager.name = "Save Manager";
            for (var i = 0; i < SaveManager.SaveGameSlots.Length; i++)
            {
                SaveManager.SaveGameSlots[i] = ScriptableObject.CreateInstance<SaveGame>();
                SaveManager.SaveGameSlots[i].name = "SaveGame" + i;
            }
            SaveManager.tempSavePrefsOnly = ScriptableObject.CreateInstance<SaveGame>();
            SaveManager.tempSavePrefsOnly.name = "SaveGamePrefsOnly";

            TutorialManager = Tutorials();

            MusicStingMapping = ScriptableObject.CreateInstance<MusicStingMapping>();
            MusicStingMapping.name = "Music Stings";
            // A sting on the stamps of Fischer's postcard at Rivera (ChoiceName is the choice's stitch).
            MusicStingMapping.MusicStings = new List<MusicSting>
            {
                new MusicSting { LocationName = "Rivera", ChoiceName = "fischer", AudioClip = Placeholders.Clip("sting_fischer", 4) }
            };

            MapA = Maps.BuildMapA();
            MapB = Maps.BuildMapB();
            // The foley loop and the music each location names.
            foreach (var location in MapA.Locations.Concat(MapB.Locations))
            {
                Host.RegisterAsset(location.FoleyClipName, () => Placeholders.Clip(location.FoleyClipName, 30));
                Host.RegisterAsset(location.MusicClipName, () => Placeholders.Clip(location.MusicClipName, 90));
            }

            var languages = new List<LanguageData>();
            foreach (Language language in System.Enum.GetValues(typeof(Language)))
            {
                languages.Add(Language(language));
            }

            Host.RegisterAsset(LanguageManagerPath, () =>
            {
                var manager = ScriptableObject.CreateInstance<LanguageManager>();
                manager.name = LanguageManagerPath;
                manager.Languages = languages.ToArray();
                return manager;
            });
            Host.RegisterAsset(DataDumpPath, () =>
            {
                var dump = ScriptableObject.CreateInstance<DataDump>();
                dump.name = DataDumpPath;
                return dump;
            });
            Host.RegisterAsset(DefaultStyleSheetPath, () => StyleSheet("Default Style Sheet"));
        }

        /// <summary>
        /// The tutorial container: one play-once prompt per step of the first journey, each
        /// started by its On event and ended by its Off events. A scene's prompt (a TutorialScript)
        /// names its instance.
        /// </summary>
        private static TutorialManager Tutorials()
        {
            var manager = ScriptableObject.CreateInstance<TutorialManager>();
            manager.name = "Tutorials";
            Tutorial(manager, "TapTappable", 0, GlobalEvent.TappableAvailable, GlobalEvent.SelectTappable);
            Tutorial(manager, "PickStamp", 1, GlobalEvent.SelectStamp, GlobalEvent.ConfirmStamp, GlobalEvent.EndOfPostcard);
            // Off on ChangeRoute, the click on a line, so the confirm prompt can start on SelectRoute.
            Tutorial(manager, "PickRoute", 2, GlobalEvent.MapReady, GlobalEvent.ChangeRoute, GlobalEvent.SelectRoute);
            Tutorial(manager, "ConfirmRoute", 3, GlobalEvent.SelectRoute, GlobalEvent.ConfirmRoute);
            return manager;
        }

        private static void Tutorial(TutorialManager manager, string name, int order, GlobalEvent on, params GlobalEvent[] off)
        {
            var tutorial = ScriptableObject.CreateInstance<TutorialInstance>();
            tutorial.name = name;
            tutorial.Name = name;
            tutorial.Order = order;
            tutorial.SecondsBeforeShowing = 3;
            tutorial.PlaysOnce = true;
            tutorial.OnTriggerEvents.Add(on);
            tutorial.OffTriggerEvents.AddRange(off);
            manager.Tutorials.Add(tutorial);
            AddToGroup(manager.OnEventTriggers, on, tutorial);
            foreach (var globalEvent in off)
            {
                AddToGroup(manager.OffEventTriggers, globalEvent, tutorial);
            }
        }

        /// <summary>One group per event, listing every tutorial the event moves.</summary>
        private static void AddToGroup(List<TutorialEventGroup> groups, GlobalEvent globalEvent, TutorialInstance tutorial)
        {
            var group = groups.Find(g => g.GlobalEvent == globalEvent);
            if (group == null)
            {
                groups.Add(new TutorialEventGroup(globalEvent, tutorial));
            }
            else
            {
                group.Tutorials.Add(tutorial, null);
            }
        }

        /// <summary>The tutorial instance of that name, for a scene's prompt.</summary>
        public static TutorialInstance Tutorial(string name)
        {
            return TutorialManager.Tutorials.Find(t => t.Name == name);
        }

        /// <summary>
        /// One language's data. Until a language has its own translation it plays the English
        /// story files; Arabic has no italics.
        /// </summary>
        private static LanguageData Language(Language language)
        {
            var name = language.ToString();
            var files = language == Core.ScriptableObjects.Language.Arabic ? StoryFiles.Arabic : StoryFiles.English;
            var data = ScriptableObject.CreateInstance<LanguageData>();
            data.name = name;
            data.Language = language;
            data.ArabicSupport = language == Core.ScriptableObjects.Language.Arabic;
            data.NoItalics = data.ArabicSupport;
            data.InkFileA = SceneKit.StoryFile(files.A);
            data.InkFileB = SceneKit.StoryFile(files.B);
            data.InkConstFile = SceneKit.StoryFile(files.Const);
            data.StyleSheet = StyleSheet(name + " Style Sheet");
            data.Fonts = new List<TMP_FontAsset>();
            return data;
        }

        private static TMP_StyleSheet StyleSheet(string name)
        {
            var sheet = ScriptableObject.CreateInstance<TMP_StyleSheet>();
            sheet.name = name;
            foreach (var style in Styles)
            {
                sheet.styles.Add(new TMP_Style(style[0], style[1], style[2]));
            }
            return sheet;
        }

        /// <summary>The master mixer with the groups AudioManager routes its sources through.</summary>
        public static AudioMixer MasterMixer()
        {
            return new AudioMixer("Master", "Master/Music", "Master/Foley", "Master/UIEffect") { name = "Master" };
        }
    }

    /// <summary>The story files of one language, as paths under src/Resources.</summary>
    public class StoryFiles
    {
        public string A, B, Const;

        public static readonly StoryFiles English = new StoryFiles
        {
            A = "Stories/StoryA", B = "Stories/StoryB", Const = "Stories/Const"
        };

        /// <summary>Arabic has no story B of its own and plays the English one.</summary>
        public static readonly StoryFiles Arabic = new StoryFiles
        {
            A = "Stories/StoryA_ar", B = "Stories/StoryB", Const = "Stories/Const_ar"
        };
    }
}
