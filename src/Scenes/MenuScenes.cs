/*
 * Builds the settings, credits and cloud-save overlays by hand from SceneKit helpers. Each method
 * makes a canvas, creates its controls, wires listeners to a view or presenter, and then fills the
 * components' private fields through Set. In settings, the controls are created before the
 * navigation links and Set calls that name them. The language menu is built as an inactive
 * template that the settings view instantiates. The credits content is a separate public method,
 * so the same roll can be put under any parent, and local helpers build sliders, toggles, labels
 * and language buttons with fixed defaults.
 */
using System.Collections.Generic;
using Core.Extensions.TMProExtensions;
using Core.Objects.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Scenes.SceneKit;

namespace Scenes
{
    /// <summary>
    /// The menu's overlays on the knolling table: settings, credits and the cloud-save choice.
    /// Roots are saved inactive.
    /// </summary>
    public static class MenuScenes
    {
        /// <summary>
        /// Settings overlay: a dimming image lies behind a background that carries the view, while
        /// the presenter and navigation sit on the canvas root.
        /// </summary>
        public static void BuildSettings()
        {
            var canvas = Canvas("SettingsCanvas");
            var t = canvas.transform;
            var fadeOut = Image("BackgroundFadeOut", t);
            // Half-transparent black, more than twice as opaque as the language menu's 0.2 dimmer.
            fadeOut.color = new Color(0, 0, 0, 0.5f);
            var background = Image("SettingsBackground", t, "SettingsBackground");
            var view = background.gameObject.AddComponent<SettingsMenuView>();
            var presenter = canvas.AddComponent<SettingsMenuPresenter>();
            var navigation = canvas.AddComponent<SettingsNavigation>();

            // The scroll content holds the rows in creation order. The close button is placed on
            // the background outside it, so it does not scroll with them.
            var scrollGo = Ui("SettingsScroll", background.transform);
            var scroll = scrollGo.AddComponent<ScrollRect>();
            var content = Ui("Content", scrollGo.transform);
            scroll.content = content.GetComponent<RectTransform>();
            var scrollbar = Ui("Scrollbar", scrollGo.transform).AddComponent<Scrollbar>();
            var c = content.transform;

            // The title uses the same ink-variable text as Label but under its own object name,
            // SettingsTitle.
            Text<InkVarTextMeshProUGUI>("SettingsTitle", c).InkVariable = "Settings";
            Label("Sound", c);
            var sfx = Slider("SFXVolume", c);
            // The slider's value is discarded and the view's handler is called with no argument.
            // Music, vibration and full screen do the same, while the tutorials toggle passes its
            // bool straight to the view.
            sfx.onValueChanged.AddListener(_ => view.OnVolumeSFXChange());
            Label("Music", c);
            var music = Slider("MusicVolume", c);
            music.onValueChanged.AddListener(_ => view.OnVolumeMusicChange());
            Label("Tutorials", c);
            var tutorials = Toggle("TutorialsToggle", c);
            tutorials.onValueChanged.AddListener(view.OnTutorialsToggleChange);
            // The vibration toggle sits inside its own row object, which the view receives as
            // _vibrationSetting; the other controls sit directly in the content.
            var vibrationRow = Ui("VibrationSetting", c);
            var vibration = Toggle("VibrationToggle", vibrationRow.transform);
            vibration.onValueChanged.AddListener(_ => view.OnVibrationToggle());
            Label("Fullscreen", c);
            var fullScreen = Toggle("FullScreenToggle", c);
            // This is set before the listener is added, so turning the toggle on here triggers no
            // ToggleWindowed call.
            fullScreen.isOn = true;
            fullScreen.onValueChanged.AddListener(_ => view.ToggleWindowed());

            Label("Resolution", c);
            var dropdownGo = Ui("ResolutionDropdown", c);
            dropdownGo.AddComponent<Image>();
            var dropdown = dropdownGo.AddComponent<TMP_Dropdown>();
            // The caption shows the chosen option's text. The template scroll rect below is handed
            // to the view as _resDropdownScrollRect.
            dropdown.captionText = Text("Label", dropdownGo.transform);
            var dropdownScroll = Ui("Template", dropdownGo.transform).AddComponent<ScrollRect>();

            Label("Language", c);
            var language = Button("LanguageButton", c, view.RequestOpenLanguageMenu);
            var achievements = Button("AchievementsButton", c, view.OnAchievements);
            var close = Button("CloseSettings", background.transform, view.OnCloseButtonPressed);
            // The Inspector's explicit navigation, top to bottom: tutorials, SFX, music, (vibration,)
            // language, (achievements,) full screen, resolution; close to the right. The view links
            // music and language itself.
            tutorials.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = sfx, selectOnRight = close };
            sfx.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = tutorials, selectOnDown = music };
            fullScreen.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = language, selectOnDown = dropdown, selectOnRight = close };
            dropdown.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = fullScreen, selectOnRight = close };
            // Each explicit link points one way only: close leads only left to language, and a
            // direction left unset, such as down from the dropdown, leads nowhere.
            close.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = language };

            Set(view, "_scrollRect", scroll);
            Set(view, "_sfxSlider", sfx);
            Set(view, "_musicSlider", music);
            Set(view, "_tutorialToggle", tutorials);
            Set(view, "_vibrationToggle", vibration);
            Set(view, "_fullScreenToggle", fullScreen);
            Set(view, "_resolutionDropdown", dropdown);
            Set(view, "_resDropdownScrollRect", dropdownScroll);
            Set(view, "_vibrationSetting", vibrationRow);
            Set(view, "_closeButton", close);
            Set(view, "_languageButton", language);
            Set(view, "_achievementsButton", achievements);
            view.volumeUpdateNoise = Placeholders.Clip("volume_update");

            // The language menu it instantiates: a template kept under a hidden holder.
            var templates = Ui("Templates", t);
            // Deactivating the holder keeps the template out of view while the template's own
            // active flag stays on, so copies made from it start active.
            templates.SetActive(false);
            view.languageMenuResource = LanguageMenu(templates.transform);

            Set(presenter, "_view", view);
            Set(presenter, "_settingsBackground", background.rectTransform);
            Set(presenter, "BackgroundFadeOut", fadeOut);
            // Music is the control selected first, not the tutorials toggle at the top of the
            // explicit chain.
            presenter.firstSelection = music;

            Set(navigation, "scrollbar", scrollbar);
            // The navigation receives game objects rather than components for these rows; the
            // dropdown is passed as its object dropdownGo.
            Set(navigation, "resolution", dropdownGo);
            Set(navigation, "fullscreen", fullScreen.gameObject);
            Set(navigation, "languages", language.gameObject);
            Set(navigation, "achievements", achievements.gameObject);
            Set(navigation, "cross", close.gameObject);
        }

        /// <summary>
        /// The language list: one button per language of the Language Manager, each confirmed by
        /// a dialog, and a close button.
        /// </summary>
        private static GameObject LanguageMenu(Transform parent)
        {
            // Built under the settings canvas's inactive Templates holder. Its own Canvas and
            // GraphicRaycaster let each copy render and take clicks as a separate canvas.
            var root = Ui("LanguageMenu", parent);
            root.AddComponent<Canvas>();
            root.AddComponent<GraphicRaycaster>();
            var presenter = root.AddComponent<LanguageMenuPresenter>();
            var fadeOut = Image("BackgroundFadeOut", root.transform);
            fadeOut.color = new Color(0, 0, 0, 0.2f);
            var background = Image("LanguageBackground", root.transform, "LanguageBackground");
            var view = background.gameObject.AddComponent<LanguageMenuView>();
            var navigation = background.gameObject.AddComponent<LanguageNavigation>();
            view.CloseButton = Button("CloseLanguages", background.transform, view.OnCloseButtonPressed);
            view.volumeUpdateNoise = Placeholders.Clip("volume_update");

            var scrollGo = Ui("LanguageScroll", background.transform);
            var content = Ui("Content", scrollGo.transform);
            var scrollbar = Ui("Scrollbar", scrollGo.transform).AddComponent<Scrollbar>();
            view.LanguageButtons = new List<LanguageButtonScript>();
            // One button per LanguageNames entry, in array order, so English comes first in the
            // list.
            foreach (var language in LanguageNames)
            {
                view.LanguageButtons.Add(LanguageButton(language.Value, language.Key, content.transform, view));
            }
            // The first button, English, also serves as the view's button resource; this index
            // needs LanguageNames to hold at least one entry.
            Set(view, "_languageButtonResource", view.LanguageButtons[0].gameObject);

            Set(presenter, "_view", view);
            Set(presenter, "_languageBackground", background.rectTransform);
            Set(presenter, "BackgroundFadeOut", fadeOut);
            Set(navigation, "scrollbar", scrollbar);
            Set(navigation, "scrollContent", content);
            Set(navigation, "languageMenuView", view);
            Set(navigation, "closeButton", view.CloseButton);
            return root;
        }

        /// <summary>Each language's button label, in that language; English first.</summary>
        private static readonly (Core.ScriptableObjects.Language Key, string Value)[] LanguageNames =
        {
            (Core.ScriptableObjects.Language.English, "English"),
            (Core.ScriptableObjects.Language.Arabic, "العربية"),
            (Core.ScriptableObjects.Language.ChineseSimp, "简体中文"),
            (Core.ScriptableObjects.Language.ChineseTrad, "繁體中文"),
            (Core.ScriptableObjects.Language.Dutch, "Nederlands"),
            (Core.ScriptableObjects.Language.French, "Français"),
            (Core.ScriptableObjects.Language.FrenchCanadian, "Français (Canada)"),
            (Core.ScriptableObjects.Language.German, "Deutsch"),
            (Core.ScriptableObjects.Language.Italian, "Italiano"),
            (Core.ScriptableObjects.Language.Japanese, "日本語"),
            (Core.ScriptableObjects.Language.Korean, "한국어"),
            (Core.ScriptableObjects.Language.Spanish, "Español"),
            (Core.ScriptableObjects.Language.PortugueseBrazilian, "Português (Brasil)"),
            (Core.ScriptableObjects.Language.Russian, "Русский"),
            (Core.ScriptableObjects.Language.Turkish, "Türkçe"),
        };

        private static LanguageButtonScript LanguageButton(string label, Core.ScriptableObjects.Language language, Transform parent, LanguageMenuView view)
        {
            // The object name comes from the enum value, for example Language_French.
            var go = Ui("Language_" + language, parent);
            go.AddComponent<TextMeshProUGUI>().text = label;
            var button = go.AddComponent<Button>();
            // All buttons call the same handler with no argument; the language each one stands for
            // is kept on its LanguageButtonScript.
            button.onClick.AddListener(view.OnLanguagePressed);
            var script = go.AddComponent<LanguageButtonScript>();
            script.Language = language;
            return script;
        }

        /// <summary>A control's label: the const story's text of that ink variable.</summary>
        private static void Label(string inkVariable, Transform parent)
        {
            // The object name is the variable plus Label: Label("Music", c) makes MusicLabel,
            // which shows the Music variable.
            Text<InkVarTextMeshProUGUI>(inkVariable + "Label", parent).InkVariable = inkVariable;
        }

        private static Slider Slider(string name, Transform parent)
        {
            var go = Ui(name, parent);
            var slider = go.AddComponent<Slider>();
            // The range starts just above zero, not at zero, and the value starts at the maximum,
            // 1.
            slider.minValue = 0.0001f;
            slider.maxValue = 1;
            slider.value = 1;
            return slider;
        }

        private static Toggle Toggle(string name, Transform parent)
        {
            var go = Ui(name, parent);
            var toggle = go.AddComponent<Toggle>();
            // The checkmark image is the graphic the toggle shows or hides with isOn.
            toggle.graphic = Image("Checkmark", go.transform, "Checkmark");
            return toggle;
        }

        public static void BuildCredits()
        {
            // The credits scene is a canvas with the shared roll under it.
            var canvas = Canvas("CreditsCanvas");
            BuildCreditsContent(canvas.transform);
        }

        /// <summary>
        /// The credits roll (scene and end-of-story prefab share it): a fading scroll view whose
        /// blocks come from the credits asset.
        /// </summary>
        public static void BuildCreditsContent(Transform parent)
        {
            var root = Ui("Credits", parent);
            Group(root, 1);
            var fade = root.AddComponent<FadeScript>();
            // These speeds are set here only, so changing them alters every roll built through
            // this method, the scene's and any other caller's alike.
            fade.SmoothSpeed = 5;
            var presenter = root.AddComponent<CreditsMenuPresenter>();
            presenter.crawlSpeed = 40;

            var scrollGo = Ui("CreditsScroll", root.transform);
            var scroll = scrollGo.AddComponent<ScrollRect>();
            var viewport = Ui("Viewport", scrollGo.transform);
            scroll.viewport = viewport.GetComponent<RectTransform>();
            var content = Ui("Content", viewport.transform);
            scroll.content = content.GetComponent<RectTransform>();
            // A normalized position of 1 is the top of a vertical scroll range, so the roll starts
            // at its beginning.
            scroll.verticalNormalizedPosition = 1;
            var spacer = Ui("InitialSpacer", content.transform).AddComponent<LayoutElement>();
            var cross = Button("CloseCredits", root.transform, presenter.Close);

            var template = Ui("CreditBlockTemplate", root.transform);
            // The block template stays inactive under the roll, and the container below keeps it
            // as BlockPrefab. Its optional parts (individual text, spacer and both dividers) start
            // hidden too.
            template.SetActive(false);
            var block = template.AddComponent<CreditBlockScript>();
            block.VarTitleString = Text<InkVarTextMeshProUGUI>("Title", template.transform);
            // TitleString and VarTitleString point to the same ink-variable text object.
            block.TitleString = block.VarTitleString;
            block.IndividualObject = Text("Individual", template.transform).gameObject;
            block.IndividualObject.SetActive(false);
            block.DividerSpacer = Ui("DividerSpacer", template.transform);
            block.DividerSpacer.SetActive(false);
            block.CustomDivider = Image("CustomDivider", template.transform);
            block.CustomDivider.gameObject.SetActive(false);
            block.BasicDivider = Image("BasicDivider", template.transform, "BasicDivider");
            block.BasicDivider.gameObject.SetActive(false);

            var credits = ScriptableObject.CreateInstance<CreditsContainer>();
            credits.name = "Credits";
            credits.BlockPrefab = block;
            // Four blocks, each titled by an ink string from CreditsInkStrings, with one name and
            // a basic divider.
            credits.Blocks = new List<CreditsContainer.CreditBlock>
            {
                Block(CreditsInkStrings.GameDirection, "The director"),
                Block(CreditsInkStrings.Programming, "The programmers"),
                Block(CreditsInkStrings.Art, "The artists"),
                Block(CreditsInkStrings.SoundAndMusic, "The composers"),
            };

            Set(presenter, "_crossButton", cross.gameObject);
            Set(presenter, "_creditsContainer", credits);
            Set(presenter, "_content", content.GetComponent<RectTransform>());
            Set(presenter, "_scrollRect", scroll);
            Set(presenter, "_fadeScript", fade);
            Set(presenter, "_initialSpacer", spacer);
        }

        private static CreditsContainer.CreditBlock Block(string inkTitle, params string[] names)
        {
            // Every block gets the basic divider, and the names are copied into a new list in the
            // order given.
            return new CreditsContainer.CreditBlock
            {
                InkTitle = inkTitle,
                Individuals = new List<string>(names),
                BasicDivider = true,
            };
        }

        public static void BuildCloudSave()
        {
            // Cloud-save dialog: the presenter gets a local and a cloud column of date, device and
            // location texts, plus one button for each choice.
            var canvas = Canvas("CloudSaveCanvas");
            var t = canvas.transform;
            var fadeOut = Image("BackgroundFadeOut", t);
            fadeOut.color = new Color(0, 0, 0, 0.5f);
            var dialogue = Image("DialogueBackground", t, "DialogueBackground");
            var presenter = canvas.AddComponent<CloudSavePresenter>();
            var d = dialogue.transform;

            Set(presenter, "_dialogueBackground", dialogue.rectTransform);
            Set(presenter, "BackgroundFadeOut", fadeOut);
            // GetComponent returns the raycaster already on the canvas root, or null if Canvas
            // added none.
            Set(presenter, "myCanvasRayCaster", canvas.GetComponent<GraphicRaycaster>());
            Set(presenter, "ID", Text("ID", d));
            // The string and location texts are ink texts; the dates, devices and ID are plain
            // text.
            Set(presenter, "_localString", Text<InkTextMeshProUGUI>("LocalString", d));
            Set(presenter, "_localDate", Text("LocalDate", d));
            Set(presenter, "_localSaveDevice", Text("LocalDevice", d));
            Set(presenter, "_localGameLocation", Text<InkTextMeshProUGUI>("LocalLocation", d));
            Set(presenter, "_cloudDate", Text("CloudDate", d));
            Set(presenter, "_cloudSaveDevice", Text("CloudDevice", d));
            Set(presenter, "_cloudGameLocation", Text<InkTextMeshProUGUI>("CloudLocation", d));
            var cloudSave = Button("CloudSaveButton", d);
            Set(presenter, "_cloudSaveButton", cloudSave);
            Set(presenter, "_localSaveButton", Button("LocalSaveButton", d));
            // The cloud-save button is the one selected first when the dialog opens.
            presenter.firstSelection = cloudSave;
        }
    }
}
