using DG.Tweening;
using Rewired;
using Steamworks;
using System.Collections.Generic;
using System;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;
using Core.Arch.Utilities;
using Core.Control.Directors;
using Core.Extensions.TMProExtensions;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Core.Control.Controllers
{
    public class LocationController : BaseController
    {
        public static LocationController Instance = null;
        // Properties
        public Location CurrentLocation { get; private set; }

        [FormerlySerializedAs("LocationState")] public LocationType locationType;

        // Public objects/scripts
        public BackgroundTransition BackgroundTransition;
        public ScrollersController ScrollersController;
        public GameObject[] ScenarioPanels; //Tappable parents per layer
        public InkTextMeshProUGUI Title;
        public Image BackgroundImage, MidgroundImage, PlayerImage, ForegroundImage, BackgroundCloudsImage;
        public RectTransform
            NextBackgroundImageRT, //off screen
            BackgroundImageRT,
            MidgroundImageRT,  
            PlayerImageRT,
            ForegroundImageRT,
            BackgroundCloudsImageRT;
        
        private const int _movingXSize = 6500;
        private const int _staticXSize = 400;
        
        private const int _backgroundStaticImageHeight = 4000;
        private const int _backgroundMovingImageHeight = 10000;

        private const int _staticYOffset = -250;
        private const int _movingYOffset = -150;

        private const uint SteamAppIdPlaceholder = 0;

        private bool firstLoad = true;

        public event Action<float> OnBackgroundOffsetChanged;

        // Variables
        private static readonly int _mainTex = Shader.PropertyToID("_mainTex");
      
        public Background CurrentBackground;
        public Background CurrentMidground;
        public Background CurrentPlayer;
        public Background CurrentForeground;
        public Background CurrentBackgroundClouds;
        private TappableScript lastPressedTappable;
        private int TopRightButtonClickCount;
        private bool editMode;
        public bool isPostcardAutoAppear = false;
        
        public UnityEvent ArrivedAtMidTransitionTitleEvent;
        public UnityEvent BackgroundTransitionCompleteEvent;

        // Unity functions
        private void Awake()
        {
                Instance = this;
                CreatedTappables = new List<TappableScript>();
                AnalyticsEvent.ScreenVisit("Location");
                SetupLocation();
        }

        private void Start()
        {
                MainDirector.Instance.ShouldSave = true;
                BackgroundImage.GetComponent<ImageColor>().SetColor(CurrentBackground);
                MidgroundImage.GetComponent<ImageColor>().SetColor(CurrentMidground);
                PlayerImage.GetComponent<ImageColor>().SetColor(CurrentPlayer);
                ForegroundImage.GetComponent<ImageColor>().SetColor(CurrentForeground);
                ForegroundImage.raycastTarget = false;
        }

        private void OnDestroy()
        {
                Instance = null;
        }

        /*
         * Checks when the user tabs out of the application and sets the should save to
         * true while the game is not in the focus state.
         */
        private void OnApplicationFocus(bool hasFocus)
        {
                MainDirector.Instance.ShouldSave = !hasFocus;
        }

        /*
         * Checks when the application is paused and sets the should save to 
         * true while the game is in the paused state.
         */
        private void OnApplicationPause(bool pauseStatus)
        {
                MainDirector.Instance.ShouldSave = pauseStatus;
        }

        // Setup functions

        // Is the location specific set-up based on asset location datas. First called
        // when entering a Location scene.
        public void SetupLocation()
        {
                DataModel.Instance.LocationController = this;

                if (CurrentLocation != null && CurrentLocation.Name == "Chiasso")
                {
                        AchievementManager.Instance.SetAchievementComplete("OnboardingComplete");
                }
                // update location when not in edit mode
                
                Location previousLocation = CurrentLocation;
                if (!editMode)
                {
                        CurrentLocation = DataModel.Instance.AtLocation;
                        if (MainDirector.Instance.OverrideLocation)
                        {
                                CurrentLocation = MainDirector.Instance.OverrideLocation;
                        }
                }
                
                if (previousLocation == CurrentLocation)
                {
                        Debug.Log("The location remains the same. Not updating location");
                        return;
                }

                // only at the very first move do we want to actually use the currently loaded images, subsequent locations will store the images from the top instead
                if (firstLoad)
                {
                        SetBackgroundImagesFromCurrentLocation();
                }
                SetNextBackgroundImageFromCurrentLocation();

                locationType = CurrentLocation.type;

                Title.SetInkText(DataModel.Instance.GetInkVar<string>(CurrentLocation.InkVarName));

                BackgroundTransition.Transition(firstLoad, locationType);
                firstLoad = false;
        }
        
        public void PlayCurrentLocationsAudio()
        {
                if ( !CurrentLocation.FoleyClipName.IsNullOrWhitespace())
                {
                        MainDirector.Instance.SetCurrentFoleyLoop(CurrentLocation.FoleyClipName);
                        var result = Addressables.LoadAssetAsync<AudioClip>(CurrentLocation.FoleyClipName);
                        result.Completed += (AsyncOperationHandle<AudioClip> handle) =>
                        {
                                var clip = handle.Result;
                                AudioManager.Instance.CrossFade(AudioSourceType.Foley, clip, 1.0f, 1.0f, 0f, true);
                        };
                }
                else
                {
                        Debug.LogError("No foley clip for : " + CurrentLocation.Name);
                }
                
                if ( !CurrentLocation.MusicClipName.IsNullOrWhitespace())
                {
                        var result = Addressables.LoadAssetAsync<AudioClip>(CurrentLocation.MusicClipName);
                        result.Completed += (AsyncOperationHandle<AudioClip> handle) =>
                        {
                                var clip = handle.Result;
                                AudioManager.Instance.CrossFade(AudioSourceType.Music, clip, 1.0f, 1.0f, 0f, false);
                        };
                }
        }
        
        // Called before we go to Location
        public void SetBackgroundImagesFromCurrentLocation()
        {
                ResetImages(true);
                CurrentBackground     = CurrentLocation.BackgroundImages[0];
                CurrentMidground      = CurrentLocation.BackgroundImages[1];
                CurrentPlayer         = CurrentLocation.BackgroundImages[2];
                CurrentForeground     = CurrentLocation.BackgroundImages[3];
                
                AsyncUtil.Instance.WaitFor(() => DataModel.Instance.NewBackgroundSpritesLoaded, () =>
                {
                        if (DataModel.Instance.BackgroundSprite != null)
                        {
                                BackgroundImage.material.color = Color.white;
                                BackgroundImage.sprite = null; //force a DirtyMaterial
                                BackgroundImage.sprite = DataModel.Instance.BackgroundSprite;
                        }
                        else
                        {
                                BackgroundImage.material.color = Color.clear;
                                BackgroundImage.sprite = null;
                        }
                
                        if (DataModel.Instance.MidgroundSprite != null)
                        {
                                MidgroundImage.material.color = Color.white;
                                MidgroundImage.sprite = DataModel.Instance.MidgroundSprite;
                        }
                        else
                        {
                                MidgroundImage.material.color = Color.clear;
                                MidgroundImage.sprite = null;
                        }

                        if (DataModel.Instance.PlayerImageSprite != null)
                        {
                                PlayerImage.material.color = Color.white;
                                PlayerImage.sprite = DataModel.Instance.PlayerImageSprite;
                        }
                        else
                        {
                                PlayerImage.material.color = Color.clear;
                                PlayerImage.sprite = null;
                        }

                        if (DataModel.Instance.ForegroundSprite != null)
                        {
                                ForegroundImage.material.color = Color.white;
                                ForegroundImage.sprite = DataModel.Instance.ForegroundSprite;
                        }
                        else
                        {
                                ForegroundImage.material.color = Color.clear;
                                ForegroundImage.sprite = null;
                        }
                        
                        BackgroundImageRT.localEulerAngles = Vector3.forward * CurrentBackground.rotation;
                        MidgroundImageRT.localEulerAngles = Vector3.forward * CurrentMidground.rotation;
                        PlayerImageRT.localEulerAngles = Vector3.forward * CurrentPlayer.rotation;
                        ForegroundImageRT.localEulerAngles = Vector3.forward * CurrentForeground.rotation;
                        
                        
                        float bgMinY = BackgroundImageRT.offsetMin.y;

                        if (CurrentLocation.type == LocationType.Moving)
                        {
                                BackgroundImageRT.offsetMin = new Vector2(-_movingXSize, bgMinY);
                                BackgroundImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);

                                MidgroundImageRT.offsetMin = new Vector2(-_movingXSize, bgMinY + _movingYOffset-650);
                                MidgroundImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);

                                PlayerImageRT.offsetMin = new Vector2(-_movingXSize, bgMinY + _movingYOffset-650);
                                PlayerImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);

                                ForegroundImageRT.offsetMin = new Vector2(-_movingXSize, bgMinY + _movingYOffset-650);
                                ForegroundImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);

                                BackgroundCloudsImageRT.offsetMin = new Vector2(-_movingXSize, bgMinY);
                                BackgroundCloudsImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);

                                OnBackgroundOffsetChanged?.Invoke(_movingYOffset + CurrentLocation.offsetMinYOffset);
                                ScrollersController.SetSpeeds(CurrentLocation.BackgroundImages[0], CurrentLocation.BackgroundImages[1], CurrentLocation.BackgroundImages[2], CurrentLocation.BackgroundImages[3]);
                                ScrollersController.EnableAllScrollers();
                        }
                        else
                        {
                                BackgroundImageRT.offsetMin = new Vector2(-_staticXSize, bgMinY);
                                BackgroundImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);

                                MidgroundImageRT.offsetMin = new Vector2(-_staticXSize, bgMinY + _movingYOffset-650);
                                MidgroundImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);

                                PlayerImageRT.offsetMin = new Vector2(-_staticXSize, bgMinY + _movingYOffset-650);
                                PlayerImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);
                                
                                ForegroundImageRT.offsetMin = new Vector2(-_staticXSize, bgMinY + _movingYOffset-650);
                                ForegroundImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);

                                BackgroundCloudsImageRT.offsetMin = new Vector2(-_staticXSize, bgMinY);
                                BackgroundCloudsImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);

                                OnBackgroundOffsetChanged?.Invoke(_staticYOffset + CurrentLocation.offsetMinYOffset);
                                ScrollersController.DisableAllScrollers();
                        }
                        
                        BackgroundCloudsImage.gameObject.SetActive(false);
                });
        }

        private void SetNextBackgroundImageFromCurrentLocation()
        {
                if (CurrentLocation.type == LocationType.Moving)
                {
                        NextBackgroundImageRT.offsetMin = new Vector2(-_movingXSize, _movingYOffset);
                        NextBackgroundImageRT.offsetMax = new Vector2(_movingXSize, _backgroundMovingImageHeight);
                }
                else
                {
                        NextBackgroundImageRT.offsetMin = new Vector2(-_staticXSize, _staticYOffset);
                        NextBackgroundImageRT.offsetMax = new Vector2(_staticXSize, _backgroundStaticImageHeight);
                }
        }

        // called from background. this is arbitrary position where we make new scene appear.
        public void OnArrivedAtMidTransitionTitle()
        {
                MainDirector.Instance.TagComplete();

                if(!(CurrentLocation != null &&(CurrentLocation.Name == "Chiasso" ||
                   CurrentLocation.Name == "RivaSanVitale" ||
                   CurrentLocation.Name == "MelideCrossing" ||
                   CurrentLocation.Name == "Lugano" ||
                   CurrentLocation.Name == "Rivera"||
                   CurrentLocation.Name == "MonteCeneri" ||
                   CurrentLocation.Name == "Cadenazzo")))
                {
#if UNITY_EDITOR
                        // Do nothing
#else
                        if (SteamClient.IsValid && !SteamApps.IsSubscribedToApp((AppId)SteamAppIdPlaceholder) )
                        {
                                SceneDirector.Instance.Option4(false);
                                return;
                        } 
                        else if (!SteamClient.IsValid)
                        {
                                SceneDirector.Instance.Option4(false);
                                return;
                        }
#endif
                }

                // Tappables must be added after that we have arrived.
                SetupTappables();
                
                SetupBackgroundTappables();

                if (DataModel.Instance.Newspaper != null && !DataModel.Instance.Newspaper.WasPlayed)
                {
                        SceneDirector.Instance.EnterNewspaperState(false);
                }
                else if (isPostcardAutoAppear)
                {
                        SceneDirector.Instance.EnterPostcardScene(false);
                }
                ArrivedAtMidTransitionTitleEvent?.Invoke();
        }

        #region On Transition Complete 
        public void OnBackgroundTransitionComplete()
        {
                Debug.Log("OnBackgroundTransitionComplete Unloading");
                Resources.UnloadUnusedAssets();
                
                if (MainDirector.Instance.CurrentInkMode == MainDirector.InkMode.Location)
                {
                        MainDirector.Instance.TagComplete();
                }
                BackgroundTransitionCompleteEvent?.Invoke();
                GlobalEvents.Instance.Invoke(GlobalEvent.TappableAvailable);
        }
        #endregion

        #region Tappable functions
        
        public void SetupBackgroundTappables()
        {
                if (CurrentLocation == null)
                {
                        return;
                }
                for (int i = 0; i < CurrentLocation.BackgroundTappables.Count; i++)
                {
                        if (CurrentLocation.BackgroundTappables[i] != null)
                        {
                                CreateTappable(CurrentLocation.BackgroundTappables[i], TappableStateType.Ready, true, null);
                        }
                }
        }
        
        /*
         * This method sets up tappables for the location. Location data needs specified
         * tappables to show up. For every tappable created an association is made with a
         * ink choice. The ink choices are a subset of ink choices that was set by the
         * ink file on passage.
         */
        public void SetupTappables()
        {
                TappableScript.SetTapEnabledForAllInReadyState(false);

                bool created = false;
                int choiceCount = 0;
                
                for (int i = 0; i < CurrentLocation.Tappables.Count; i++)
                {
                        bool choiceFound = false;
                        Tappable tappable = CurrentLocation.Tappables[i];
                        
                        // Find the corresponding ink choice for each tappable
                        foreach(var choice in DataModel.Instance.InkCurrentChoices())
                        {
                                // Tappable matches ink choice.
                                if ($"(@{tappable.Name})" == choice.text)
                                {
                                        choiceFound = true;
                                        choiceCount++;
                                        break;
                                }
                        }

                        // Find exisiting tappable by name
                        TappableScript tappableScript = TappableScript.GetFromData(tappable);

                        // based on ink choice found, change the tappableState.
                        TappableStateType state = choiceFound ? TappableStateType.Ready : TappableStateType.Tapped;

                        // If tappable is not created then create
                        if (tappableScript == null)
                        {
                                created = true;

                                CreateTappable(tappable, state, false, (createdTappable) =>
                                {
                                        CreatedTappables.Add(createdTappable);
                                        DOVirtual.DelayedCall(1f, () =>
                                        {
                                                OnTappablesCreated?.Invoke();
                                        });
                                });
                        }
                        // Else if it's already created then set the state if different from current state and disable tap
                        else
                        {
                                // only update state if it actually changed, so tappable doesn't reset
                                if (tappable.state != TappableStateType.Tapped || choiceFound)
                                {
                                        if (tappable.state != state)
                                        {
                                                created = true;
                                        }
                                        
                                        tappableScript.SetState(state);
                                }
                                        
                                if (created)
                                {
                                        OnTappablesCreated?.Invoke();
                                }
                        }
                }
                Debug.Log($"There are {choiceCount} tappables");

        }

        public event Action OnTappablesCreated;

        public List<TappableScript> CreatedTappables { get; private set; }

        /*
         * Defines enter behaviour when entering the Location scene state.
         */
        #endregion
        public void EnterState()
        {
                Title.SetInkText(DataModel.Instance.GetInkVar<string>(CurrentLocation.InkVarName));
        }
        
        /*
         * Defines behaviour of the Location scene while being present. When player opts into 
         * heading to a new Location this method appropriates the needed function and starts the process.
         */
        public void SelectState(bool isReturningFromPostcard = false)
        {
                if (isReturningFromPostcard)
                {
                        UpdateTappables();
                }

                TappableScript.SetTapEnabledForAllInReadyState(true);
        }

        public void ShowSelectState(bool resetTappable)
        {
                if (resetTappable && lastPressedTappable != null)
                {
                        lastPressedTappable.SetState(TappableStateType.Ready);
                }
        }

        /*
         * Marks the starting of transition for our sake and also sends notice of other systems
         * to take over.
         */
        public void SelectedState(Tappable tappable)
        {
                MainDirector.Instance.RequestChoice(tappable.RelatedInkChoice);
        }

        /*
         * Generates Tappable instances according to the passed available list of Tappable data.
         * By setting the visiblity of the scenario panel / canvas these will also appear in game.
         */
        public void CreateTappable(Tappable tappable, TappableStateType tappableState, bool isBackgroundOnly, Action<TappableScript> onComplete)
        {
                tappable.state = tappableState; // Set initial state
                
                TappableScript.CreateTappableInstance(tappable, ScenarioPanels[(int)tappable.Layer], isBackgroundOnly, (tappableScript) =>
                {
                        if (!isBackgroundOnly)
                        {
                                tappableScript.RegisterOnTapAction(OnTappableTapped);
                        }

                        onComplete?.Invoke(tappableScript);
                });
        }

        public void OnTappableTapped(Tappable tappableData)
        {
                GlobalEvents.Instance.Invoke(GlobalEvent.SelectTappable);
                SelectedState(tappableData);
        }

        /*
         * Used to clear location when transition is complete.
         */
        public void DestroyTappables()
        {
                CreatedTappables.Clear();
                TappableScript.DestroyAll();

                foreach (GameObject o in ScenarioPanels)
                        foreach (Transform child in o.transform)
                                Destroy(child.gameObject);
        }

        /*
         * Fast travel feature.
         */
        public void TopRightButton()
        {
                if (TopRightButtonClickCount > 3)
                {
                        Destroy(DataModel.Instance);
                        
                        SceneDirector.Instance.Back(false);
                }
                TopRightButtonClickCount++;
        }

        public void UpdateTappables()
        {
                foreach (GameObject o in ScenarioPanels)
                {
                        SetVisiblity(o, true);
                }
        }

        private void ResetImages(bool backgroundsAsWell = false)
        {
                if (backgroundsAsWell)
                {
                        if (BackgroundImage.materialForRendering.HasProperty(_mainTex))
                        {
                                BackgroundImage.materialForRendering.SetTextureOffset(_mainTex, Vector2.zero);
                                BackgroundImage.sprite = null;
                        }
                }
                if (MidgroundImage.materialForRendering.HasProperty(_mainTex)) 
                {
                        MidgroundImage.materialForRendering.SetTextureOffset(_mainTex, Vector2.zero);
                }
                if (PlayerImage.materialForRendering.HasProperty(_mainTex)) 
                {
                        PlayerImage.materialForRendering.SetTextureOffset(_mainTex, Vector2.zero);
                }
                if (ForegroundImage.materialForRendering.HasProperty(_mainTex)) 
                {
                        ForegroundImage.materialForRendering.SetTextureOffset(_mainTex, Vector2.zero);
                }
                
                MidgroundImage.sprite = PlayerImage.sprite = ForegroundImage.sprite = null;
        }
    }
}
