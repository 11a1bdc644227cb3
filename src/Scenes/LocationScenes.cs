/*
 * Builds the zone's scene canvases, one public Build method per scene. Each method makes its
 * object tree through SceneKit's helpers and wires the controllers, views, presenters and
 * navigators to one another. Public members are assigned directly, and the others go through Set
 * with the member's name as a string, so those strings must follow any rename. Where one component
 * reads another's parts, those parts are built first, and sibling order decides what draws on top.
 * Repeated parts come from private helpers, and arrays indexed by enum values are filled in enum
 * order.
 */
using Core.Arch.Enums;
using Core.Control;
using Core.Control.Controllers;
using Core.Extensions.TMProExtensions;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Scenes.SceneKit;

namespace Scenes
{
    /// <summary>
    /// The game's zone: the location with its control buttons, and the screens layered over it
    /// (postcard, newspaper, map, journal, pause) plus the demo end. Roots are saved inactive.
    /// Controllers that hide their own object on closing (postcard, map) sit on their scene's
    /// root, which the scene director shows again.
    /// </summary>
    public static class LocationScenes
    {
        /// <summary>
        /// Builds the location scene on one canvas, with the LocationController on its root. It
        /// holds the layered scenario images with their scrollers and parallax, the control buttons
        /// with their presenter and navigator, the sky transition, and a top-right button.
        /// </summary>
        public static void BuildLocation()
        {
            var canvas = Canvas("LocationCanvas");
            var t = canvas.transform;
            var canvasRect = canvas.GetComponent<RectTransform>();
            var location = canvas.AddComponent<LocationController>();
            location.ArrivedAtMidTransitionTitleEvent = new UnityEvent();
            location.BackgroundTransitionCompleteEvent = new UnityEvent();

            // The four scenario layers (plus clouds), each tinted by ImageColor and scrolled by a
            // MovingScenarioScroller in moving locations; tappables sit in each layer's panel.
            var layers = Ui("Layers", t).transform;
            // NextBackground is the first child of Layers, so it draws beneath every scenario
            // layer; the transition later receives it as the incoming background.
            var next = Image("NextBackground", layers);
            // Clouds are created before Background and so draw behind it.
            location.BackgroundCloudsImage = Layer("BackgroundClouds", layers);
            location.BackgroundImage = Layer("Background", layers);
            location.MidgroundImage = Layer("Midground", layers);
            location.PlayerImage = Layer("PlayerImage", layers);
            location.ForegroundImage = Layer("Foreground", layers);
            location.NextBackgroundImageRT = next.rectTransform;
            location.BackgroundImageRT = location.BackgroundImage.rectTransform;
            location.BackgroundCloudsImageRT = location.BackgroundCloudsImage.rectTransform;
            location.MidgroundImageRT = location.MidgroundImage.rectTransform;
            location.PlayerImageRT = location.PlayerImage.rectTransform;
            location.ForegroundImageRT = location.ForegroundImage.rectTransform;
            // Each tappable panel is a child of its layer image, so it moves with that layer. The
            // panels are listed back to front, matching the layers.
            location.ScenarioPanels = new[]
            {
                Ui("BackgroundTappables", location.BackgroundImage.transform),
                Ui("MidgroundTappables", location.MidgroundImage.transform),
                Ui("PlayerTappables", location.PlayerImage.transform),
                Ui("ForegroundTappables", location.ForegroundImage.transform),
            };
            TutorialPrompt("TapPrompt", t, "TapTappable");
            location.Title = Text<InkTextMeshProUGUI>("LocationTitle", t);

            var scrollers = Ui("Scrollers", t).AddComponent<ScrollersController>();
            // These GetComponent calls find the scrollers that Layer added, which start disabled.
            // The clouds layer has a scroller too but is left out of this list.
            scrollers.Scrollers = new[]
            {
                location.BackgroundImage.GetComponent<MovingScenarioScroller>(),
                location.MidgroundImage.GetComponent<MovingScenarioScroller>(),
                location.PlayerImage.GetComponent<MovingScenarioScroller>(),
                location.ForegroundImage.GetComponent<MovingScenarioScroller>(),
            };
            location.ScrollersController = scrollers;

            var parallax = layers.gameObject.AddComponent<Parallaxing>();
            Set(parallax, "_locationController", location);
            // backgrounds and parallaxScales are paired by index and run back to front. The x
            // factor steps by 5 and the y factor by 2 per layer, so the foreground's (20, 8) is
            // four times the background's (5, 2). The clouds layer is left out.
            parallax.backgrounds = new[] { location.BackgroundImageRT, location.MidgroundImageRT, location.PlayerImageRT, location.ForegroundImageRT };
            parallax.parallaxScales = new[] { new Vector2(5, 2), new Vector2(10, 4), new Vector2(15, 6), new Vector2(20, 8) };
            parallax.Canvas = canvasRect;

            // The control buttons and the navigator: PostcardNavigation finds both by name.
            var controls = Ui("ControlButtons", t);
            // The group made here is later handed to the presenter as its canvasGroup.
            var controlsGroup = Group(controls);
            var view = controls.AddComponent<ControlButtonsView>();
            var presenter = controls.AddComponent<ControlButtonsPresenter>();
            var container = Ui("Container", controls.transform);
            var journal = Button("JournalButton", container.transform, view.OnJournalButtonPressed);
            var map = Button("MapButton", container.transform, view.OnMapButtonPressed);
            var pause = Button("PauseButton", container.transform, view.OnPauseButtonPressed);
            // Top right, in screen pixels as the overlay canvas places them: navigation compares them
            // with the tappables in screen space.
            journal.transform.localPosition = new Vector3(1640, 1000);
            // The three buttons sit on one row, 120 apart: 1640, 1760 and 1880.
            map.transform.localPosition = new Vector3(1760, 1000);
            pause.transform.localPosition = new Vector3(1880, 1000);
            Group(journal.gameObject);
            Set(presenter, "_view", view);
            // The presenter gets the script components added onto the buttons, while the navigator
            // below gets the Button components of those same objects.
            Set(presenter, "_journalButton", journal.gameObject.AddComponent<JournalButtonScript>());
            var mapButton = map.gameObject.AddComponent<MapButtonScript>();
            var compassPin = Image("CompassPin", map.transform, "CompassPin");
            // The pin's rect and its Image belong to the same object and are passed as two
            // separate members.
            Set(mapButton, "_compassPin", compassPin.rectTransform);
            Set(mapButton, "_compassPinImage", compassPin);
            // Half alpha dims the pin while it is disabled and keeps its colours.
            mapButton.pinDisabledColor = new Color(1, 1, 1, 0.5f);
            Set(presenter, "_mapButton", mapButton);
            Set(presenter, "_pauseButton", pause.gameObject.AddComponent<PauseButtonScript>());
            Set(presenter, "canvasGroup", controlsGroup);
            Set(presenter, "_container", container.GetComponent<RectTransform>());

            var navigator = Ui("LocationNavigator", t).AddComponent<LocationNavigation>();
            Set(navigator, "locationController", location);
            Set(navigator, "controlButtonsPresenter", presenter);
            Set(navigator, "journalButton", journal);
            Set(navigator, "mapButton", map);
            Set(navigator, "pauseButton", pause);

            // The sky transition between locations, with the location's title in the sky.
            var transitionGo = Ui("BackgroundTransition", t);
            var black = Image("Black", transitionGo.transform);
            // Black is the transition's first child, and the sky title, built after it, draws over
            // the black.
            black.color = Color.black;
            var title = Text("SkyTitle", transitionGo.transform);
            var transition = transitionGo.AddComponent<BackgroundTransition>();
            location.BackgroundTransition = transition;
            Set(transition, "_blackImage", black);
            Set(transition, "_locationController", location);
            Set(transition, "_parallaxing", parallax);
            // The transition gets every layer rect, the clouds included, whereas parallax was
            // given only the four main layers.
            transition.Background = location.BackgroundImageRT;
            transition.Midground = location.MidgroundImageRT;
            transition.PlayerImage = location.PlayerImageRT;
            transition.Foreground = location.ForegroundImageRT;
            transition.BackgroundClouds = location.BackgroundCloudsImageRT;
            transition.CanvasRect = canvasRect;
            Set(transition, "_nextBackgroundImage", next);
            Set(transition, "_backgroundImage", location.BackgroundImage);
            transition.TransitionStartAudioClip = Placeholders.Clip("transition_start");
            transition.SkyAudioClip = Placeholders.Clip("sky_foley", 4);
            Set(transition, "_title", title);
            Set(transition, "_titleRectTransform", title.rectTransform);
            transition.controlButtonsPresenter = presenter;
            Set(transition, "_locationNavigation", navigator);

            // Made last, the top-right button is the canvas's final child and draws above
            // everything else, the sky transition included.
            Button("TopRightButton", t, location.TopRightButton);
        }

