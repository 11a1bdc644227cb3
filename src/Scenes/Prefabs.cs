using Core.Extensions.TMProExtensions;
using Core.Objects.Scripts;
using UnityEngine;
using static Scenes.SceneKit;

namespace Scenes
{
    /// <summary>
    /// Prefabs that code instantiates by Addressables key. A prefab is built as saved (active);
    /// the engine keeps it as a template and instantiates copies.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
            Host.RegisterPrefab("ConfirmationDialogueBoxCanvas", () => ConfirmationDialogue("ConfirmationDialogueBoxCanvas", true));
            Host.RegisterPrefab("ConfirmationDialogueBoxSingleChoiceCanvas", () => ConfirmationDialogue("ConfirmationDialogueBoxSingleChoiceCanvas", false));
            Host.RegisterPrefab("CreditsCanvas", CreditsCanvas);
            Host.RegisterPrefab("MessageSystemCanvas", MessageSystemCanvas);
            LocationPrefabs.Register();
        }

        /// <summary>
        /// A dialog box: a title and (for two choices) a content text from Ink variables, OK and
        /// Cancel. Its object names matter: StorySelectNavigation finds the "OK" button by name.
        /// </summary>
        private static GameObject ConfirmationDialogue(string name, bool twoChoices)
        {
            var canvas = Canvas(name, true);
            var t = canvas.transform;
            var fadeOut = Image("BackgroundFadeOut", t);
            fadeOut.color = new Color(0, 0, 0, 0.6f);
            var background = Image("DialogueBackground", t, "DialogueBackground");
            var presenter = canvas.AddComponent<ConfirmationDialoguePresenter>();
            var title = Text<InkVarTextMeshProUGUI>("Title", background.transform);
            var content = Text<InkVarTextMeshProUGUI>("Content", background.transform);
            var ok = Button("OK", background.transform, presenter.OnOKPressed, "OK");
            if (twoChoices)
            {
                Button("Cancel", background.transform, presenter.OnCancelPressed, "Cancel");
            }
            else
            {
                content.gameObject.SetActive(false);
            }

            Set(presenter, "_dialogueBackground", background.rectTransform);
            Set(presenter, "_titleTextBox", title);
            Set(presenter, "_contentTextBox", content);
            Set(presenter, "BackgroundFadeOut", fadeOut);
            presenter.firstSelection = ok;
            return canvas;
        }

        /// <summary>
        /// The notification window: its view hides the whole canvas on waking, and the presenter
        /// shows it for each message.
        /// </summary>
        private static GameObject MessageSystemCanvas()
        {
            var canvas = Canvas("MessageSystemCanvas", true);
            var t = canvas.transform;
            var overlay = Image("Overlay", t, "Overlay");
            overlay.color = new Color(0, 0, 0, 0.4f);
            var message = Ui("Message", t);
            var window = Image("WindowContainer", message.transform, "MessageBackground");
            var view = message.AddComponent<MessageView>();
            var presenter = message.AddComponent<MessagePresenter>();
            Set(view, "_infoText", Text("InfoText", window.transform));
            Set(view, "_button", Button("MessageButton", window.transform));
            Set(view, "_overlay", overlay);
            Set(view, "_medalImage", Image("MedalImage", window.transform));
            Set(view, "_snapParticles", Image("SnapParticles", window.transform, "SnapParticles"));
            Set(view, "_windowContainer", window.rectTransform);
            Set(view, "_stubEnd", Ui("StubEnd", window.transform).GetComponent<RectTransform>());
            Set(view, "_backgroundSprite", window.sprite);
            Set(view, "_backgroundBrokenSprite", Placeholders.Sprite("MessageBackgroundBroken"));
            Set(presenter, "_view", view);
            Set(presenter, "_defaultClickAudio", Placeholders.Clip("message_click"));
            Set(presenter, "_defaultOpenAudio", Placeholders.Clip("message_open"));
            Set(presenter, "_defaultCloseAudio", Placeholders.Clip("message_close"));
            Set(presenter, "_defaultDebugSprite", Placeholders.Sprite("MessageDebug"));
            return canvas;
        }

        /// <summary>The credits roll at the end of a story.</summary>
        private static GameObject CreditsCanvas()
        {
            var canvas = Canvas("CreditsCanvas", true);
            MenuScenes.BuildCreditsContent(canvas.transform);
            return canvas;
        }
    }
}
