/*
 * Keeps the running state of one play session in a single scene object: the chosen map and
 * location, the compiled Ink stories, the postcard and its stamp pool, routes, field reports,
 * police distance and language. InitialiseStory is the entry point. It picks the map, has
 * SetCurrentLanguage compile the Ink files for the current Language, resets counters in
 * SetGameVars, and only then binds external functions onto the new main story. The Ink wrappers
 * log and return fallback values instead of throwing when the story is in the wrong state. Sprites
 * load asynchronously through Addressables and arrive later through flags, fields or events.
 * GetDataModelData and SetDataModelData round-trip the persistent part as FullSerializer JSON
 * strings keyed by SaveReferenceType.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Core.Arch.Enums;
using Core.Control.Controllers;
using Core.Control.Directors;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using Core.ScriptableObjects;
using FullSerializer;
using Ink.Runtime;
using Sirenix.OdinInspector;
using TapticPlugin;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Analytics;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.ResourceProviders;

#endregion

namespace Core.Arch.Models
{
    /// <summary>
    /// Most state sits in public fields, so any caller can change it without going through these
    /// methods and their checks.
    /// </summary>
    public class DataModel : Singleton<DataModel>
    {
        #region Singleton

        /// <summary>
        /// Awake calls its Detect before building the story, because SetCurrentLanguage reads
        /// Language to find the Ink files.
        /// </summary>
        [SerializeField] private LanguageDetect _languageDetect;

        /// <summary>
        /// Written first thing in InitialiseStory; it selects both the map and which Ink file
        /// SetCurrentLanguage compiles.
        /// </summary>
        public GameStoryType CurrentGameStoryType;

        #endregion

        #region Serialized Fields

        [Header("")] 
        
        // game data
        [Header("In-Game Data")]
        [SerializeField] private Map _mapA;
        /// <summary>
        /// InitialiseStory maps only A and B to a map and throws for any other type before any Ink
        /// file is loaded, so the C and D branches of SetCurrentLanguage run only when it is called
        /// directly.
        /// </summary>
        [SerializeField] private Map _mapB;
        [HideInInspector] public Map CurrentMap;
        /// <summary>
        /// Normally a clone made by Instantiate in LoadLocation, but ReturnFirstLocation stores the
        /// map's own Location object, so changes made then act on the map's instance.
        /// </summary>
        public Location        AtLocation;    
        public LanguageData      Language;      
        /// <summary>
        /// Replaced by LoadPostcard after its stamps are handed back to the inactive pool;
        /// AddToPostcard and CurrentInkChoicesIntoStamps need it to be non-null.
        /// </summary>
        public Postcard AtPostcard;
        public Newspaper Newspaper;
        public Sprite BackgroundSprite;
        public Sprite MidgroundSprite;
        public Sprite PlayerImageSprite;
        public Sprite ForegroundSprite;
        
        // game act
        public int      CurrentAct;
       
       // tutorial disables
       internal bool disableTutorials;
        
        //team player boolean set during tutorial to know whether to go past the first screen.
        public bool TeamPlayerIdSetAlreadySet;

        //list of field reports populated during the game
        [HideInInspector] public List<FieldReportData> fieldReportDataList;
        /// <summary>
        /// The report being filled in; CompleteCurrentFieldReport moves it into fieldReportDataList
        /// and starts a fresh one.
        /// </summary>
        private FieldReportData _currentFieldReportData;

        /// <summary>
        /// Starting value for the police distance; HavePoliceCaughtYou reports a catch only once
        /// the distance is 0 or lower.
        /// </summary>
        private const int START_POLICE_DISTANCE = 4;
        /// <summary>
        /// EndStory appends without checking for duplicates, so finishing the same story twice
        /// stores its id twice.
        /// </summary>
        public List<string> CompletedStories = new List<string>();

        /// <summary>
        /// Not serialized with the component; SetGameVars resets it, and the Ink external functions
        /// bound in SetUpInkFunctions add snippets to it.
        /// </summary>
        [NonSerialized] public JournalData journalData = new JournalData();
        
        private int _policeDistance = START_POLICE_DISTANCE;
        
        /// <summary>
        /// False from the start of LoadLocation's sprite load until its completion callback has
        /// filled the four sprite fields, so readers should wait for true before using them.
        /// </summary>
        public bool NewBackgroundSpritesLoaded { get; private set; }

        
        [Header("Route information")]
        public List<Route> PotentialRoutes = new List<Route>();
        /// <summary>
        /// Filled by TakeRoute, by LoadLocation when the location being left has exactly one route,
        /// and by SetDataModelData, which swaps each loaded route for the map's own instance.
        /// </summary>
        public List<Route> VisitedRoutes = new List<Route>();
        
        [NonSerialized] 
        private List<Stamp> inactiveStamps = new List<Stamp>(27);
        
        public bool loadedGame = false;
        
        /// <summary>
        /// Changed only through mapState, so MapStateChangeEvent fires exactly when the value
        /// really changes.
        /// </summary>
        private MapStates _mapState;
        public UnityEvent MapStateChangeEvent;
        
        /// <summary>
        /// While true, the next LoadLocation also enters the location scene; it is set to false
        /// there and back to true by ClearDataModelData.
        /// </summary>
        public bool IsLocationFirstLoad = true;
        public Route CurrentRoute;
        /// <summary>
        /// Set by TriggeringActTitle and cleared whenever a new location is loaded or the first
        /// location is restored.
        /// </summary>
        internal bool ActTitleTriggeredThisLocation;
        private LocationController _locationController;
        
        [Header("Settings")]
        public bool InitialPostcardPlayed = false;
        public bool IsLoadingFromSaveFile = false;
        
        [HideInInspector] public bool MapAutomaticallyOpened = false;

        
        #endregion
        
        #region Ink
        
        /// <summary>
        /// Main story for the current story type, rebuilt by SetCurrentLanguage and replaced by
        /// SetStoryFromSaveFile; the external functions are bound on this object.
        /// </summary>
        private Story _inkStory; 
        /// <summary>
        /// Built from the language's constants file; GetInkVar reads a variable from it only when
        /// the main story does not have that variable.
        /// </summary>
        private Story _inkConstStory;
        
        public Story InkStory
        {
            get => _inkStory;
        }

        public Story InkConstStory
        {
            get => _inkConstStory;
        }

        /// <summary>
        /// Raised after InkContinue moves the story on, since its lines may change variables; it
        /// names no variable, so listeners read what they show again.
        /// </summary>
        public static event Action<string, object> VariableChanged;

#endregion

        /// <summary>
        /// Raised by SetCurrentLanguage after the new stories, style sheet and component data are
        /// in place, so listeners see the new language.
        /// </summary>
        [HideInInspector] public UnityEvent OnLanguageChange; 
        
        
        public FieldReportData currentFieldReportData
        {
            get { return _currentFieldReportData; }
        }

        public int policeDistance
        {
            get => _policeDistance;
            // No range check: negative values are accepted, and anything at or below 0 counts as
            // caught.
            set
            {
                _policeDistance = value;
            }
        }

        public MapStates mapState
        {
            get => _mapState;
            // Setting the value it already has does nothing, so repeated UpdateMapState calls do
            // not raise the event again.
            set
            {
                if (_mapState != value)
                {
                    _mapState = value;
                    MapStateChangeEvent?.Invoke();
                }
            }   
        }

        /// <summary>
        /// With two potential routes and a tappable ready, the state becomes RoutesAvailable; with
        /// the same routes but no ready tappable, it becomes RoutesRequired; with zero routes it
        /// becomes NoRoutes, whatever the tappables are doing.
        /// </summary>
        public void UpdateMapState()
        {
            if (PotentialRoutes.Count > 0)
            {
                if (TappableScript.AreThereAnyTappablesReady())
                {
                    mapState = MapStates.RoutesAvailable;
                }
                else
                {
                    mapState = MapStates.RoutesRequired;
                }
            }
            else
            {
                mapState = MapStates.NoRoutes;
            }
        }

        public LocationController LocationController
        {
            get => _locationController;
            // Write-once: once a controller is stored, later assignments are ignored until the
            // stored value compares equal to null.
            set
            {
                if (_locationController == null) 
                {    
                    _locationController = value;
                }
            }
        }

        /// <summary>
        /// Holds the Addressables result handle from the last completed LoadLocation sprite load.
        /// </summary>
        public AsyncOperationHandle<IList<Sprite>> CurrentBackgroundHandle;
        public AsyncOperationHandle<IList<Sprite>> LastBackgroundHandle;

        
        /// <summary>
        /// Replaces only the main story; the constants story, map, journal and counters are left as
        /// they are.
        /// </summary>
        public void SetStoryFromSaveFile(Story story)
        {
            _inkStory = story;
        }
        
        protected override void Awake()
        {
            // Runs before the story is built because SetCurrentLanguage dereferences Language to
            // find the Ink files.
            _languageDetect.Detect();
            
            InitialiseStory(GameStoryType.A);
        }
        
        /// <summary>
        /// Order matters: the map is chosen, SetCurrentLanguage compiles a new _inkStory,
        /// SetGameVars resets counters, DataDump refreshes its Ink data, and then functions are
        /// bound onto that new story. If Language has no InkFileA, SetCurrentLanguage returns early
        /// and _inkStory keeps its earlier value, which is null on the first run.
        /// </summary>
        public void InitialiseStory(GameStoryType gameStoryType)
        {
            CurrentGameStoryType = gameStoryType; 
            
            switch (gameStoryType)
            {
                case GameStoryType.A:
                    CurrentMap = _mapA;
                    break;
                case GameStoryType.B:
                    CurrentMap = _mapB;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(gameStoryType), gameStoryType, "DataModel InitialiseStory: Map not given for selected game story type");
            }

            SetCurrentLanguage(gameStoryType);
            SetGameVars();
            SetUpInkVars();
            SetUpInkFunctions();
        }
        
        public void EndStory(string storyID)
        {
            CompletedStories.Add(storyID);
        }
        
        /// <summary>
        /// Resets per-story counters, refills the stamp pool and closes the UI controllers' static
        /// states. It leaves routes, location, completed stories and field reports untouched;
        /// ClearDataModelData and ResetFieldReportData handle those.
        /// </summary>
        public void SetGameVars()
        {
            CurrentAct = 0;
            _policeDistance = START_POLICE_DISTANCE;
            journalData.Reset();
            inactiveStamps.Clear();
            // Runs 27 times, with i going from 26 down to 0, so the pool holds 27 new stamps after
            // any earlier ones were cleared.
            for (var i = 27; i-- > 0;)
            {
                inactiveStamps.Add(new Stamp());
            }
            // These states are static, so they outlive a story restart unless they are closed
            // here.
            Core.Objects.Scripts.JournalPresenter.myState = ControllerStates.Closed;
            PauseMenuScript.myState = ControllerStates.Closed;
            MapController.myState = ControllerStates.Closed;
            NewspaperController.myState = ControllerStates.Closed;
            PostcardController.myState = ControllerStates.Closed;
            TappableScript.ATappableIsPlaying = false;
        }
        
        /// <summary>
        /// Leaves the stamp pool empty: GetInactiveStampAndSetChoice returns null until SetGameVars
        /// refills it or a postcard returns its stamps.
        /// </summary>
        public void ClearDataModelData()
        {
            AtLocation = null;
            AtPostcard = null;
            IsLocationFirstLoad = true;
            PotentialRoutes.Clear();
            VisitedRoutes.Clear();
            ResetFieldReportData();
            inactiveStamps.Clear();
        }
        
        public void TriggeringActTitle(GameStoryType currentStory, int actNumber, Choice _choiceToSendOnClose = null)
        {
            // Flagged before the act title is created, so code checking the flag during the title
            // already sees true.
            ActTitleTriggeredThisLocation = true;
            ActTitleController.InstanceCreate(currentStory, actNumber, _choiceToSendOnClose);
        }

        
        #region Handling ink variables
        
        private void SetUpInkVars()
        {
			DataDump.Instance.RefreshInkVarData();

        }
        
        #endregion
        
        #region Ink functions
        
        /// <summary>
        /// Called only after SetCurrentLanguage has built _inkStory; the names bound here must
        /// match the EXTERNAL function names declared in the Ink script.
        /// </summary>
        private void SetUpInkFunctions()
        {
            _inkStory.BindExternalFunction("JournalSnippet", (string category, string snippet) =>
            {
                RequestJournalSnippet(category, snippet);
            });
            
            _inkStory.BindExternalFunction("JournalSnippetWithImage", (string category, string imageSrc, string snippet) =>
            {
                RequestJournalSnippetWithImage(category, imageSrc, snippet);
            });

            // Lets the Ink script branch on the police distance; the value is 0 or lower only
            // after some caller has lowered it.
            _inkStory.BindExternalFunction("HasSpycatcherCaughtYou", () =>
            {
                return HavePoliceCaughtYou();
            });
        }

        private void RequestJournalSnippet(string category, string snippet)
        {
            // The Ink category string is converted to the journal's category type before the text
            // is stored, with no image.
            var cat = JournalData.DataTypeFromString(category);
            
            journalData.AddContentAutoDisplayType(snippet, null, cat);
        }
        
        /// <summary>
        /// The key uses the Addressables sub-asset form to fetch one sprite out of the
        /// SketchesAtlas atlas. The snippet is added only when the load completes, so several
        /// snippets can reach the journal in load-completion order rather than call order.
        /// </summary>
        private void RequestJournalSnippetWithImage(string category, string imageSrc, string snippet)
        {
            var categoryType = JournalData.DataTypeFromString(category);
            
            AsyncOperationHandle<Sprite> loadAssetAsyncHandle = Addressables.LoadAssetAsync<Sprite>("SketchesAtlas[" + imageSrc + "]");

            loadAssetAsyncHandle.Completed += (handle) =>
            {
                Sprite sprite = handle.Result;
                
                if (sprite)
                {
                    journalData.AddContentAutoDisplayType(snippet, sprite, categoryType, imageSrc);
                }
                else
                {
                    // On a missing sprite, a second load fetches spy_Neutral instead; the entry
                    // still records the requested imageSrc, not the fallback name.
                    Debug.LogError("RequestJournalSnippetWithImage: Sprite of src " + imageSrc + " was not found in SketchesAtlas. Using spy_Neutral. Corresponding snippet had the text of " + snippet);

                    AsyncOperationHandle<Sprite> loadAssetAsyncFailCaseHandle = Addressables.LoadAssetAsync<Sprite>("SketchesAtlas[spy_Neutral]");
                    loadAssetAsyncFailCaseHandle.Completed += (failHandle) =>
                    {
                        Sprite failSprite = failHandle.Result;
                        journalData.AddContentAutoDisplayType(snippet, failSprite, categoryType, imageSrc);
                    };
                }
                
            };
      
        }
        #endregion
        # region Ink Processing

        /// <summary>
        /// Produces one line of Ink text and then raises VariableChanged with nulls, because the
        /// line may have changed variables. When the story cannot continue, it logs and returns an
        /// error string instead of throwing, so callers always get text.
        /// </summary>
        public string InkContinue()
        {
            if (InkStory.canContinue)
            {
                var line = InkStory.Continue();
                VariableChanged?.Invoke(null, null);
                return line;
            }

            Debug.LogError("Ink cannot Continue. Please check logic. The first choice found was " + InkStory.currentChoices.FirstOrDefault()?.text);
            
            return "Ink Continue Error - Please Report";
        }
        
        /// <summary>
        /// Unlike InkContinue, this raises no VariableChanged even though several lines may run.
        /// </summary>
        public string InkContinueMaximally()
        {
            if (InkStory.canContinue)
            {
                return InkStory.ContinueMaximally();
            }
            
            Debug.LogError("Ink cannot Continue Maximally. Please check logic. Current ink text is: " + InkStory.currentText);
            
            return "Error";
        }
        
        /// <summary>
        /// Never returns null: with no choices it logs and returns a new empty list.
        /// </summary>
        public List<Choice> InkCurrentChoices()
        {
            if (InkStory.currentChoices.Count > 0)
            {
                return InkStory.currentChoices;
            }

            Debug.LogError("Ink could not find choices. Please check logic Current ink text is: " + InkStory.currentText);
            return new List<Choice>();
        }

        public bool InkCanContinue()
        {
            return InkStory.canContinue;
        }
     
        
        /// <summary>
        /// Looks in the main story first and then in the constants story, so a name defined in both
        /// yields the main story's value. The boxed value must already be of type T: an Ink integer
        /// 3 read as GetInkVar&lt;float&gt; fails the type check, logs, and returns 0. Missing
        /// names return default(T), and suppressErrors silences both logs.
        /// </summary>
        public T GetInkVar<T>(string varName, bool suppressErrors = false)
        {
            if (!_inkStory.variablesState.Contains(varName) && !_inkConstStory.variablesState.Contains(varName))
            {
                if (!suppressErrors)
                {
                    Debug.LogError("WARNING! Can't find the value of Ink var " + varName);
                }

                return default;
            }

            object result = null;
            if (_inkStory.variablesState.Contains(varName))
            {
                result = _inkStory.variablesState[varName];
            }
            else if (_inkConstStory.variablesState.Contains(varName))
            {
                result = _inkConstStory.variablesState[varName];
            }
            
            if (result is T value)
            {
                return value;
            }

            if (!suppressErrors)
            {
                Debug.LogError("WARNING! Can't cast Ink var " + varName + " to " + typeof(T));
            }

            return default;
        }
        
        public bool InkTakeChoice(Choice choice)
        {
            if (choice == null)
            {
                Debug.LogError("Choice in question was null. Please ensure this was propagated correctly when passed from the MainDirector. Current runtime is " + InkStory.currentText);
                return false;
            }
            
            // The choice must be one of the story's current choices. It is applied by index, and
            // only then is the sting requested, which reads AtLocation.Name and so needs a loaded
            // location.
            if (InkStory.currentChoices.Contains(choice))
            {
                InkStory.ChooseChoiceIndex(choice.index);
                MainDirector.Instance.SetStingToPlay(AtLocation.Name, choice.pathStringOnChoice);
                return true;
            }
            else
            {
                Debug.LogError("Choice '" + choice.text + "' was not found in Ink runtime. Current runtime is " + InkStory.currentText);
                return false;
            }
        }

        #endregion

        #region Locations

        /// <summary>
        /// Returns true both for a successful load and when the name matches the current location,
        /// and false only when the map has no location of that name. The analytics event is sent
        /// before that lookup, with the name of the location being left, which is null on the first
        /// load.
        /// </summary>
        public bool LoadLocation(string locationName)
        {
            if (AtLocation && locationName == AtLocation.Name)
            {
                Debug.LogWarning("LoadLocation called on already loaded location.");
                return true;
            }

            var eventName = "Location";
            var eventData = new Dictionary<string, object>
            {
                { "LocationName", AtLocation?.Name }
            };
            AnalyticsEvent.LevelStart(eventName, eventData);
            
            // The map's own Location object; RunOnLoad is called on it, and only a clone becomes
            // AtLocation further down.
            var location = CurrentMap.ReturnLocationOfName(locationName);

            if (location == null)
            {
                Debug.LogError("Could not find location of name " + locationName);
                return false;
            }
            
            location.RunOnLoad();
            
            NewBackgroundSpritesLoaded = false;
            // Loads every sprite under the location object's Unity name and then picks four by
            // their configured names; any name with no matching sprite leaves that field null.
            var loadAssetAsyncHandle = Addressables.LoadAssetsAsync<Sprite>(location.name, null);
            loadAssetAsyncHandle.Completed += (handle) =>
            {
                var backgroundSprites = handle.Result;
                BackgroundSprite = backgroundSprites.FirstOrDefault(x => x.name == location.BackgroundName);
                MidgroundSprite  = backgroundSprites.FirstOrDefault(x => x.name == location.MidgroundName);
                PlayerImageSprite = backgroundSprites.FirstOrDefault(x => x.name == location.PlayerImageName);
                ForegroundSprite = backgroundSprites.FirstOrDefault(x => x.name == location.ForegroundName);
                NewBackgroundSpritesLoaded = true;
                CurrentBackgroundHandle = handle;

            };

            // Reads AtLocation before it is replaced, so this marks the single route of the
            // location being left as visited, at most once.
            if (AtLocation && AtLocation.Routes != null && AtLocation.Routes.Count == 1)
            {
                if (!VisitedRoutes.Contains(AtLocation.Routes[0]))
                {
                    VisitedRoutes.Add(AtLocation.Routes[0]);
                }
              
            }
                            
            ActTitleTriggeredThisLocation = false;
            
            // A clone, so runtime changes to AtLocation do not alter the map's Location object.
            AtLocation = Instantiate(location);

            if (IsLocationFirstLoad)
            {
                SceneDirector.Instance.EnterLocationScene();   
                IsLocationFirstLoad = false;
            }

            return true;
        }

        /// <summary>
        /// Restores the first location without a clone, sprite load, scene entry or analytics, and
        /// throws if no map has been chosen.
        /// </summary>
        public void ReturnFirstLocation()
        {
            if (CurrentMap == null)
            {
                throw new Exception("Can't find the map!");
            }

            ActTitleTriggeredThisLocation = false;
            AtLocation = CurrentMap.ReturnLocationOfId(1); //the first location id is always 1 regardless of the path.
        }
        #endregion
        #region Postcard checks
        
        
        /// <summary>
        /// Stamps of the old postcard go back to the pool before it is replaced, otherwise they
        /// would be lost with it; this always returns true.
        /// </summary>
        public bool LoadPostcard(string postcardType)
        {
            ReturnStampsFromAtPostcardToInactiveList();
            AtPostcard = new Postcard(false);
            return true;
        }
        
        public void AddToPostcard(string text)
        {
            AtPostcard.AddBranch(text);    
        }
        
        public void AddToPostcard(Choice choice)
        {
            AtPostcard.FinalChoice = choice;
        }

        /// <summary>
        /// AddRange followed by Clear ensures that no stamp stays in both the postcard and the
        /// pool.
        /// </summary>
        public void ReturnStampsFromAtPostcardToInactiveList()
        {
            if (AtPostcard != null && AtPostcard.Stamps != null && AtPostcard.Stamps.Count > 0)
            {
                inactiveStamps.AddRange(AtPostcard.Stamps);
                AtPostcard.Stamps.Clear();
            }
        }

        /// <summary>
        /// Walks the choices from last to first: with choices c0, c1 and c2, the postcard's Stamps
        /// list becomes c2, c1, c0. When the pool runs dry, GetInactiveStampAndSetChoice returns
        /// null and that null is added. AtPostcard must already exist.
        /// </summary>
        public void CurrentInkChoicesIntoStamps()
        {
            if (InkStory.currentChoices.Count > 0)
            {
                ReturnStampsFromAtPostcardToInactiveList();
                for (var i = InkStory.currentChoices.Count - 1; i >= 0; i--)
                {
                    AtPostcard.Stamps.Add(GetInactiveStampAndSetChoice(InkStory.currentChoices[i]));
                }
            }
            else
            {
                Debug.LogError("CurrentInkChoicesIntoStamps was called when there was no current choices. Ink runtime is " + InkStory.currentText);
            }
        }

        /// <summary>
        /// Pops the most recently returned stamp and reuses it by replacing its choice; an empty
        /// pool yields null, not a new stamp.
        /// </summary>
        public Stamp GetInactiveStampAndSetChoice(Choice choice)
        {
            if (inactiveStamps.Count == 0)
            {
                Debug.Log("The inactive stamp list was empty....");
                return null;
            }

            var latestAvailableStamp = inactiveStamps[inactiveStamps.Count - 1];
            inactiveStamps.RemoveAt(inactiveStamps.Count - 1);
            latestAvailableStamp.RelevantChoice = choice;
            return latestAvailableStamp;
        }

        public bool ShouldIOpenThePostcard()
        {
            if (AtPostcard.Opened)
            {
                return false;
            }
            
            return true;
        }


        public Choice InkFindPostcardCompleteChoice()
        {
            if (!InkStory.canContinue && InkStory.currentChoices.Count > 0 && InkStory.currentChoices[0].text == "(@Complete)")
            {
                return InkStory.currentChoices[0];
            }
            
            return null;
        }
        
        
        /// <summary>
        /// Two sketch names are swapped half of the time for their "_1" variant, using
        /// Random.value, which lies in [0, 1]. The sprite is delivered later through
        /// OnSketchUpdated, and only when the load returns a sprite.
        /// </summary>
        public void SetPostcardSketch(string src) 
        {
            if (src == "wolff_disappointed")
            {
                src = UnityEngine.Random.value < 0.5f ? "wolff_disappointed" : "wolff_disappointed_1";
            }

            if (src == "spy_disheveled")
            {
                src = UnityEngine.Random.value < 0.5f ? "spy_disheveled" : "spy_disheveled_1";
            }
            
            try
            {
                AsyncOperationHandle<Sprite> loadAssetAsyncHandle = Addressables.LoadAssetAsync<Sprite>("SketchesAtlas[" + src + "]");
                loadAssetAsyncHandle.Completed += (handle) =>
                {
                    if (handle.Result != null)
                    {
                        OnSketchUpdated?.Invoke(handle.Result);
                    }
                    else
                    {
                        Debug.LogError("Sketch Image of Sprite name '" + src + "' was not found");
                    }
                };
            }
            catch (Exception)
            {
            }
        }
        
        #endregion
        
        /// <summary>
        /// Clears PotentialRoutes and any override location, then records the route in
        /// VisitedRoutes with no duplicate check, unlike LoadLocation. Finally MainDirector
        /// receives the route's Ink choice to take.
        /// </summary>
        public void TakeRoute(Route route)
        {
            // we have now taken a specific route
            PotentialRoutes.Clear();
            
            if (MainDirector.Instance.OverrideLocation)
            {
                MainDirector.Instance.OverrideLocation = null;
            }

            CurrentRoute = route;
            VisitedRoutes.Add(route);
            
           MainDirector.Instance.RequestChoice(CurrentRoute.RelatedInkChoice);
        }
        
    /// <summary>
    /// Raised by SetPostcardSketch's load callback with the loaded sprite.
    /// </summary>
    public event Action<Sprite> OnSketchUpdated;
       #region field reports data 

        /// <summary>
        /// Creates the list if it does not exist yet, so the first call works on a fresh component.
        /// </summary>
        public void ResetFieldReportData()
        {
            if (fieldReportDataList == null)
            {
                fieldReportDataList = new List<FieldReportData>();
            }
            
            fieldReportDataList.Clear();

            _currentFieldReportData = new FieldReportData();
        }

        /// <summary>
        /// Gets today's date from the field report ink function TodaysDate
        /// </summary>
        /// <returns></returns>
        internal string GetTodaysDate()
        {
            // Without a story there is nothing to evaluate, so the fixed fallback string is
            // returned, the same one used when the Ink function returns nothing.
            if (_inkStory == null) return "Aug_29";
            
            // Runs the Ink function TodaysDate and returns its result as text.
            var dateTime = _inkStory.EvaluateFunction("TodaysDate");
            if (dateTime == null)
            { 
                Debug.LogError("GetTodaysDate didn't get anything from TodaysDate ink function so returning Aug_29"); 
                return "Aug_29";
            }
            else
            {
                return dateTime.ToString();
            }
        }

        /// <summary>
        /// Tells the DataModel that the Field Report is over.
        /// </summary>
        public void CompleteCurrentFieldReport(int newPoliceDistance = 0)
        {
            // Needs fieldReportDataList to exist, from ResetFieldReportData or a loaded save. The
            // default argument of 0 sets the distance so that HavePoliceCaughtYou then returns
            // true.
            fieldReportDataList.Add(_currentFieldReportData);
            _currentFieldReportData = new FieldReportData();
            _policeDistance = newPoliceDistance;
        }

        private bool HavePoliceCaughtYou()
        {
            return policeDistance <= 0;
        }
        
        internal void ResetPoliceDistance()
        {
            _policeDistance = START_POLICE_DISTANCE;
        }

        #endregion
        
        #region Set Language
        
        /// <summary>
        /// Picks the correct ink file based on the language
        /// </summary>
        public void SetCurrentLanguageFromMenu(Language newLanguage)
        {
            // Stores the choice under the detector's PlayerPrefs key as an int, then restarts
            // story A, which also resets the counters in SetGameVars.
            PlayerPrefs.SetInt(LanguageDetect.LanguageDetectKey, (int) newLanguage);
            
            Language = LanguageManager.Instance.GetLanguageData(newLanguage);
            InitialiseStory(GameStoryType.A);
            
            var eventName = "LanguageEvent";
            var eventData = new Dictionary<string, object>()
            {
                { "Language", Language.Language.ToString() },
                { "LanguageFromSet", true }                
            };

            AnalyticsEvent.Custom(eventName, eventData);
        }
        
        /// <summary>
        /// Sets only the language data and sends analytics; the story is built later, for example
        /// by Awake after detection.
        /// </summary>
        public void SetCurrentLanguageFromDetect(Language newLanguage)
        {            
            Language = LanguageManager.Instance.GetLanguageData(newLanguage);
            
            var eventName = "LanguageEvent";
            var eventData = new Dictionary<string, object>()
            {
                { "Language", Language.Language.ToString() },
                { "LanguageFromDetect", true }                
            };

            AnalyticsEvent.Custom(eventName, eventData);
        }
        
        
        public void SetCurrentLanguage(GameStoryType gameStoryType)
        {
            // Only InkFileA is checked; the other story files and the constants file are
            // dereferenced without a null check.
            if (Language.InkFileA == null)
            {
                Debug.LogError("No Ink file found!");
                return;
            }
            
            switch (gameStoryType)
            {
                case GameStoryType.A:
                    _inkStory = new Story(Language.InkFileA.ToString());
                    break;
                case GameStoryType.B:
                    _inkStory = new Story(Language.InkFileB.ToString());
                    break;
                case GameStoryType.C:
                    _inkStory = new Story(Language.InkFileC.ToString());
                    break;
                case GameStoryType.D:
                    _inkStory = new Story(Language.InkFileD.ToString());
                    break;
            }
            
            // The constants story is rebuilt on every call, so GetInkVar reads constants in the
            // new language.
            _inkConstStory = new Story(Language.InkConstFile.ToString());

            TMP_StyleSheet.LoadStyleSheetResource(Language.StyleSheet);
            DataDump.Instance.RefreshComponentData();

            OnLanguageChange.Invoke();
            
            // update the journal to reflect the new language
            journalData.RefreshAfterLanguageChange();

        }
        
        [InfoBox("Language Tests", InfoMessageType.Info)]
        public Language LanguageToSwitch;
        
        /// <summary>
        /// Editor-only test via an Odin button; unlike SetCurrentLanguageFromMenu it saves no
        /// preference and sends no analytics.
        /// </summary>
        [Button("Test Language Switch")]
        public void TestSwitchLanguage()
        {
            Language = LanguageManager.Instance.GetLanguageData(LanguageToSwitch);
            InitialiseStory(GameStoryType.A);
        }
        
        

        #endregion

        /// <summary>
        /// Always returns true; SceneDirector does the actual map entry.
        /// </summary>
        internal bool OpenMap(bool additional = false)
        {
            SceneDirector.Instance.EnterMapState(additional);  
            
            return true;
        }


        #region Saving and Loading
        
        /// <summary>
        /// Get the relevant data from the DataModel
        /// </summary>
        /// <returns>Returns a dictionary of DataModel parts</returns>
        public Dictionary<SaveReferenceType, string> GetDataModelData()
        {

            // Each value is serialized with the save manager's FullSerializer instance and stored
            // as compact JSON under its own key. AssertSuccessWithoutWarnings throws on any
            // failure or warning, so one bad value aborts the whole save.
            Dictionary<SaveReferenceType, string> dataModelDataDict = new Dictionary<SaveReferenceType, string>();

            fsData serialisedData;
            
            // Add our current field report data
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(FieldReportData), _currentFieldReportData, out serialisedData).AssertSuccessWithoutWarnings();
            dataModelDataDict.Add(SaveReferenceType.DM_CurrentFieldReportData, fsJsonPrinter.CompressedJson(serialisedData));
            
            // Add our field report data
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(List<FieldReportData>), fieldReportDataList, out serialisedData).AssertSuccessWithoutWarnings();
            dataModelDataDict.Add(SaveReferenceType.DM_FieldReportData, fsJsonPrinter.CompressedJson(serialisedData));
            
            // Save the current police distance
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(int), _policeDistance, out serialisedData).AssertSuccessWithoutWarnings();
            dataModelDataDict.Add(SaveReferenceType.DM_PoliceDistance, fsJsonPrinter.CompressedJson(serialisedData));
            
            // Save the current story act
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(int), CurrentAct, out serialisedData).AssertSuccessWithoutWarnings();
            dataModelDataDict.Add(SaveReferenceType.DM_CurrentAct, fsJsonPrinter.CompressedJson(serialisedData));
            
            // Save the current disableTutorials
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(bool), disableTutorials, out serialisedData).AssertSuccessWithoutWarnings();
            dataModelDataDict.Add(SaveReferenceType.DM_DisableTutorials, fsJsonPrinter.CompressedJson(serialisedData));
            
            // Save Taptic Vibration flag
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(bool), TapticButton.VibrationDisabled, out serialisedData).AssertSuccessWithoutWarnings();
            dataModelDataDict.Add(SaveReferenceType.DM_TapticButtonVibrationDisabled, fsJsonPrinter.CompressedJson(serialisedData));

            // Save our visited routes
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(List<Route>), VisitedRoutes, out serialisedData).AssertSuccessWithoutWarnings();
            dataModelDataDict.Add(SaveReferenceType.DM_VisitedRoutes, fsJsonPrinter.CompressedJson(serialisedData));
            
            // Save the completed stories 
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(List<string>), CompletedStories, out serialisedData).AssertSuccessWithoutWarnings();
            dataModelDataDict.Add(SaveReferenceType.DM_CompletedStories, fsJsonPrinter.CompressedJson(serialisedData));
            
            return dataModelDataDict;
        }
        
        /// <summary>
        /// Sets the dataModel instance fields and serialized info from a dictionary of stored values
        /// </summary>
        /// <param name="dataModelDataDict">Formatted as being parsed by the class itself</param>
        public void SetDataModelData(Dictionary<SaveReferenceType, string> dataModelDataDict)
        {
            // Each key is read with the indexer, so a dictionary lacking any of the eight keys
            // written by GetDataModelData throws KeyNotFoundException partway through, leaving the
            // earlier fields already overwritten.
            fsData retrieved = fsJsonParser.Parse(dataModelDataDict[SaveReferenceType.DM_CurrentFieldReportData]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(retrieved, ref _currentFieldReportData).AssertSuccessWithoutWarnings();

            retrieved = fsJsonParser.Parse(dataModelDataDict[SaveReferenceType.DM_FieldReportData]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(retrieved, ref fieldReportDataList).AssertSuccessWithoutWarnings();
            
            retrieved = fsJsonParser.Parse(dataModelDataDict[SaveReferenceType.DM_PoliceDistance]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(retrieved, ref _policeDistance).AssertSuccessWithoutWarnings();
            
            retrieved = fsJsonParser.Parse(dataModelDataDict[SaveReferenceType.DM_CurrentAct]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(retrieved, ref CurrentAct).AssertSuccessWithoutWarnings();
            
            retrieved = fsJsonParser.Parse(dataModelDataDict[SaveReferenceType.DM_DisableTutorials]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(retrieved, ref disableTutorials).AssertSuccessWithoutWarnings();
            
            retrieved = fsJsonParser.Parse(dataModelDataDict[SaveReferenceType.DM_TapticButtonVibrationDisabled]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(retrieved, ref TapticButton.VibrationDisabled).AssertSuccessWithoutWarnings();

            retrieved = fsJsonParser.Parse(dataModelDataDict[SaveReferenceType.DM_VisitedRoutes]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(retrieved, ref VisitedRoutes).AssertSuccessWithoutWarnings();
            
            // matches up the deserialized visited routes to the route instances of the current map.
            for (var i = 0; i < VisitedRoutes.Count; i++)
            {
                if (VisitedRoutes[i] != null)
                {
                    VisitedRoutes[i] = GetRouteByInkLink(VisitedRoutes[i].InkLink);
                }
            }

            retrieved = fsJsonParser.Parse(dataModelDataDict[SaveReferenceType.DM_CompletedStories]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(retrieved, ref CompletedStories).AssertSuccessWithoutWarnings();
        }


        #endregion

        /// <summary>
        /// A linear search over every route of every location on CurrentMap; the first route with a
        /// matching InkLink wins, and null comes back when none matches.
        /// </summary>
        private Route GetRouteByInkLink(string inkLink)
        {
            for (var j = 0; j < CurrentMap.Locations.Count; j++)
            {
                var loc = CurrentMap.Locations[j];
                for (var i = 0; i < loc.Routes.Count; i++)
                {

                    // An exception raised for one route is logged and skipped, so the search
                    // carries on with the next route.
                    try
                    {
                        if (loc.Routes[i] != null && loc.Routes[i].InkLink == inkLink)
                        {
                            return loc.Routes[i];
                        }
                    }
                    catch
                    {
                        Debug.Log("Error with route");
                    }
                }
            }

            return null;
        }
    }
}
