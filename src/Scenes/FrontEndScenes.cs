/*
 * Builds the front-end canvases (splash, intro video, knolling table and story select) from
 * SceneKit helpers, one static Build method per screen. Each method makes a canvas, adds its
 * controller components to it, creates the child images and buttons, and then hands them to the
 * controllers. Button clicks are bound to view or presenter methods when the buttons are made.
 * Private controller fields are filled by name through Set. The knolling and story select
 * presenters read GameAssets.SaveManager, which is assigned only in GameAssets.Register, so
 * Register has to run before these two builders.
 */
using System.Collections.Generic;
using Core.Control.Controllers;
using Core.Extensions.TMProExtensions;
using Core.Objects.Scripts;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Scenes.SceneKit;

namespace Scenes
{
    /// <summary>
    /// The start screens: splash, intro video, the knolling table (main menu) and story select.
    /// Every root is saved inactive: the SceneDirector shows a scene when its state is entered.
    /// </summary>
    public static class FrontEndScenes
    {
        public static void BuildSplash()
        {
            var canvas = Canvas("SplashCanvas");
            Image("SplashBackground", canvas.transform, "SplashBackground").color = Color.black;
            var splash = canvas.AddComponent<SplashController>();

            // The list order is the order of the items. Every item holds for 1.5 seconds, which
            // becomes its SecondsToWaitMidway. The two flags mark the Apple Arcade item and the
            // item shown only on mobile.
            splash.SplashItems = new List<SplashItem>
            {
                SplashItem(canvas.transform, "Splash_Studio", 1.5f),
                SplashItem(canvas.transform, "Splash_AppleArcade", 1.5f, appleArcade: true),
                SplashItem(canvas.transform, "Splash_Publisher", 1.5f),
                SplashItem(canvas.transform, "Splash_MobileOnly", 1.5f, mobileOnly: true),
                SplashItem(canvas.transform, "Splash_Engine", 1.5f),
            };

            // The Apple Arcade artwork by aspect ratio; its item is removed before play.
            var arcade = splash.SplashItems[1].FadeScript.transform;
            // SplashItem puts the FadeScript on the image's own object, so the arcade item's Image
            // is found there. Index 1 is the Apple Arcade entry, so reordering the list above
            // means changing that index too.
            splash.AppleArcadeSplash = arcade.GetComponent<Image>();
            // The reactive image is a child of the arcade image and starts hidden.
            splash.AppleArcadeSplashReactive = Image("AppleArcadeReactive", arcade, "AppleArcadeReactive").gameObject;
            splash.AppleArcadeSplashReactive.SetActive(false);
            // One sprite for each named aspect ratio, for the controller to choose from.
            splash.NinteenPointFiveByNine = Placeholders.Sprite("AppleArcade_19.5x9");
            splash.SixteenByNine = Placeholders.Sprite("AppleArcade_16x9");
            splash.SixteenByTen = Placeholders.Sprite("AppleArcade_16x10");
            splash.FourPointThreeByThree = Placeholders.Sprite("AppleArcade_4.3x3");
            splash.FourByThree = Placeholders.Sprite("AppleArcade_4x3");
        }

        /// <summary>
        /// The image takes the item's name both as its object name and as its sprite name. The
        /// fade's SmoothSpeed is set to 5, the same value as the item's FadeSpeed.
        /// </summary>
        private static SplashItem SplashItem(Transform parent, string name, float hold, bool appleArcade = false, bool mobileOnly = false)
        {
            var image = Image(name, parent, name);
            Group(image.gameObject, 0);
            var fade = image.gameObject.AddComponent<FadeScript>();
            fade.SmoothSpeed = 5;
            return new SplashItem
            {
                IsAppleArcade = appleArcade,
                IsMobileDeviceOnly = mobileOnly,
                FadeScript = fade,
                FadeSpeed = 5,
                SecondsToWaitMidway = hold,
            };
        }

        public static void BuildIntro()
        {
            var canvas = Canvas("IntroCanvas");
            var intro = canvas.AddComponent<IntroVideoController>();

            var videoGo = Ui("IntroVideo", canvas.transform);
            var screen = videoGo.AddComponent<RawImage>();
            var player = videoGo.AddComponent<VideoPlayer>();
            // Turned off so the video does not start when the object wakes.
            player.playOnAwake = false;
            player.clip = Placeholders.Video("IntroVideo", 30);
            // The texture is only named here. The player is never given it as a render target.
            screen.texture = new Texture { name = "IntroVideo" };
            intro.VideoPlayer = player;

            // The black cover the video fades in from and out to.
            var fadeImage = Image("FadeImage", canvas.transform);
            fadeImage.color = Color.black;
            // Keeps the black cover from taking pointer events, which would otherwise stop clicks
            // from reaching the skip button.
            fadeImage.raycastTarget = false;
            Set(intro, "_fadeImage", fadeImage);

            // The fade timing shared with the other screens: the skip waits its SmoothSpeed.
            var fadeGo = Ui("Fade", canvas.transform);
            Group(fadeGo, 0);
            var fade = fadeGo.AddComponent<FadeScript>();
            fade.SmoothSpeed = 2;
            intro.Fade = fade;

            var skip = Button("SkipButton", canvas.transform);
            // The lambda reads intro.VideoPlayer when the button is clicked, so it passes the
            // player assigned above.
            skip.onClick.AddListener(() => intro.VideoComplete(intro.VideoPlayer));
            Set(intro, "skipButton", skip);
            Set(intro, "skipShadowImage", Image("SkipShadow", canvas.transform, "SkipShadow"));
            Set(intro, "skipMainImage", Image("SkipMain", canvas.transform, "SkipMain"));
            Set(intro, "skipText", Text("SkipText", canvas.transform, "Skip"));
        }

