/*
 * Registers with Host, by key, the builders and asset factories for the zone's prefabs and art.
 * Register is the single entry point, and each builder makes a new object tree from SceneKit's Ui,
 * Image and Text helpers. Per-map helpers walk GameAssets.MapA and MapB, so the keys for tappable
 * contents, location layer sprites and act maps follow the map data. Each builder fills its
 * components' references by hand, so where one part reads another, as in the field report, the
 * order of steps matters. No builder keeps state between builds.
 */
using Core.Control.Controllers;
using Core.Objects.Scripts;
using UnityEngine;
using UnityEngine.UI;
using static Scenes.SceneKit;

namespace Scenes
{
    /// <summary>
    /// Prefabs and art of the game's zone that code loads by Addressables key: the tappable
    /// container, each map's tappable contents and each location's layer sprites.
    /// </summary>
    public static class LocationPrefabs
    {
        public static void Register()
        {
            // The method group is passed, not its result, so no container exists until the builder
            // runs, and each run makes a new one with its TappableScript.
            Host.RegisterPrefab("TappableContainer", TappableContainer);
            // The story letter becomes a path segment: map A's tappables are keyed under
            // Assets/Prefabs/Tappable/A/ and map B's under Assets/Prefabs/Tappable/B/.
            RegisterTappableContents("A", GameAssets.MapA);
            RegisterTappableContents("B", GameAssets.MapB);
            RegisterLocationSprites(GameAssets.MapA);
            RegisterLocationSprites(GameAssets.MapB);
            // Act map keys carry the story letter and the act number, and only act 1 of each map
            // is registered here.
            RegisterActMap("ActMapA1", GameAssets.MapA);
            RegisterActMap("ActMapB1", GameAssets.MapB);
            Host.RegisterPrefab("FieldReportCanvas", FieldReportCanvas);
            Host.RegisterPrefab("ActTitleCanvas", ActTitleCanvas);
            // The lambda passes its key on, so the built object's name and its sprite key both
            // equal the registered key.
            Host.RegisterPrefab("PostcardBackgroundA", () => PostcardBackground("PostcardBackgroundA"));
            Host.RegisterPrefab("PostcardBackgroundB", () => PostcardBackground("PostcardBackgroundB"));
        }

        /// <summary>The card's artwork of a story, put behind the postcard's contents.</summary>
        private static GameObject PostcardBackground(string key)
        {
            // The RectTransform is given at creation so the object can sit in a UI hierarchy.
            var go = new GameObject(key, typeof(RectTransform));
            go.AddComponent<Image>().sprite = Placeholders.Sprite(key);
            return go;
        }

        /// <summary>The act's title card; the controller destroys its own (root) object.</summary>
        private static GameObject ActTitleCanvas()
        {
            var canvas = new GameObject("ActTitleCanvas", typeof(RectTransform));
            // No GraphicRaycaster is added here, unlike on the field report canvas, so graphics on
            // this canvas get no pointer raycasts.
            canvas.AddComponent<Canvas>();
            var controller = canvas.AddComponent<ActTitleController>();
            // The background is built first, so the title, as a later sibling, draws over it.
            Image("ActTitleBackground", canvas.transform, "ActTitleBackground");
            controller.titleTMP = Text<Core.Extensions.TMProExtensions.InkTextMeshProUGUI>("ActTitle", canvas.transform);
            return canvas;
        }

