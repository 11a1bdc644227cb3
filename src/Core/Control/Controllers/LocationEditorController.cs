/*
 * Builds and configures a location scene from _currentLocation. It resets four stacked layer
 * Images, takes their Background entries and rotations, sizes their rects for a moving or static
 * location, sets up scrollers and parallax, and assigns sprites only once a load flag is raised.
 * It also rebuilds tappable objects under per-layer panels from the location's lists, and gives
 * non-background tappables a postcard slide-in animation. Start runs setup, parks the postcard
 * panel one screen below, adds postcard listeners after a short delay and publishes the location
 * to DataModel. Context menus let the same steps run in the editor outside play mode.
 */
using System;
using System.Collections;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Models;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Core.Control.Controllers
{
    public class LocationEditorController : BaseController
    {
        private LocationController myScenarioController;

        public Location _currentLocation;

        [HideInInspector]
        public Location _prevLocation;

        public Image BackgroundImage;
        public Image MidgroundImage;
        public Image PlayerImage;
        public Image ForegroundImage;
        public Image BackgroundCloudsImage;

        public Background CurrentBackground;
        public Background CurrentMidground;
        public Background CurrentPlayer;
        public Background CurrentForeground;

        public RectTransform BackgroundImageRT;
        public RectTransform MidgroundImageRT;
        public RectTransform PlayerImageRT;
        public RectTransform ForegroundImageRT;

        /// <summary>
        /// Half-width for moving locations: SetupLocation sets offsetMin.x to -6500 and offsetMax.x
        /// to 6500, so each layer reaches 6500 units past both sides of its anchors.
        /// </summary>
        const int _movingXSize = 6500;

        /// <summary>
        /// Half-width used the same way for static locations, giving offsets of -400 and 400.
        /// </summary>
        const int _staticXSize = 400;

        /// <summary>
        /// Top edge offsets (offsetMax.y) for static and moving layer rects.
        /// </summary>
        const int _backgroundStaticImageHeight = 4000;
        const int _backgroundMovingImageHeight = 10000;

        /// <summary>
        /// Bottom edge for the background in static locations. SetupLocation copies this value to
        /// all four layers through minYValue.
        /// </summary>
        const int _staticYOffset = -250;

        const int _movingYOffset = -150;

        public ScrollersController ScrollersController;

        /// <summary>
        /// Indexed by (int)tappable.Layer, so the array order must match the layer values.
        /// </summary>
        public GameObject[] ScenarioPanels;

        public RectTransform postcardPanelRectTransform;

        private bool _newBackgroundSpritesLoaded;

        private Sprite BackgroundSprite;

        private Sprite MidgroundSprite;

        private Sprite PlayerImageSprite;

        private Sprite ForegroundSprite;

        public float postcardTweenTime = .5f;

        private void Start()
        {
            myScenarioController = GetComponent<LocationController>();

            SetupLocation();

            postcardPanelRectTransform.root.gameObject.SetActive(true);
            // Shifting both anchors down by one unit places the panel exactly one parent-height
            // below its visible slot. PlayPostcardAnim starts from this position and returns to
            // it.
            postcardPanelRectTransform.anchorMin = Vector2.zero + Vector2.down;
            postcardPanelRectTransform.anchorMax = Vector2.one + Vector2.down;
            StartCoroutine(AddPostcardListenerToTappables());

            // Set after SetupLocation, so other readers see the location only once it is
            // configured.
            DataModel.Instance.AtLocation = _currentLocation;
            DataModel.Instance.CurrentGameStoryType = _currentLocation.Story;
        }

        private IEnumerator AddPostcardListenerToTappables()
        {
            // Counts 0.2 seconds of frame time down before scanning; at 60 fps that is about 12
            // frames.
            for (float delay = .2f; delay > 0; delay -= Time.deltaTime)
            {
                yield return null;
            }

            foreach (var tappable in transform.GetComponentsInChildren<TappableScript>())
            {
                // Tappables made by CreateTappable with isBackgroundOnly false already have this
                // action, so a second registration may occur if RegisterOnTapAction does not skip
                // duplicates. Background-only tappables are given no postcard action here either.
                if (!tappable.isBackgroundOnly)
                {
                    tappable.RegisterOnTapAction(PlayPostcardAnim);
                }
            }
        }

        [ContextMenu("Clear Tappables")]
        public void ClearTappables()
        {
            var allTappables = transform.GetComponentsInChildren<TappableScript>();

            foreach (var tappable in allTappables)
            {
                // Removes every TappableScript object below this controller at once.
                DestroyImmediate(tappable.gameObject);
            }

            //This is very hidden but it helps to enforce that the TappablePanels ALWAYS only have Tappables in them
            for (int i = 0; i < ScenarioPanels.Length; i++)
            {
                var panel = ScenarioPanels[i].transform;

                // Walks the children from last to first, so removing child j never shifts the
                // children still to be visited.
                for (int j = panel.childCount - 1; j >= 0; j--)
                {
                    Transform t = panel.GetChild(j);

                    //If its in the editor...
                    if (!Application.isPlaying)
                    {
                        DestroyImmediate(t.gameObject);
                    }
                    else
                    {
                        // In play mode, Destroy removes the object at the end of the frame.
                        Destroy(t.gameObject);
                    }
                }
            }
        }

        [ContextMenu("Populate Tappables")]
        public void AddTappables()
        {
            // Clears first, so repeated population does not stack duplicate tappables.
            ClearTappables();

            // Each list is walked from last to first, and each new object is appended to its
            // panel. For [A, B, C], C is created first and A last, so A becomes the last sibling
            // and Unity UI draws it above B and C.
            for (var i = _currentLocation.Tappables.Count; i > 0; i--)
            {
                var listTappable = _currentLocation.Tappables[i - 1];

                CreateTappable(listTappable, TappableStateType.Ready);
            }

            for (var i = _currentLocation.BackgroundTappables.Count; i > 0; i--)
            {
                var listTappable = _currentLocation.BackgroundTappables[i - 1];

                CreateTappable(listTappable, TappableStateType.Ready, true);
            }

            StartCoroutine(AddPostcardListenerToTappables());
        }

        [ContextMenu("Save Current Tappable Positions")]
        public void SaveCurrentTappablePositions()
        {
        }

        /// <summary>
        /// Builds one tappable under its layer panel. This also writes tappableState into the
        /// passed Tappable, so the caller's model object changes too.
        /// </summary>
        public TappableScript CreateTappable(Tappable tappable, TappableStateType tappableState,
            bool isBackgroundOnly = false)
        {
            tappable.state = tappableState;

            var tappableGameObject = new GameObject("TappableContainer",
                new[] { typeof(RectTransform), typeof(TappableScript) });

            // Passing false keeps the local values rather than the world position. A Layer value
            // outside ScenarioPanels throws an index exception.
            tappableGameObject.transform.SetParent(ScenarioPanels[(int)tappable.Layer].transform, false);


            //normalizing the pivot transforms
            var tr = tappableGameObject.GetComponent<RectTransform>();
            // Centred anchors and pivot mean the tappable's anchoredPosition is measured from the
            // centre of its panel.
            tr.anchorMin = tr.anchorMax = Vector2.one * .5f;
            tr.pivot = tr.anchorMin;


            var newTappable = tappableGameObject.GetComponent<TappableScript>();
            newTappable.isBackgroundOnly = isBackgroundOnly;
            newTappable.transform.localScale = Vector3.one;
            newTappable.Init(tappable, _currentLocation.Story);

            if (!isBackgroundOnly)
            {
                newTappable.RegisterOnTapAction(PlayPostcardAnim);
            }

            return newTappable;
        }

        [ContextMenu("Populate Location")]
        public void SetupLocation()
        {
            // Only the background material is checked for the property, and then all four layers'
            // offsets are reset to zero. This stops scrolling left over from an earlier location
            // from carrying across.
            if (BackgroundImage.materialForRendering.HasProperty("_mainTex"))
            {
                BackgroundImage.materialForRendering.SetTextureOffset("_mainTex", Vector2.zero);
                MidgroundImage.materialForRendering.SetTextureOffset("_mainTex", Vector2.zero);
                PlayerImage.materialForRendering.SetTextureOffset("_mainTex", Vector2.zero);
                ForegroundImage.materialForRendering.SetTextureOffset("_mainTex", Vector2.zero);
            }

            // Sprites stay empty until the deferred callback below applies the loaded ones.
            BackgroundImage.sprite = MidgroundImage.sprite = PlayerImage.sprite = ForegroundImage.sprite = null;

            BackgroundImage.materialForRendering.color =
                MidgroundImage.materialForRendering.color =
                    PlayerImage.materialForRendering.color =
                        ForegroundImage.materialForRendering.color = Color.white;


            // BackgroundImages needs at least four entries, in this order: background, midground,
            // player, foreground. A shorter list throws here.
            CurrentBackground = _currentLocation.BackgroundImages[0];
            CurrentMidground = _currentLocation.BackgroundImages[1];
            CurrentPlayer = _currentLocation.BackgroundImages[2];
            CurrentForeground = _currentLocation.BackgroundImages[3];


            // Each layer is rotated about the z axis by its entry's rotation, in degrees.
            BackgroundImageRT.localEulerAngles = Vector3.forward * CurrentBackground.rotation;
            MidgroundImageRT.localEulerAngles = Vector3.forward * CurrentMidground.rotation;
            PlayerImageRT.localEulerAngles = Vector3.forward * CurrentPlayer.rotation;
            ForegroundImageRT.localEulerAngles = Vector3.forward * CurrentForeground.rotation;

            // Scrollers are initialised before SetSpeeds and the enable or disable calls below.
            ScrollersController.Init();
            SetNextBackgroundImageFromCurrentLocation();

            // Reads the bottom offset that SetNextBackgroundImageFromCurrentLocation just wrote.
            // For a moving location this is -150, so all four layers get a bottom of -150 and a
            // top of 10000. Parallaxing then receives -150 + offsetMinYOffset.
            var minYValue = BackgroundImageRT.offsetMin.y;

            if (_currentLocation.type == LocationType.Moving)
            {
                ScrollersController.SetSpeeds(_currentLocation.BackgroundImages[0], _currentLocation.BackgroundImages[1], _currentLocation.BackgroundImages[2], _currentLocation.BackgroundImages[3]);

                BackgroundImageRT.offsetMin = new Vector2(-_movingXSize, minYValue);
                BackgroundImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);

                MidgroundImageRT.offsetMin = new Vector2(-_movingXSize, minYValue);
                MidgroundImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);
                
                PlayerImageRT.offsetMin = new Vector2(-_movingXSize, minYValue);
                PlayerImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);
                
                ForegroundImageRT.offsetMin = new Vector2(-_movingXSize, minYValue);
                ForegroundImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);
                
                // A Parallaxing component is expected on this same GameObject.
                GetComponent<Parallaxing>().UpdateOffset(minYValue + _currentLocation.offsetMinYOffset);

                ScrollersController.EnableAllScrollers();
            }
            else
            {
                BackgroundImageRT.offsetMin = new Vector2(-_staticXSize, minYValue);
                BackgroundImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);

                MidgroundImageRT.offsetMin = new Vector2(-_staticXSize, minYValue);
                MidgroundImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);
                
                PlayerImageRT.offsetMin = new Vector2(-_staticXSize, minYValue);
                PlayerImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);
                
                ForegroundImageRT.offsetMin = new Vector2(-_staticXSize, minYValue);
                ForegroundImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);
                
                GetComponent<Parallaxing>().UpdateOffset(minYValue + _currentLocation.offsetMinYOffset);

                ScrollersController.DisableAllScrollers();
            }

            // Any exception thrown while these loads are started is swallowed, so the rest of
            // setup still runs.
            try
            {
                var foleyAudioHandle = Addressables.LoadAssetAsync<AudioClip>(_currentLocation.FoleyClipName);
                foleyAudioHandle.Completed += foleyHandle =>
                {
                    var c = foleyHandle.Result;
                };
                
                var musicAudioHandle = Addressables.LoadAssetAsync<AudioClip>(_currentLocation.MusicClipName);
                musicAudioHandle.Completed += musicHandle =>
                {
                    var c = musicHandle.Result;
                };
            }
            catch
            {
            }

            // Cleared here so the wait below holds until a new set of sprites is marked as loaded.
            _newBackgroundSpritesLoaded = false;

            // The sprites are assigned, and empty layers hidden, only after
            // _newBackgroundSpritesLoaded becomes true.
            StartCoroutine(InternalWaitFor(() => _newBackgroundSpritesLoaded, () =>
            {
                BackgroundImage.sprite = BackgroundSprite;
                MidgroundImage.sprite = MidgroundSprite;
                PlayerImage.sprite = PlayerImageSprite;
                ForegroundImage.sprite = ForegroundSprite;

                CheckAndHideIfNull(BackgroundImage);
                CheckAndHideIfNull(MidgroundImage);
                CheckAndHideIfNull(PlayerImage);
                CheckAndHideIfNull(ForegroundImage);
            }));

            BackgroundCloudsImage.gameObject.SetActive(false);

            // Recomputes the rects now, so the instant parallax below works on the new offsets.
            GetComponent<RectTransform>().ForceUpdateRectTransforms();

            GetComponent<Parallaxing>().ParallaxBackgroundsInstant(Vector2.zero);
        }

        /// <summary>
        /// Polls the condition once per frame and then runs the action once. If the condition is
        /// already true, the action runs during StartCoroutine itself. A null action is skipped.
        /// </summary>
        private IEnumerator InternalWaitFor(Func<bool> condition, Action action)
        {
            while (!condition.Invoke())
            {
                yield return null;
            }

            action?.Invoke();
        }

        /// <summary>
        /// Method for setting next backgrounds position and size
        /// </summary>
        private void SetNextBackgroundImageFromCurrentLocation()
        {
            if (_currentLocation.type == Core.Objects.Classes.LocationType.Moving)
            {
                // Only the background rect is set here. SetupLocation later overwrites its x and
                // top values, but keeps this bottom value.
                BackgroundImageRT.offsetMin = new Vector2(-_movingXSize, _movingYOffset);
                BackgroundImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);
            }
            else
            {
                BackgroundImageRT.offsetMin = new Vector2(-_staticXSize, _staticYOffset);
                BackgroundImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);
            }
        }

        /// <summary>
        /// Hides an image that has no sprite by making its material colour transparent, so that empty
        /// background layers do not cause a flash.
        /// </summary>
        private void CheckAndHideIfNull(Image imageToCheck)
        {
            if (imageToCheck.sprite == null)
            {
                imageToCheck.material.color = Color.clear;
            }
        }

        /// <summary>
        /// Slides the panel up to fill its parent over postcardTweenTime, with an OutBack
        /// overshoot. The From calls snap the anchors to one height below at once. The second pair
        /// waits 2 seconds and then slides the panel back down with InBack; with the default 0.5,
        /// it moves up during 0 to 0.5 s and down during 2.0 to 2.5 s.
        /// </summary>
        public void PlayPostcardAnim(Tappable tappable)
        {
            Debug.Log("Opening postcard anim");

            postcardPanelRectTransform.DOAnchorMin(Vector2.zero, postcardTweenTime).SetEase(Ease.OutBack).From(Vector2.zero + Vector2.down, true);
            postcardPanelRectTransform.DOAnchorMax(Vector2.one, postcardTweenTime).SetEase(Ease.OutBack).From(Vector2.one + Vector2.down, true);
            
            postcardPanelRectTransform.DOAnchorMin(Vector2.zero + Vector2.down, postcardTweenTime).SetEase(Ease.InBack).SetDelay(2f);
            postcardPanelRectTransform.DOAnchorMax(Vector2.one + Vector2.down, postcardTweenTime).SetEase(Ease.InBack).SetDelay(2f);
        }
    }
}