        private static Image Layer(string name, Transform parent)
        {
            var image = Image(name, parent);
            image.gameObject.AddComponent<ImageColor>();
            image.gameObject.AddComponent<MovingScenarioScroller>().enabled = false;
            return image;
        }

        /// <summary>
        /// The postcard: the sketch, the scrolling branch text, the stamp carousel (one stamp
        /// template per StampTypes value), the preview of the selected stamp's text and the
        /// continue button.
        /// </summary>
        public static void BuildPostcard()
        {
            var canvas = Canvas("PostcardCanvas");
            var t = canvas.transform;
            var scenarioFadeGo = Ui("ScenarioFade", t);
            Group(scenarioFadeGo, 0);
            // The scenario fade is the canvas's first child, so it lies under the postcard panel;
            // the controller drives it as ScenarioFadeScript.
            var scenarioFade = scenarioFadeGo.AddComponent<FadeScript>();
            scenarioFade.SmoothSpeed = 5;

            // The controller sits on the scene's root: closing deactivates its own object, and the
            // scene director shows the root again on the next postcard.
            var controller = canvas.AddComponent<PostcardController>();
            var panel = Image("Postcard", t, "Postcard");
            // mainObjectRectTran and postcardPanelRectTransform receive the same rect.
            controller.mainObjectRectTran = panel.rectTransform;
            controller.currentCanvas = canvas.GetComponent<Canvas>();
            controller.postcardPanelRectTransform = panel.rectTransform;
            controller.ScenarioFadeScript = scenarioFade;
            var p = panel.transform;
            // PostcardBackground goes on the panel and is given the panel's own transform as
            // _postcard.
            Set(panel.gameObject.AddComponent<PostcardBackground>(), "_postcard", p);

            // The sketch on the right, swapped through a transition material.
            controller.RightImage = Image("Sketch", p, "spy_Neutral");
            var transition = controller.RightImage.gameObject.AddComponent<PostcardImageTransitionScript>();
            transition.fadeOutTexture = Placeholders.Sprite("SketchFadeOut");
            transition.fadeInTexture = Placeholders.Sprite("SketchFadeIn");
            controller.imageTransition = transition;
            // Read right after the Image is made, this records the starting spy_Neutral sketch as
            // the default drawing sprite.
            controller.defaultPostcardDrawingSprite = controller.RightImage.sprite;

            // The branch text in its scroll view, with fades at either end.
            var scrollGo = Ui("PostcardScrollView", p);
            var scroll = scrollGo.AddComponent<PostcardScrollRect>();
            var viewport = Ui("Viewport", scrollGo.transform);
            scroll.viewport = viewport.GetComponent<RectTransform>();
            var content = Ui("Content", viewport.transform);
            scroll.content = content.GetComponent<RectTransform>();
            var branchText = Text<InkTextMeshProUGUI>("BranchText", content.transform);
            // The Inspector's layout: the content spans the viewport's width from its top, the text the content.
            scroll.viewport.sizeDelta = new Vector2(800, 500);
            // With anchors from (0, 1) to (1, 1) and a pivot of (0.5, 1), the content stretches
            // across the 800-wide viewport, stays pinned to its top edge and grows downward as its
            // height grows.
            scroll.content.anchorMin = new Vector2(0, 1);
            scroll.content.anchorMax = Vector2.one;
            scroll.content.pivot = new Vector2(0.5f, 1);
            branchText.rectTransform.anchorMin = Vector2.zero;
            branchText.rectTransform.anchorMax = Vector2.one;
            // Full anchors with a zero sizeDelta make the text fill the content exactly, so the
            // text's height follows the content's.
            branchText.rectTransform.sizeDelta = Vector2.zero;
            branchText.gameObject.AddComponent<TextReveal>().Speed = 0.1f;
            controller.BranchTextTMP = branchText;
            controller.postcardScrollRect = scroll;
            // The scroll marker lives inside the content, so it moves with the branch text as it
            // scrolls.
            controller.scrollMarkerRect = Ui("ScrollMarker", content.transform).GetComponent<RectTransform>();
            var fader = scrollGo.AddComponent<ScrollFader>();
            fader.TopFade = Image("TopFade", scrollGo.transform, "TopFade");
            fader.BottomFade = Image("BottomFade", scrollGo.transform, "BottomFade");
            fader.ScrollRect = scroll;
            controller.scrollFader = fader;
            controller.scrollDownNotifierImage = Image("ScrollDownNotifier", p, "ScrollDownNotifier");

            var overlayGo = Ui("TextFadeInOverlay", p);
            var overlay = overlayGo.AddComponent<TextFadeInOverlayScript>();
            overlay.myRect = overlayGo.GetComponent<RectTransform>();
            overlay.myImage = overlayGo.AddComponent<RawImage>();
            controller.fadeInOverlay = overlay;

            controller.chosenPanelRect = Ui("ChosenPanel", p).GetComponent<RectTransform>();

            // The stamp carousel: a template per stamp type under its content.
            var carouselGo = Ui("StampCarousel", p);
            // The highlight is created before the viewport, so stamps shown through the viewport
            // draw over it.
            Image("CarouselHighlight", carouselGo.transform, "CarouselHighlight");
            var carousel = carouselGo.AddComponent<StampCarousel>();
            carousel.rectTran = carouselGo.GetComponent<RectTransform>();
            var carouselViewport = Ui("Viewport", carouselGo.transform);
            carousel.viewport = carouselViewport.GetComponent<RectTransform>();
            var stamps = Ui("Stamps", carouselViewport.transform);
            carousel.content = stamps.GetComponent<RectTransform>();
            controller.StampCarouselRect = carouselGo.GetComponent<RectTransform>();
            controller.stampCarousel = carousel;
            TutorialPrompt("StampPrompt", p, "PickStamp");
            // There is one slot per StampTypes value below Count, and slot i holds the stamp for
            // (StampTypes)i, so the enum must run from 0 upward with Count last. Odd indices get
            // isOdd: i = 1 and i = 3 use the 0.3-alpha sheen, while i = 0 and i = 2 use the
            // 0.2-alpha one.
            controller.stampScriptsByType = new StampScript[(int)StampTypes.Count];
            for (var i = 0; i < (int)StampTypes.Count; i++)
            {
                controller.stampScriptsByType[i] = Stamp(((StampTypes)i).ToString(), stamps.transform, i % 2 == 1);
            }
            controller.StampPlaceAudioClip = Placeholders.Clip("stamp_place");

            // The selected stamp's full text, confirmed by its button.
            var previewGo = Ui("StampPreview", p);
            var preview = previewGo.AddComponent<PostcardPreviewTextScript>();
            preview.myTextMesh = Text<InkTextMeshProUGUI>("StampPreviewText", previewGo.transform);
            // The preview shares the controller's fade-in overlay instance rather than having its
            // own.
            preview.fadeInOverlay = overlay;
            preview.myButton = Button("StampPreviewButton", previewGo.transform);
            preview.myButtonRect = preview.myButton.GetComponent<RectTransform>();
            controller.stampPreviewText = preview;

            // A click on continue runs CompletePostcard, and the same button and its object are
            // also handed to the navigator below.
            var continueButton = Button("ContinueButton", p, controller.CompletePostcard);
            controller.ContinueButton = continueButton.gameObject;

            // The stamp that flies onto the card, cloned for each choice.
            // (A template kept active under a hidden holder, as a prefab would be.)
            var templates = Ui("Templates", t);
            templates.SetActive(false);
            var flyingGo = Ui("FlyingStamp", templates.transform);
            var flying = flyingGo.AddComponent<FlyingStampScript>();
            flying.stampFrontImage = Image("StampFront", flyingGo.transform);
            flying.rectTransform = flyingGo.GetComponent<RectTransform>();
            // The flying stamp's Animator sits on the template's root, so every clone carries its
            // own.
            flying.anim = Animator(flyingGo);
            controller.flyingStampResource = flying;

            var navigation = Ui("PostcardNavigator", t).AddComponent<PostcardNavigation>();
            Set(navigation, "stampCarousel", carousel);
            Set(navigation, "postcardController", controller);
            Set(navigation, "continueGO", continueButton.gameObject);
            Set(navigation, "continueButton", continueButton);
            // The carousel and the scroll view get Button components here, which are passed only
            // to the navigator.
            Set(navigation, "stampCarButton", carouselGo.AddComponent<Button>());
            Set(navigation, "scrollViewButton", scrollGo.AddComponent<Button>());
            Set(navigation, "postcardScrollRect", scroll);
            Set(navigation, "content", scroll.content);
            // PostcardNavigation alone moves the selection here.
            NoNavigation(canvas);
        }