        /// <summary>
        /// The field report after a route: the hand of clues (owners and items cloned from their
        /// templates), the magnifying glass that sweeps them, and the chase board of nine spots
        /// with the player on spot four.
        /// </summary>
        private static GameObject FieldReportCanvas()
        {
            var canvas = new GameObject("FieldReportCanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            // The raycaster lets the report's buttons and images receive pointer input.
            canvas.AddComponent<GraphicRaycaster>();
            var t = canvas.transform;
            // The background Image is kept in a variable because the magnifying glass later takes
            // its rect as backgroundObstructor.
            var background = Image("FieldReportBackground", t, "FieldReportBackground");
            var report = Ui("FieldReport", t);
            // The controller sits on the FieldReport child, not on the canvas root, and receives
            // the paper texts, the hand and the board as they are built below.
            var controller = report.AddComponent<FieldReportController>();
            var paper = Image("Paper", report.transform, "FieldReportPaper");
            controller.paperDataTMP = Text("PaperDate", paper.transform);
            controller.fromRouteTMP = Text("FromRoute", paper.transform);
            controller.toRouteTMP = Text("ToRoute", paper.transform);

            var handGo = Ui("CurrentHand", report.transform);
            var hand = handGo.AddComponent<FieldReportCurrentHandScript>();
            hand.footprintSprite = Placeholders.Sprite("Footprint");
            hand.diversionsSprite = Placeholders.Sprite("Diversion");
            hand.postcardSprite = Placeholders.Sprite("PostcardOwner");
            hand.mapSprite = Placeholders.Sprite("MapOwner");
            hand.foundContainer = Ui("Found", handGo.transform).GetComponent<RectTransform>();
            hand.missedContainer = Ui("Missed", handGo.transform).GetComponent<RectTransform>();
            hand.ownedContainer = Ui("Owned", handGo.transform).GetComponent<RectTransform>();
            // Templates the hand clones: kept (active) under a hidden holder, as prefabs would be.
            var templates = Ui("Templates", handGo.transform);
            templates.SetActive(false);
            var owner = Image("Owner", templates.transform);
            Text("OwnerLabel", owner.transform);
            // The owner template carries its OwnerLabel text as a child, so every clone comes with
            // its own label.
            hand.ownerResource = owner.gameObject;
            hand.itemResource = Image("Item", templates.transform).gameObject;
            hand.EmptyHandGameObject = Image("EmptyHand", handGo.transform, "EmptyHand").gameObject;
            // The empty-hand image is not a template: it sits directly under the hand and starts
            // hidden.
            hand.EmptyHandGameObject.SetActive(false);
            hand.spacingNormal = 120;
            controller.currentHand = hand;

            var boardImage = Image("ChaseBoard", report.transform, "ChaseBoard");
            var board = boardImage.gameObject.AddComponent<FieldReportChaseBoardScript>();
            // spots and boardSquares are parallel nine-slot arrays: index i holds a spot's Image
            // in one and that same spot's square in the other.
            board.spots = new Image[9];
            board.boardSquares = new FieldReportBoardSquare[9];
            for (var i = 0; i < 9; i++)
            {
                var spot = Image("Spot" + i, boardImage.transform, "Spot");
                board.spots[i] = spot;
                var square = spot.gameObject.AddComponent<FieldReportBoardSquare>();
                square.image = spot;
                // Labels count from 1: i = 0 gives Spot0 labelled "1", and i = 8 gives Spot8
                // labelled "9".
                square.numberText = Text("Number", spot.transform, (i + 1).ToString());
                square.fadeOutTexture = Placeholders.Sprite("SquareFadeOut");
                square.fadeInTexture = Placeholders.Sprite("SquareFadeIn");
                square.textColorShow = Color.white;
                // The hide colour is white with zero alpha, so a hidden number fades out without
                // any shift in colour.
                square.textColorHide = new Color(1, 1, 1, 0);
                board.boardSquares[i] = square;
            }
            board.policeSprite = Placeholders.Sprite("Police");
            board.playerSprite = Placeholders.Sprite("Player");
            board.combinedSprite = Placeholders.Sprite("PoliceAndPlayer");
            // The two pieces are created after the nine spots, so as later siblings they draw on
            // top of the squares.
            board.playerAnim = Animator(Image("PlayerPiece", boardImage.transform, "PlayerPiece").gameObject);
            board.policeAnim = Animator(Image("PolicePiece", boardImage.transform, "PolicePiece").gameObject);
            controller.chaseBoard = board;

            var glassImage = Image("MagnifyingGlass", report.transform, "MagnifyingGlass");
            var glass = glassImage.gameObject.AddComponent<FieldReportMagnifyingGlassScript>();
            glass.backgroundObstructor = background.rectTransform;
            // This reads the police piece's Animator built above, so the board must be wired
            // before the glass.
            glass.policeRectTransform = board.policeAnim.GetComponent<RectTransform>();
            glass.handRectTransform = handGo.GetComponent<RectTransform>();
            glass.boardRectTransform = boardImage.rectTransform;
            // The hand and the glass point at each other: the glass holds the hand's rect, and the
            // hand holds the glass.
            hand.magnifyingGlass = glass;
            return canvas;
        }

        /// <summary>
        /// An act's map: a marker per location and a line per route, each line knowing its Route
        /// and carrying the circle that confirms it.
        /// </summary>
        private static void RegisterActMap(string key, Core.Objects.Classes.Map map)
        {
            // The lambda captures map, so each run of the builder walks map.Locations as it stands
            // at that moment and makes one marker per location.
            Host.RegisterPrefab(key, () =>
            {
                var root = new GameObject(key, typeof(RectTransform));
                root.AddComponent<Image>().sprite = Placeholders.Sprite(key);
                foreach (var location in map.Locations)
                {
                    var markerGo = Ui("Marker_" + location.Name, root.transform);
                    var marker = markerGo.AddComponent<MapLocationMarker>();
                    marker.Location = location;
                    // The marker's attach point is its own root rect, not a child.
                    marker.attachPointRect = markerGo.GetComponent<RectTransform>();
                    marker.optionalImage = Image("MarkerImage", markerGo.transform, "MapMarker");
                    marker.textLabel = Text("MarkerLabel", markerGo.transform);
                    marker.clickMeCircle = Image("ClickMeCircle", markerGo.transform, "ClickMeCircle");
                    // Lines are made while walking each location's routes, so a route listed under
                    // two locations gets two line objects. Each location's lines follow its marker
                    // as siblings and so draw above it.
                    foreach (var route in location.Routes)
                    {
                        Line(route, root.transform);
                    }
                }
                return root;
            });
        }

        /// <summary>
        /// Builds one route's line under parent. It has a base image and a dynamic overlay, both
        /// keyed by the route's InkLink, plus a hit box and the confirm circle, which is handed to
        /// the line. For an InkLink of X, the object is Line_X and its sprites are Line_X and
        /// Line_X_Chosen.
        /// </summary>
        private static void Line(Core.Objects.Classes.Route route, Transform parent)
        {
            var lineGo = Ui("Line_" + route.InkLink, parent);
            lineGo.AddComponent<Image>().sprite = Placeholders.Sprite("Line_" + route.InkLink);
            var line = lineGo.AddComponent<LineScript>();
            line.route = route;
            line.dynamicImage = Image("DynamicLine", lineGo.transform, "Line_" + route.InkLink + "_Chosen");
            line.alphaMaskSprite = Placeholders.Sprite("LineAlphaMask");
            // Every line starts in the Remote state.
            line.lineState = LineState.Remote;
            line.myButton = lineGo.AddComponent<Button>();
            line.audioClipSelected = Placeholders.Clip("line_selected");
            line.audioClipChosen = Placeholders.Clip("line_chosen");
            line.musicalCue = Placeholders.Clip("line_cue");
            // An empty array and fresh UnityEvents are assigned rather than leaving null, so code
            // that loops over the trigger points or adds listeners has objects to work on.
            line.eventTriggerPoints = new LineScript.EventAndTriggerPoint[0];
            line.OnDrawCompleteEvent = new UnityEngine.Events.UnityEvent();
            line.OnLineChosen = new UnityEngine.Events.UnityEvent();
            Ui("HitBox", lineGo.transform).AddComponent<InvisibleClickableUI>();

            var circleGo = Ui("ConfirmCircle", lineGo.transform);
            var circle = circleGo.AddComponent<MapCircleButtonScript>();
            // The circle's unpressed image is on the circle root itself, and the pressed art is a
            // child drawn over it.
            circle.staticImage = circleGo.AddComponent<Image>();
            circle.staticImage.sprite = Placeholders.Sprite("CircleUnpressed");
            circle.dynamicImage = Image("CircleDynamic", circleGo.transform, "CirclePressed");
            circle.alphaSprite = Placeholders.Sprite("CircleAlpha");
            circle.myButton = circleGo.AddComponent<Button>();
            circle.OnCircleClicked = new UnityEngine.Events.UnityEvent();
            line.mapCircleButton = circle;
        }

        /// <summary>
        /// A location's layer sprites, under the location asset's name as their Addressables
        /// label (DataModel.LoadLocation loads them all by that key and picks them by name).
        /// </summary>
        private static void RegisterLocationSprites(Core.Objects.Classes.Map map)
        {
            foreach (var location in map.Locations)
            {
                // Each location registers four keys, one per layer name, in back-to-front order.
                foreach (var sprite in new[] { location.BackgroundName, location.MidgroundName, location.PlayerImageName, location.ForegroundName })
                {
                    // The key prefix is location.name, the asset's object name, not the Name used
                    // for marker objects: an asset named L with background name B gives the key
                    // L/B. The foreach variable is fresh on each pass, so each lambda keeps its
                    // own sprite name.
                    Host.RegisterAsset(location.name + "/" + sprite, () => Placeholders.Sprite(sprite));
                }
            }
        }

        /// <summary>
        /// Builds the empty container that a tappable is spawned into; TappableScript is its only
        /// added component.
        /// </summary>
        private static GameObject TappableContainer()
        {
            var go = new GameObject("TappableContainer", typeof(RectTransform));
            go.AddComponent<TappableScript>();
            return go;
        }

        /// <summary>
        /// One content prefab per tappable, at the path TappableScript loads:
        /// Assets/Prefabs/Tappable/{story}/{ContentPrefabPath}.prefab. Its Animator carries the
        /// Available and Tapped bools.
        /// </summary>
        private static void RegisterTappableContents(string story, Core.Objects.Classes.Map map)
        {
            foreach (var location in map.Locations)
            {
                foreach (var tappable in location.Tappables)
                {
                    // name is declared inside the loop, so each lambda keeps its own tappable's
                    // path. Two tappables in one map with the same ContentPrefabPath produce the
                    // same key.
                    var name = tappable.ContentPrefabPath;
                    Host.RegisterPrefab($"Assets/Prefabs/Tappable/{story}/{name}.prefab", () =>
                    {
                        // The object is named by ContentPrefabPath alone, without the story
                        // folder, and its sprite uses that same name as its key.
                        var go = new GameObject(name, typeof(RectTransform));
                        go.AddComponent<Image>().sprite = Placeholders.Sprite(name);
                        go.AddComponent<TappableContentScript>();
                        go.AddComponent<Animator>();
                        return go;
                    });
                }
            }
        }
    }
}