        /// <summary>
        /// The view, presenter and navigation components all sit on the canvas. The table buttons
        /// call view methods. The presenter is given every button, animator, clip and image, and
        /// the navigation is given the presenter, the view and the button objects.
        /// </summary>
        public static void BuildKnolling()
        {
            var canvas = Canvas("KnollingCanvas");
            var view = canvas.AddComponent<KnollingView>();
            var presenter = canvas.AddComponent<KnollingPresenter>();
            var navigation = canvas.AddComponent<KnollingNavigation>();
            var t = canvas.transform;

            var background = Button("Background", t, view.OnBackgroundButtonClicked);
            var postcard = Button("MenuItem_PostCards", t, view.OnPostcardClicked);
            var watch = Button("MenuItem_Watch", t, view.OnWatchClicked);
            var matchbox = Button("MenuItem_MatchBox", t, view.OnMatchboxClicked);
            var glasses = Button("MenuItem_Glasses", t, view.OnGlassesClicked);
            // The table's layout, which the EventSystem's automatic navigation follows: postcard and
            // watch above, matchbox and glasses below. The background is not navigated to.
            postcard.transform.localPosition = new Vector3(-300, 150);
            watch.transform.localPosition = new Vector3(300, 150);
            matchbox.transform.localPosition = new Vector3(-300, -150);
            glasses.transform.localPosition = new Vector3(300, -150);
            // Mode None takes the full-screen background out of keyboard and gamepad navigation,
            // so the four items lead only to one another.
            background.navigation = new Navigation { mode = Navigation.Mode.None };

            var menuTextButton = Button("MenuText", t, view.OnMenuTextButtonClicked);
            var menuText0 = Text<InkTextMeshProUGUI>("MenuText0", menuTextButton.transform);
            var menuText1 = Text<InkTextMeshProUGUI>("MenuText1", menuTextButton.transform);
            var reveal0 = menuText0.gameObject.AddComponent<TextReveal>();
            var reveal1 = menuText1.gameObject.AddComponent<TextReveal>();
            // Both lines of menu text reveal at the same speed.
            reveal0.Speed = reveal1.Speed = 0.1f;

            var quit = Button("QuitButton", t, view.OnQuitButtonClicked);
            menuTextButton.transform.localPosition = new Vector3(0, -480);
            quit.transform.localPosition = new Vector3(850, 480);

            var popup = Ui("Popup", t);
            var popupAnimator = Animator(popup);
            var popupPanel = Image("PopupPanel", popup.transform, "PopupPanel");
            var popupClose = Button("PopupCloseButton", popupPanel.transform, view.OnPopupClicked);
            // The panel starts inactive. The "Popup" trigger shows it and the "Popdown" trigger
            // hides it, both on the popup's animator.
            AnimatorStates.ShowOnTrigger(popupAnimator, popupPanel.gameObject, "Popup", "Popdown");

            var loading = Image("LoadingIcon", t, "LoadingIcon");
            loading.gameObject.AddComponent<LoadingIconScript>().RotationsPerMinute = 30;
            var backgroundFadeOut = Image("BackgroundFadeOut", t);
            // Unlike the fade image, this one is left able to catch pointer events.
            backgroundFadeOut.color = Color.white;
            var fadeImage = Image("FadeImage", t);
            fadeImage.raycastTarget = false;

            // Every field is named by a string, so renaming a presenter or navigation field also
            // means changing the matching string here.
            Set(presenter, "_backgroundFadeOut", backgroundFadeOut);
            Set(presenter, "_fadeImage", fadeImage);
            Set(presenter, "_view", view);
            Set(presenter, "_menuText0", menuText0);
            Set(presenter, "_menuText1", menuText1);
            Set(presenter, "_menuTextReveal0", reveal0);
            Set(presenter, "_menuTextReveal1", reveal1);
            Set(presenter, "_postcardButton", postcard);
            Set(presenter, "_watchButton", watch);
            Set(presenter, "_matchboxButton", matchbox);
            Set(presenter, "_glassesButton", glasses);
            Set(presenter, "_menuTextButton", menuTextButton);
            Set(presenter, "_backgroundButton", background);
            Set(presenter, "_quitButton", quit);
            Set(presenter, "_popupCloseButton", popupClose);
            // Each item's animator is added to its own button object, next to the button itself.
            Set(presenter, "_postcardAnimator", Animator(postcard.gameObject));
            Set(presenter, "_watchAnimator", Animator(watch.gameObject));
            Set(presenter, "_matchboxAnimator", Animator(matchbox.gameObject));
            Set(presenter, "_glassesAnimator", Animator(glasses.gameObject));
            Set(presenter, "_popupAnimator", popupAnimator);
            Set(presenter, "_music", Placeholders.Clip("menu_music", 120));
            Set(presenter, "_postcardClip", Placeholders.Clip("menu_postcard"));
            Set(presenter, "_watchClip", Placeholders.Clip("menu_watch"));
            Set(presenter, "_matchboxClip", Placeholders.Clip("menu_matchbox"));
            Set(presenter, "_glassesClip", Placeholders.Clip("menu_glasses"));
            Set(presenter, "_loadingIcon", loading.gameObject);
            // Stays null unless GameAssets.Register has run before this builder.
            presenter.SaveManager = GameAssets.SaveManager;

            Set(navigation, "knollingPresenter", presenter);
            Set(navigation, "knollingView", view);
            Set(navigation, "postcardButton", postcard.gameObject);
            Set(navigation, "watchButton", watch.gameObject);
            Set(navigation, "matchboxButton", matchbox.gameObject);
            Set(navigation, "glassesButton", glasses.gameObject);
            Set(navigation, "popupCloseButton", popupClose.gameObject);
        }