        /// <summary>
        /// Builds one carousel stamp for a stamp type. Its image doubles as its button, and it has
        /// a highlight, sounds keyed by the type name and a sheen colour chosen by odd. The stamp
        /// is returned inactive.
        /// </summary>
        private static StampScript Stamp(string type, Transform parent, bool odd)
        {
            var go = Ui("Stamp_" + type, parent);
            var stamp = go.AddComponent<StampScript>();
            stamp.rectTran = go.GetComponent<RectTransform>();
            stamp.stampImage = Image("StampImage", go.transform, "Stamp_" + type);
            stamp.StampImageButton = stamp.stampImage.gameObject.AddComponent<Button>();
            stamp.StampImageRt = stamp.stampImage.rectTransform;
            var highlight = Image("StampHighlight", go.transform, "StampHighlight");
            stamp.StampHighlightImageRt = highlight.rectTransform;
            stamp.StampAudioClip = Placeholders.Clip("stamp_" + type);
            stamp.StampMoveAudioClip = Placeholders.Clip("stamp_move");
            stamp.sheenColorOdd = new Color(1, 1, 1, 0.3f);
            stamp.sheenColorEven = new Color(1, 1, 1, 0.2f);
            stamp.isOdd = odd;
            go.SetActive(false);
            return stamp;
        }

        /// <summary>
        /// Builds the newspaper: the controller on a child of the canvas, the paper image under it,
        /// the text on the paper, and a button on the paper that calls Close. The navigator gets
        /// both the controller and that button.
        /// </summary>
        public static void BuildNewspaper()
        {
            var canvas = Canvas("NewspaperCanvas");
            var controller = Ui("Newspaper", canvas.transform).AddComponent<NewspaperController>();
            controller.paperRectTransform = Image("Paper", controller.transform, "Newspaper").rectTransform;
            // The text is parented to the paper's rect, so it moves with the paper.
            controller.newspaperTextTMP = Text<InkTextMeshProUGUI>("NewspaperText", controller.paperRectTransform);
            var navigation = Ui("NewspaperNavigator", canvas.transform).AddComponent<NewspaperNavigation>();
            Set(navigation, "newspaperController", controller);
            Set(navigation, "newspaperButton", Button("NewspaperButton", controller.paperRectTransform, controller.Close));
        }

        /// <summary>
        /// The map: a scroll view whose content holds the act's map prefab (ActMap{story}{act}),
        /// the note box with the selected route's text and the risk box.
        /// </summary>
        public static void BuildMap()
        {
            var canvas = Canvas("MapCanvas");
            var t = canvas.transform;
            // On the root: closing deactivates the controller's own object.
            var map = canvas.AddComponent<MapController>();
            map.Canvas = canvas.GetComponent<Canvas>();
            map.MapStateChangeEvent = new UnityEvent();

            var rollImage = Image("MapRoll", t, "MapRoll");
            map.mapRollTransitionRect = rollImage.rectTransform;
            var scrollGo = Ui("MapScrollView", rollImage.transform);
            var scroll = scrollGo.AddComponent<MapScrollScript>();
            var viewport = Ui("Viewport", scrollGo.transform);
            scroll.viewport = viewport.GetComponent<RectTransform>();
            var content = Ui("MapContent", viewport.transform);
            scroll.content = content.GetComponent<RectTransform>();
            scroll.enabled = false;
            map.scrollScript = scroll;
            map.viewPortRect = scroll.viewport;
            // _mapContent is the content transform under the viewport, the one the scroll script
            // also moves.
            Set(map, "_mapContent", content.transform);
            // Beside the act map's lines: the prompt to pick a route and the one to confirm it.
            TutorialPrompt("RoutePrompt", viewport.transform, "PickRoute");
            TutorialPrompt("ConfirmPrompt", viewport.transform, "ConfirmRoute");

            var noteBox = Image("NoteBox", rollImage.transform, "NoteBox");
            map.NoteBoxTMP = Text<InkTextMeshProUGUI>("NoteText", noteBox.transform);

            var riskImage = Image("RiskBox", rollImage.transform, "RiskBox");
            var risk = riskImage.gameObject.AddComponent<MapRiskBoxScript>();
            risk.threatLevelIndicator = Image("ThreatLevel", riskImage.transform, "ThreatLevel");
            risk.needleRect = Image("Needle", riskImage.transform, "Needle").rectTransform;
            risk.risksCoinRect = Ui("RiskCoins", riskImage.transform).GetComponent<RectTransform>();
            risk.itemBoxRect = Ui("ItemBox", riskImage.transform).GetComponent<RectTransform>();
            var coin = Image("FlippyCoin", risk.risksCoinRect, "FlippyCoin");
            // FlippyCoinResource is the coin's Animator, kept on a child of the coin container.
            risk.FlippyCoinResource = Animator(coin.gameObject);
            risk.footprintCountText = Text("FootprintCount", risk.itemBoxRect);
            risk.diversionCountText = Text("DiversionCount", risk.itemBoxRect);
            // The three counts share the item box, so they move together with it.
            risk.riskCountText = Text("RiskCount", risk.itemBoxRect);
            risk.FootprintReleaseSound = Placeholders.Clip("footprint_release");
            risk.DiversionReleaseSound = Placeholders.Clip("diversion_release");
            risk.NoDropReleaseSound = Placeholders.Clip("nodrop_release");
            map.riskBox = risk;
            map.audioClipOpen = Placeholders.Clip("map_open");
            map.audioClipClose = Placeholders.Clip("map_close");

            // The scroll buttons are built on the map roll and handed only to the navigator.
            var scrollUp = Button("ScrollUp", rollImage.transform);
            var scrollDown = Button("ScrollDown", rollImage.transform);
            var navigation = Ui("MapNavigator", t).AddComponent<MapNavigation>();
            Set(navigation, "mapController", map);
            Set(navigation, "mapContent", scroll.content);
            Set(navigation, "scrollUp", scrollUp);
            Set(navigation, "scrollDown", scrollDown);
            Set(navigation, "mapScrollScript", scroll);
        }