        /// <summary>
        /// The presenter and navigation share the canvas. The story buttons sit inside a panel with
        /// its own animator, and the info popup has a second animator.
        /// </summary>
        public static void BuildStorySelect()
        {
            var canvas = Canvas("StorySelectCanvas");
            var t = canvas.transform;
            var presenter = canvas.AddComponent<StorySelectPresenter>();
            var navigation = canvas.AddComponent<StorySelectNavigation>();
            var panel = Ui("StorySelectPanel", t);
            var panelAnimator = Animator(panel);

            var storyA = Button("StoryA", panel.transform, presenter.StartNewGameA);
            var storyB = Button("StoryB", panel.transform, presenter.StartNewGameB);
            // The third story opens the coming-soon popup and does not start a game.
            var storyC = Button("StoryC", panel.transform, presenter.ComingSoonPopup);
            var info = Button("InfoButton", panel.transform, presenter.ShowPopup);
            var close = Button("CloseStorySelect", panel.transform, presenter.CloseStorySelect);
            // The Inspector's explicit navigation: one row, close, the three stories, info.
            close.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = storyA };
            storyA.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = close, selectOnRight = storyB };
            storyB.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = storyA, selectOnRight = storyC };
            storyC.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = storyB, selectOnRight = info };
            info.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = storyC };

            var popup = Ui("InfoPopup", t);
            var popupAnimator = Animator(popup);
            var popupPanel = Image("InfoPopupPanel", popup.transform, "InfoPopupPanel");
            Text("InfoPopupText", popupPanel.transform, "");
            var closePopup = Button("ClosePopupButton", popupPanel.transform, presenter.HidePopup);
            // The same show and hide triggers as the knolling popup, on this screen's own popup
            // animator.
            AnimatorStates.ShowOnTrigger(popupAnimator, popupPanel.gameObject, "Popup", "Popdown");

            var loading = Image("LoadingIcon", t, "LoadingIcon");
            loading.gameObject.AddComponent<LoadingIconScript>().RotationsPerMinute = 30;
            // Hidden from the start, whereas the knolling screen leaves its loading icon active.
            loading.gameObject.SetActive(false);

            // The list order is story A, story B, story C, info and then close, which differs from
            // the left-to-right order of the navigation row.
            Set(presenter, "_buttons", new List<Button> { storyA, storyB, storyC, info, close });
            Set(presenter, "_loadingIcon", loading.gameObject);
            // The same SaveManager instance the knolling presenter gets.
            Set(presenter, "_saveManager", GameAssets.SaveManager);
            Set(presenter, "Animator", panelAnimator);
            Set(presenter, "PopupAnimator", popupAnimator);
            Set(presenter, "ClosePopupButton", closePopup.gameObject);
            Set(presenter, "CloseStoryButton", close.gameObject);

            // The navigation is given only the first two story buttons, together with the
            // presenter.
            Set(navigation, "_storySelectPresenter", presenter);
            Set(navigation, "_storyAButton", storyA);
            Set(navigation, "_storyBButton", storyB);
        }
    }
}