        /// <summary>
        /// The journal: two columns of content blocks (cloned from one sample per block type), a
        /// foreground copy of both for page turns, the page title and number, the page-turn
        /// buttons and one tab per section.
        /// </summary>
        public static void BuildJournal()
        {
            var canvas = Canvas("JournalCanvas");
            var t = canvas.transform;
            var book = Image("Journal", t, "Journal");
            var view = book.gameObject.AddComponent<JournalView>();
            // The view and the presenter share the book image, and the presenter reaches its view
            // through Set.
            var presenter = book.gameObject.AddComponent<JournalPresenter>();
            var b = book.transform;
            Set(presenter, "_view", view);
            // openingScale is (1, 0.1, 1): full width and a tenth of the height.
            presenter.openingScale = new Vector3(1, 0.1f, 1);

            // Only the main columns' content is named ColumnContent: the achievement item view there
            // becomes the one that stamp clicks reach.
            view.containerLeft = Ui("ColumnContent", Ui("ColumnLeft", b).transform).GetComponent<RectTransform>();
            view.containerRight = Ui("ColumnContent", Ui("ColumnRight", b).transform).GetComponent<RectTransform>();
            view.pageTitleTMP = Text("PageTitle", b);
            view.pageNumTMP = Text("PageNumber", b);
            // TurningPage repeats the two columns, the title and the page number as a foreground
            // layer, and it is hidden a few steps below.
            var foreground = Ui("TurningPage", b).transform;
            view.containerFGLeft = Ui("ColumnLeft", foreground).GetComponent<RectTransform>();
            view.containerFGRight = Ui("ColumnRight", foreground).GetComponent<RectTransform>();
            view.pageTitleTMPFG = Text("PageTitle", foreground);
            view.pageNumTMPFG = Text("PageNumber", foreground);
            view.anim = Animator(book.gameObject);
            foreground.gameObject.SetActive(false);
            // Both turn states are watched at 1f, with the foreground layer passed twice. TurnPrev
            // lists one more method name than TurnNext, and OnPageReady comes last in both.
            AnimationEvents.Watch(view.anim)
                .Add("TurnNext", 1f, foreground.gameObject, foreground.gameObject, new[] { "CloneFromMainToFGLayerAndGenerateBlocksInMain" }, "OnPageReady")
                .Add("TurnPrev", 1f, foreground.gameObject, foreground.gameObject, new[] { "GenerateBlockViewsForCurrentPageTempContainers" }, "CloneFromFGLayerToMainAndClear", "OnPageReady");
            view.multipageZoom = Image("MultipageZoom", b, "MultipageZoom");
            // The zoom image is built but starts disabled.
            view.multipageZoom.enabled = false;
            view.PagePrevButton = PageTurnButton("PagePrev", b);
            view.PageNextButton = PageTurnButton("PageNext", b);

            // There are five tabs, and tab i is named by (JournalDataTypes)i, so the enum's first
            // five values name them.
            var tabs = new JournalTabView[5];
            var tabButtons = new Button[5];
            var topTab = Ui("TopTabPosition", b).transform;
            for (var i = 0; i < tabs.Length; i++)
            {
                var type = (JournalData.JournalDataTypes)i;
                // index copies i because the for loop has a single variable, which a lambda would
                // capture; without the copy, every tab would call OnTabPressed(5) once the loop
                // ends.
                var index = i;
                tabButtons[i] = Button("Tab_" + type, b, () => presenter.OnTabPressed(index));
                tabs[i] = tabButtons[i].gameObject.AddComponent<JournalTabView>();
                tabs[i].topTabPositionTransform = topTab;
                tabs[i].anim = Animator(tabButtons[i].gameObject);
                // Tabs start hidden (the controller's first state) and show or hide by their states.
                tabs[i].anim.Play("TabExitIdle");
                var tab = tabButtons[i].gameObject;
                // Each tab's watcher also gets the book object; the tab's own object appears in
                // one slot for the enter states and in the other slot for the exit states.
                AnimationEvents.Watch(tabs[i].anim, book.gameObject)
                    .Add("TabEnter", 0f, tab, null, null)
                    .Add("TabTopEnter", 0f, tab, null, null)
                    .Add("TabExit", 0f, null, tab, null)
                    .Add("TabTopExit", 0f, null, tab, null)
                    .Add("TabExitIdle", 0f, null, tab, null);
            }
            view.tabViews = tabs;

            // One sample per block type, kept under a hidden holder and cloned into the columns.
            var samples = Ui("BlockSamples", b);
            samples.SetActive(false);
            var types = System.Enum.GetValues(typeof(JournalContentBlockData.JournalContentBlockTypes));
            // The array is sized by the enum's value count and written at (int)type, so the block
            // types must run from 0 without gaps.
            view.BlockViewRefInstancesByType = new JournalContentBlockView[types.Length];
            foreach (JournalContentBlockData.JournalContentBlockTypes type in types)
            {
                view.BlockViewRefInstancesByType[(int)type] = BlockSample(type, samples.transform);
            }

            Button("CloseJournal", b, presenter.Close);

            var navigation = Ui("JournalNavigator", t).AddComponent<JournalNavigation>();
            Set(navigation, "journalView", view);
            for (var i = 0; i < tabs.Length; i++)
            {
                // The navigator's member names are built from i: for i = 2 they are
                // tabView2Button, tabView2RectTf and journalTabView2.
                Set(navigation, "tabView" + i + "Button", tabButtons[i]);
                Set(navigation, "tabView" + i + "RectTf", tabButtons[i].GetComponent<RectTransform>());
                Set(navigation, "journalTabView" + i, tabs[i]);
            }
            Set(navigation, "leftColumnContent", view.containerLeft.gameObject);
            Set(navigation, "rightColumnContent", view.containerRight.gameObject);
            Set(navigation, "pagePrevGO", view.PagePrevButton.gameObject);
            Set(navigation, "pageNextGO", view.PageNextButton.gameObject);
            Set(navigation, "pagePrevButton", view.PagePrevButton.myButton);
            Set(navigation, "pageNextButton", view.PageNextButton.myButton);
        }

        /// <summary>
        /// Builds a page-turn control from a paper fold and an arrow; the arrow carries the Button
        /// that the view and the navigator use.
        /// </summary>
        private static JournalPageTurnButtonView PageTurnButton(string name, Transform parent)
        {
            var go = Ui(name, parent);
            var turn = go.AddComponent<JournalPageTurnButtonView>();
            turn.paperFoldTransform = Image("PaperFold", go.transform, "PaperFold").rectTransform;
            turn.arrowImage = Image("Arrow", go.transform, "Arrow");
            turn.myButton = turn.arrowImage.gameObject.AddComponent<Button>();
            return turn;
        }

        /// <summary>
        /// Builds the sample block for one content type under the hidden holder. A type with no
        /// case in the switch gets only the base block, with its rect, its colours and empty data.
        /// </summary>
        private static JournalContentBlockView BlockSample(JournalContentBlockData.JournalContentBlockTypes type, Transform parent)
        {
            var go = Ui("Block_" + type, parent);
            var block = go.AddComponent<JournalContentBlockView>();
            Set(block, "rectTransform", go.GetComponent<RectTransform>());
            Set(block, "visibleTextColor", Color.black);
            Set(block, "visibleImageColor", Color.white);
            // A serialized field, so in Unity an empty block rather than null.
            block._blockData = new JournalContentBlockData();
            switch (type)
            {
                case JournalContentBlockData.JournalContentBlockTypes.text:
                case JournalContentBlockData.JournalContentBlockTypes.Header:
                    block.textField = Text("Text", go.transform);
                    // Plain text and header blocks are 650 wide and 100 high.
                    block.textField.rectTransform.sizeDelta = new Vector2(650, 100);
                    break;
                case JournalContentBlockData.JournalContentBlockTypes.textWithImageRight:
                case JournalContentBlockData.JournalContentBlockTypes.textWithImageLeft:
                    // The column's width less the image beside the text.
                    block.textField = Text("Text", go.transform);
                    // With 136 taken for the image, the text is 650 - 136 = 514 wide.
                    block.textField.rectTransform.sizeDelta = new Vector2(650 - 136, 100);
                    block.myImage = Image("Image", go.transform);
                    break;
                case JournalContentBlockData.JournalContentBlockTypes.image:
                case JournalContentBlockData.JournalContentBlockTypes.imagePortrait:
                    block.myImage = Image("Image", go.transform);
                    break;
                case JournalContentBlockData.JournalContentBlockTypes.AchievementList:
                    var list = go.AddComponent<JournalAchievementListView>();
                    list.stampImages = new Image[16];
                    // There are sixteen thumbnails, Stamp0 to Stamp15, each with a disabled
                    // button.
                    for (var i = 0; i < list.stampImages.Length; i++)
                    {
                        list.stampImages[i] = Image("Stamp" + i, go.transform, "StampThumb");
                        // Enabled by the list only for earned stamps.
                        var stamp = list.stampImages[i].gameObject.AddComponent<Button>();
                        // slot copies i so that each listener passes its own index; without the
                        // copy, all sixteen would pass 16.
                        var slot = i;
                        stamp.onClick.AddListener(() => list.OnStampClicked(slot));
                        stamp.enabled = false;
                    }
                    var flyIn = Image("StampFlyIn", go.transform).gameObject.AddComponent<JournalAchievementStampThumbFlyIn>();
                    flyIn.mainImage = flyIn.GetComponent<Image>();
                    flyIn.rectTran = flyIn.GetComponent<RectTransform>();
                    var flyInAnimator = Animator(flyIn.gameObject);
                    // The fly-in's state is started and watched at 0.5 with OnReadyForImage before
                    // the object is hidden.
                    flyInAnimator.Play("StampFlyIn");
                    AnimationEvents.Watch(flyInAnimator).Add("StampFlyIn", 0.5f, null, null, null, "OnReadyForImage");
                    flyIn.gameObject.SetActive(false);
                    list.flyInResource = flyIn;
                    list.pageNumberTextField = Text("PageNumber", go.transform);
                    block.achievementListView = list;
                    break;
                case JournalContentBlockData.JournalContentBlockTypes.AchievementItem:
                    var item = go.AddComponent<JournalAchievementItemView>();
                    item.textMesh = Text("StampTitle", go.transform);
                    item.descriptionTextMesh = Text("StampDescription", go.transform);
                    item.mainStampImage = Image("MainStamp", go.transform);
                    // The animated stamp sits in its own holder, and that holder is what the
                    // item's watched state receives.
                    var animStampHolder = Ui("AnimStampHolder", go.transform);
                    item.animStampImage = Image("AnimStamp", animStampHolder.transform);
                    item.anim = Animator(go);
                    AnimationEvents.Watch(item.anim).Add("AchievementStampExitEnter", 1f, animStampHolder, animStampHolder, null, "OnReadyForNext", "OnFinalPlacement");
                    block.achievementItemView = item;
                    break;
            }
            return block;
        }

        /// <summary>
        /// Builds the pause menu: a panel with PauseMenuScript, resume and save-and-quit buttons
        /// with a pink square on each, a debug button and the location name. The navigator sits on
        /// the canvas root.
        /// </summary>
        public static void BuildPause()
        {
            var canvas = Canvas("PauseCanvas");
            var t = canvas.transform;
            var panel = Image("PauseMenu", t, "PauseMenu");
            var pause = panel.gameObject.AddComponent<PauseMenuScript>();
            var resume = Button("ResumeButton", panel.transform, pause.Resume);
            var saveAndQuit = Button("SaveAndQuitButton", panel.transform, pause.SaveAndQuit);
            // Resume at y 60 and Save & Quit at -60 sit 120 apart around the panel's centre, and
            // Debug sits another 120 lower at -180.
            resume.transform.localPosition = new Vector3(0, 60);
            saveAndQuit.transform.localPosition = new Vector3(0, -60);
            // Mouse only, as the page navigation links just Resume and Save & Quit.
            var debug = Button("DebugButton", panel.transform, pause.OpenDebugMenu, "Debug");
            debug.transform.localPosition = new Vector3(0, -180);
            NoNavigation(debug.gameObject);
            // CentrePosition is a child of the canvas, not of the panel.
            Set(pause, "_centrePosition", Ui("CentrePosition", t).GetComponent<RectTransform>());
            // Each pink square is a child of its button, so it moves with that button.
            Set(pause, "_resumePinkSquare", Image("ResumePinkSquare", resume.transform));
            Set(pause, "_saveAndQuitPinkSquare", Image("SaveAndQuitPinkSquare", saveAndQuit.transform));
            Set(pause, "_pauseMenuRectTransform", panel.rectTransform);
            Set(pause, "_locationName", Text<InkTextMeshProUGUI>("LocationName", panel.transform));
            var navigation = canvas.AddComponent<PauseNavigation>();
            Set(navigation, "SAndQButton", saveAndQuit);
            Set(navigation, "ResumeButton", resume);
            Set(navigation, "pauseMenuScript", pause);
        }

        /// <summary>
        /// Builds the demo's end screen: a background and two buttons, each wired to a method of
        /// the DemoController on the canvas root, one to open a page and the other to Leave.
        /// </summary>
        public static void BuildDemoEnd()
        {
            var canvas = Canvas("DemoEndCanvas");
            var demo = canvas.AddComponent<DemoController>();
            Image("DemoEndBackground", canvas.transform, "DemoEndBackground");
            Button("OpenStorePage", canvas.transform, demo.OpenOverTheAlps);
            Button("Leave", canvas.transform, demo.Leave);
        }
    }
}
