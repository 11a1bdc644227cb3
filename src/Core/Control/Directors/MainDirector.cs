/*
 * Drives the game from an Ink story. InkLoop reads the tags on the story's current line and sorts
 * them: names listed in TagsImmediatePriority go to CurrentPriorityTags, and the rest go to
 * CurrentTagsQueue. ParseTag then dispatches each tag to its handler in TagsToActions. Handlers
 * such as RequestLocation, RequestPostcard, RequestRoutes, RequestNewspaper and RequestTappables
 * only switch CurrentInkMode; InkLoop then handles that mode, continuing the story and building
 * routes, postcards, newspapers or tappables through DataModel. A mode ends through TagComplete,
 * which resets the mode to None and re-enters InkLoop, while player choices come back in through
 * RequestChoice. StartGame and JumpToLocation run ClearGameStates before the loop, so no queued
 * tags or mode survive from an earlier run.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Models;
using Core.Arch.Utilities;
using Core.Objects.Classes;
using Core.Objects.Scripts;
using Core.Control.Controllers;
using Ink;
using Ink.Runtime;
using Core.ScriptableObjects;
using Core.ScriptableObjects.Tutorials;
using Core.Arch.Extensions;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Analytics;

namespace Core.Control.Directors
{
    //these are all tags actions
    public class MainDirector : Singleton<MainDirector>
    {
        /// <summary>
        /// Separates several arguments inside the single string an Ink tag passes to its handler;
        /// DoSendMessage splits on it, so the data Note^Hello becomes the two arguments Note and
        /// Hello.
        /// </summary>
        public const char PARAMETER_DELIMITER = '^';

        #region Public Variables

        /// <summary>
        /// Tags from the current Ink line whose name is in TagsImmediatePriority. In a mode other
        /// than None they are parsed at the start of the pass, even while the story waits on
        /// choices, and then cleared. In None mode the list is emptied at the top of each pass.
        /// </summary>
        public List<string> CurrentPriorityTags = new List<string>();
        /// <summary>
        /// Ordinary tags waiting to be parsed one at a time from the front while CurrentInkMode is
        /// None. In Postcard mode it also holds the line's tags, so image and audio tags can be
        /// pulled out before the text is added.
        /// </summary>
        public List<string> CurrentTagsQueue = new List<string>();
        /// <summary>
        /// Tags of the last line queued in None mode. InkLoop returns early when the current tags
        /// equal this list in sequence. ClearGameStates empties it so a new run starts without a
        /// match.
        /// </summary>
        private List<string> LastProcessedTags = new List<string>();

        /// <summary>
        /// These are the mapping between a tag from ink and a function in MainDirector.
        /// </summary>
        [NonSerialized]
        [Header("Ink Tag Settings")]
        Dictionary<string, Action<string>> TagsToActions;

        /// <summary>
        /// These are tags that should happen immediately even if we are waiting on Choices to be made. For example, sending a message, playing a sound, etc, should happen ASAP when tag is processed.
        /// </summary>
        List<string> TagsImmediatePriority;

        [Header("Debug Settings")]
        [FormerlySerializedAs("OverrideScenario")]
        public Location OverrideLocation;

        public bool ImmediateLoadDataFile;
        /// <summary>
        /// Shown and hidden by scaling its transform in OpenDebugMenu and CloseDebugMenu, not by
        /// activating the object.
        /// </summary>
        public GameObject DebugMenu;

        [HideInInspector]
        public bool ShouldSave;

        /// <summary>
        /// Current stage of the tag-driven loop. The Request tag handlers set it, InkLoop reads it
        /// to pick its branch, ShouldLocationTransitionWait reads it too, and TagComplete and
        /// ClearGameStates reset it to None.
        /// </summary>
        [Header("Ink Runtime Settings")]
        [ReadOnly]
        public InkMode CurrentInkMode;

        #endregion

        /// <summary>
        /// Used only by SetStingToPlay.
        /// </summary>
        [SerializeField]
        private MusicStingPlaying _musicStingPlaying;

        /// <summary>
        /// Plays foley for PlayAudio tags and holds the current foley loop set through
        /// SetCurrentFoleyLoop.
        /// </summary>
        [SerializeField]
        private LocationAudio _locationAudio;

        /// <summary>
        /// Set by the EndGame tag and not cleared anywhere in this class; while it is true,
        /// ShouldLocationTransitionWait returns true.
        /// </summary>
        public bool EndingGame;

        #region Data Managers

        /// <summary>
        /// Its events are subscribed in StartGame only when DataModel does not disable tutorials.
        /// </summary>
        [Header("Data Managers")]
        public TutorialManager TutorialManager;
        /// <summary>
        /// Cleared in StartGame, and written each time a SetLocation tag loads a location
        /// successfully.
        /// </summary>
        public SaveManager SaveManager;

        #endregion

        #region Debug/Cheats

        /// <summary>
        /// Inspector cheat target; JumpToLocation sends the story to this location's intro knot.
        /// </summary>
        [InfoBox("Location Jump")]
        [ValueDropdown("GetLocations")] public Location JumpLocation;
        #endregion

        #region Initialisation

        /// <summary>
        /// Logging is turned on only in debug builds. The tag tables are built here, before any
        /// InkLoop can run, because ParseTag and InkLoop both read them.
        /// </summary>
        protected override void Awake()
        {
            Debug.unityLogger.logEnabled = Debug.isDebugBuild;
            base.Awake();
            SetupTagsToActions();
            Application.targetFrameRate = 600;
            // Keeps the device screen from dimming or sleeping while the game runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        /// <summary>
        /// Starts a new run from scratch. It sends analytics, wipes the save, hooks up tutorials if
        /// they are enabled, resets the postcard index and clears director and DataModel state. It
        /// then loads the chosen story and enters InkLoop in None mode, so the first line's tags
        /// are dispatched.
        /// </summary>
        public void StartGame(GameStoryType gameStoryType)
        {
            AnalyticsEvent.GameStart();
            AnalyticsEvent.TutorialStart();
            SaveManager.ClearSave();

            if (!DataModel.Instance.disableTutorials)
            {
                TutorialManager.SubscribeEvents();
            }

            //temporary stuff until we can make this saveable
            Postcard.CurrentPostcardIndex = -1;

            // Clearing before InitialiseStory means no queued tags, last-processed tags or mode
            // from a previous run reach the new story.
            ClearGameStates();
            DataModel.Instance.InitialiseStory(gameStoryType);
            CurrentInkMode = InkMode.None;
            InkLoop();
        }


        #endregion

        #region Ink Loop

        /// <summary>
        /// Recursive driver of the story. In None mode it queues the current line's tags, parses
        /// one ordinary tag per call and recurses until the queue is empty; a tag that sets a mode
        /// makes the next call take the other branch. In any other mode it first runs priority tags
        /// and then handles the mode. Handling usually means continuing the story and recursing, or
        /// ending with TagComplete, which re-enters this method in None mode.
        /// </summary>
        public void InkLoop()
        {
            var story = DataModel.Instance.InkStory;

            if (CurrentInkMode == InkMode.None)
            {
                //this is effectively purging priority tags that were never addressed
                CurrentPriorityTags.Clear();

                // New tags are read only once the queue is drained, so all of one line's tags are
                // parsed before the next line's are taken.
                if (CurrentTagsQueue.Count == 0 && story.currentTags.Count > 0)
                {
                    //we arrived to a new point in the story without any choices so we process it fully
                    //Check if everything is still the same from the last time we got here

                    //this prevents us processing the same sections of Ink twice in a row
                    //presumably something happens in story.Continue() that resets the tags, as I can't replicate without these checks
                    if (story.currentTags.SequenceEqual(LastProcessedTags))
                    {
                        // Returning here skips both the queueing and the parse below, so the loop
                        // halts until a choice or continue moves the story on.
                        return;
                    }

                    LastProcessedTags = story.currentTags;

                    // Example: for the tags SendMessage(Hi^There) and SetLocation(Town), the first
                    // goes to CurrentPriorityTags and the second to CurrentTagsQueue.
                    foreach (var tag in story.currentTags)
                    {
                        //the [0] is there because sometimes the arguments can be in the tag
                        if (TagsImmediatePriority.Contains(tag.Split('(')[0]))
                        {
                            // Held for the other branch; if the mode is still None on the next
                            // call, these are cleared without being parsed.
                            CurrentPriorityTags.Add(tag);
                        }
                        else
                        {
                            CurrentTagsQueue.Add(tag);
                        }
                    }
                }

                // The tag is removed from the front before parsing, so a handler that re-enters
                // InkLoop does not meet it again. The recursion then parses the next tag or takes
                // the branch for the mode the tag set.
                if (CurrentTagsQueue.Count > 0)
                {
                    var currentTag = CurrentTagsQueue[0];
                    CurrentTagsQueue.RemoveAt(0);
                    ParseTag(currentTag);
                    InkLoop();
                }
                else if (story.canContinue)
                {
                    //we couldn't get a single tag, an error has likely occured
                    LogInkError($"First line that should contain tags : {story.currentText}");
                    // With no tags to act on, the story advances one line and the loop retries;
                    // the recursion stops once a line with tags appears or the story cannot
                    // continue.
                    story.Continue();
                    InkLoop();
                }
            }
            else
            {
                // Priority tags already held are skipped so they do not run twice in this pass.
                foreach (var tag in story.currentTags)
                {
                    if (TagsImmediatePriority.Contains(tag.Split('(')[0]) && !CurrentPriorityTags.Contains(tag))
                    {
                        CurrentPriorityTags.Add(tag);
                    }
                }

                foreach (var tag in CurrentPriorityTags)
                {
                    ParseTag(tag);
                }

                // Cleared after parsing; later passes read priority tags again from whatever line
                // the story is then on.
                CurrentPriorityTags.Clear();

                switch (CurrentInkMode)
                {
                    case InkMode.Newspaper:
                        // A fresh Newspaper is made when none exists or the previous one was
                        // already shown, so text is never added to a played paper.
                        if (DataModel.Instance.Newspaper == null || DataModel.Instance.Newspaper.WasPlayed)
                        {
                            //All good here. Create Newspaper
                            DataModel.Instance.Newspaper = new Newspaper();
                        }

                        // More than one collected string plus tags on the current line ends the
                        // gathering. The paper is opened if no transition is running and the
                        // location has in-location newspapers. The story is not continued either
                        // way, so the loop stops in Newspaper mode.
                        if (DataModel.Instance.Newspaper.StringCount() > 1 && story.currentTags.Count > 0)
                        {
                            //we have more than one string sitting around waiting for the paper, stop accumulating to prevent bugs
                            // we don't want to jump to the newspaper when we are in menus or during transitions, because we will end up in our first location
                            if (!LocationController.Instance.BackgroundTransition.inTransition && DataModel.Instance.AtLocation.HasInLocationNewspapers)
                            {
                                SceneDirector.Instance.EnterNewspaperState(false);
                            }
                        }
                        else
                        {
                            //we're going to add this even if we won't load the paper, in case there are options left
                            DataModel.Instance.Newspaper.AddTo(story.currentText);
                            // Running out of story while gathering means no tag ever ended the
                            // newspaper; the error is logged and the loop stops still in Newspaper
                            // mode.
                            if (!story.canContinue)
                            {
                                LogInkError(
                                    "Newspaper tag found founds - This means the Ink is malformed. It's likely you've forgotten a SetLocationTappables.");
                                break;
                            }

                            // Each continued line is added on the next call, until the check above
                            // finds the following tagged line.
                            story.Continue();
                            InkLoop();
                        }

                        break;
                    case InkMode.Location:
                        //We have set the current location from Ink, time to build the map and initalise the location

                        if (LocationController.Instance != null)
                        {
                            // SetupLocation is skipped when no LocationController exists, but the
                            // map state is still updated. This branch calls no TagComplete, so the
                            // mode stays Location until another tag or TagComplete changes it.
                            LocationController.Instance.SetupLocation();
                        }

                        DataModel.Instance.UpdateMapState();

                        break;
                    case InkMode.Postcard:

                        //we have finished building up the field report, we can now add it to our data-model. this will save it to disk in playerprefs.


                        //this loop is pretty gross, but it is needed because we have to process all the 
                        //image commands before adding the strings to the field report


                        //not stinging tags are presumably setsketch() and addcharacter() and addbackdrop()

                        string setSketchTag = "SetImage";
                        // Queued tags starting with these names run now; every other queued tag
                        // waits for the None-mode pass after TagComplete.
                        string playAudioTag = "PlayAudio";
                        
                        // The queue is refilled from the line only when empty. Priority tags,
                        // already parsed above, are left out, and so is the exact text
                        // SetPostcard(), so parsing it later does not call RequestPostcard again.
                        if (CurrentTagsQueue.Count == 0)
                        {
                            CurrentTagsQueue.AddRange(story.currentTags.
                                Where(t => !TagsImmediatePriority.Contains(t.Split('(')[0]) && t != "SetPostcard()"));
                        }

                        // Walking backwards lets RemoveAt drop matches without shifting the
                        // indices still to visit, and runs matches in reverse tag order. Example:
                        // [SetImage(a), X, PlayAudio(b)] parses PlayAudio(b), then SetImage(a),
                        // and leaves [X].
                        for (int i = CurrentTagsQueue.Count - 1; i >= 0; i--)
                        {
                            if (CurrentTagsQueue[i].StartsWith(setSketchTag) || CurrentTagsQueue[i].StartsWith(playAudioTag))
                            {
                                ParseTag(CurrentTagsQueue[i]);
                                CurrentTagsQueue.RemoveAt(i);
                            }
                        }

                        // Each pass through this branch adds the text of one line.
                        DataModel.Instance.AddToPostcard(story.currentText);

                        if (DataModel.Instance.InkCanContinue())
                        {
                            //for some reason some dialogue is not wrapped with a (TAP) but instead just appearing in newspaper
                            story.Continue();
                            InkLoop();
                            break;
                        }

                        // Once the text is exhausted, a postcard-complete choice is added and
                        // TagComplete returns the loop to None mode. Otherwise the open choices
                        // become stamps and the mode stays Postcard.
                        Choice completeChoice = DataModel.Instance.InkFindPostcardCompleteChoice();

                        if (completeChoice != null)
                        {
                            DataModel.Instance.AddToPostcard(completeChoice);
                            TagComplete();
                        }
                        else
                        {
                            DataModel.Instance.CurrentInkChoicesIntoStamps();
                        }

                        // Whether the map is present and active picks which EnterPostcardScene
                        // call is made.
                        if (DataModel.Instance.ShouldIOpenThePostcard())
                        {
                            if(MapController.Instance != null && MapController.Instance.gameObject.activeInHierarchy)
                            {
                                SceneDirector.Instance.EnterPostcardScene();
                            }
                            else
                            {
                                SceneDirector.Instance.EnterPostcardScene(false);
                            }
                        }
                        break;
                    case InkMode.Route:

                        // Routes are read from the choices where the content ends, so any
                        // remaining lines are continued first.
                        if (DataModel.Instance.InkCanContinue())
                        {
                            story.Continue();
                            InkLoop();
                            break;
                        }

                        DataModel.Instance.PotentialRoutes.Clear();
                        // Counts only routes that matched, starting at 1, to name the Ink
                        // variables read for unset values. Example: the second matched choice
                        // reads _Route2R and _Route2T.
                        int currentRoute = 1;
                        foreach (var choice in DataModel.Instance.InkCurrentChoices())
                        {
                            // split[0] holds the comma-separated parameters and split[1] the text
                            // shown for the route. The first parameter, trimmed, is appended to
                            // the location name. Example: location Town with parameter ' North'
                            // looks up TownNorth.
                            string[] split = choice.text.SplitParsedTextFromString();

                            var parameters = split[0].Split(',');

                            Route route = DataModel.Instance.AtLocation.GetRouteByInkLink(DataModel.Instance.AtLocation.Name + parameters[0].Trim());

                            // Choices with no matching route are skipped without using up a route
                            // number.
                            if (route == null) continue;

                            route.RelatedInkChoice = choice;
                            route.Data.Text = split[1];
                            // A risks value of -1 and a threatLevel of COUNT mark values not set
                            // on the route, which are then read from Ink; values already set are
                            // kept.
                            if (route.Data.risks == -1)
                                route.Data.risks = DataModel.Instance.GetInkVar<int>("_Route" + currentRoute + "R");
                            if (route.Data.threatLevel == RouteData.ThreatLevels.COUNT)
                                route.Data.threatLevel = (RouteData.ThreatLevels)DataModel.Instance.GetInkVar<int>("_Route" + currentRoute + "T");

                            // Recalculated only after risks and threat level are final.
                            route.Data.CalculateFromRiskAndThreats();

                            DataModel.Instance.PotentialRoutes.Add(route);
                            currentRoute++;
                        }

                        DataModel.Instance.UpdateMapState();

                        // The map opens by itself only when routes are required and the current
                        // location has AutoTriggerMap set.
                        if (DataModel.Instance.mapState == MapStates.RoutesRequired	&& DataModel.Instance.AtLocation != null && DataModel.Instance.AtLocation.AutoTriggerMap)
                        {
                            RequestMap("");
                        }

                        // Routes are finished in this single pass, so the mode returns to None at
                        // once.
                        TagComplete();
                        break;
                    case InkMode.Tappables:
                        // Tappables are set up only once the story stops at choices; if it can
                        // still continue, nothing is bound, but TagComplete still ends the mode.
                        if (!DataModel.Instance.InkCanContinue())
                        {
                            DataModel.Instance.LocationController.SetupTappables();

                            //this bit associates tappables with Ink choices
                            foreach (Choice choice in story.currentChoices)
                            {
                                var found = false;
                                foreach (var tappable in DataModel.Instance.AtLocation.Tappables)
                                {
                                    // The parsed choice text must equal a tappable's Name exactly;
                                    // the first match receives the choice and the search stops.
                                    string parsedTappable = choice.text.SplitParsedTextOnly();
                                    if (tappable.Name == parsedTappable)
                                    {
                                        tappable.RelatedInkChoice = choice;
                                        found = true;
                                    }

                                    if (found) break;
                                }

                                // Unmatched choices are only logged, and the remaining choices are
                                // still bound.
                                if (!found)
                                {
                                    LogInkError("Tappable of name " + choice.text +
                                              " was not found for Location " + DataModel.Instance.AtLocation.Name);
                                }
                            }
                        }

                        TagComplete();
                        break;
                }
            }
        }

        #endregion

        #region Ink Loop Related Processes

        /// <summary>
        /// Tag Complete - Location requests are key to Ink Loop cycle, and must end after completion in one of the two ways
        /// <para>After invocation, you must call Ink Loop to progress the story.</para>
        /// <para>Suppose Loading a Location after having completed a Postcard.</para>
        /// <para>Order of events: Time passes -> TriggerEvent(Location) -> Story.Continue() -> we recieve tags from Ink, including Location tags [Sets CurrentResponseType]</para>
        /// <para>Series of tags are added to the queue -> RecieveTagsFromInk(All Tags) [Safety: Postcard tags are removed]</para>
        /// <para>Order of tag processing: Background > Character(s) > Sound(s) > Newspaper(s) > EndOfContentDataMarker > Location</para>
        /// <para>Location > RecieveTagsFromInk(Empty) -> TriggerEvent(Processing Complete) -> ProgressStory(Now empty)                   </para>
        /// <para>This request uses the current ink tags and creates a response to from the tags after all preceding Content Tags.</para>
        /// <para>The Object to be created is decided by: Inkmode CurrentResponseType in MainDirector.</para>
        /// <para>After creation, the item is activated after everything has completed.</para>
        /// <para>When a tap event occurs - someone clicks on a location button, I call a different Location Request with one argument. See OnLocationTap</para>
        /// </summary>
        public void TagComplete()
        {
            // The mode is reset before re-entering InkLoop, so the loop takes the None branch and
            // resumes the tag queue. The map state is refreshed only after that whole recursion
            // returns.
            CurrentInkMode = InkMode.None;
            InkLoop();
            DataModel.Instance.UpdateMapState();
        }

        #endregion

        /// <summary>
        /// Opens the newspaper only while Newspaper mode is active and its paper exists and has not
        /// been played yet.
        /// </summary>
        public void OpenNewspaperIfAvailable()
        {
            if (Instance.CurrentInkMode == InkMode.Newspaper && DataModel.Instance.Newspaper != null && !DataModel.Instance.Newspaper.WasPlayed)
            {
                SceneDirector.Instance.EnterNewspaperState(false);
            }
        }

        /// <summary>
        /// Return true if this location wait, until it is allowed to trigger.
        /// This does NOT affect InkLoop.
        /// </summary>
        /// <returns></returns>
        public bool ShouldLocationTransitionWait()
        {
            // True in Postcard, Route and Newspaper modes; the None, Location and Tappables modes
            // do not hold a transition back.
            var atAnActLocation = CurrentInkMode != InkMode.Location && CurrentInkMode != InkMode.None && CurrentInkMode != InkMode.Tappables;

            // I don't think we're really using this anymore?
            var atPostcardLocation = PostcardController.Instance != null && PostcardController.Instance.gameObject.activeInHierarchy;

            return atAnActLocation || atPostcardLocation || ActTitleController.Open || EndingGame;
        }

        /// <summary>
        /// Splits on parentheses and drops empty pieces. SetLocation(Town) gives the name
        /// SetLocation and the data Town, while SetRoutes() gives SetRoutes with empty data.
        /// Anything after the second piece is ignored, and unknown names are logged rather than
        /// thrown.
        /// </summary>
        private void ParseTag(string currentTag)
        {
            var tagSplitter = new[] { "(", ")" };

            string[] splitTag = currentTag.Split(tagSplitter, StringSplitOptions.RemoveEmptyEntries);
            var tagName = splitTag[0];
            var tagData = splitTag.Length > 1 ? splitTag[1] : "";

            if (TagsToActions.ContainsKey(tagName))
            {
                TagsToActions[tagName](tagData);
            }
            else
            {
                LogInkError($"Found tag '{tagName}' is malformed or has no corresponding function");
            }
        }

        #region Ink Tag Actions

        #region Save Management

        /// <summary>
        /// Only a successful LoadLocation changes the mode; on failure the previous mode is kept
        /// and no save is written.
        /// </summary>
        public void RequestLocation(string input)
        {
            CurrentInkMode = DataModel.Instance.LoadLocation(input) ? InkMode.Location : CurrentInkMode;
            
            // Making a save point here means that our current saves are not mid-transit between locations - this also simplifies the state of the game and will hopefully remove
            // some unknown bugs such as the locations loading in an incorrect order when restoring from a Save at midnight.
            if (CurrentInkMode == InkMode.Location)
                SaveManager.SaveGame(DataModel.Instance.CurrentGameStoryType);
        }

        /// <summary>
        /// Registered as the SetLocationTappables handler; the input is ignored, and InkLoop binds
        /// the tappables once the story reaches its choices.
        /// </summary>
        public void RequestTappables(string input)
        {
            CurrentInkMode = InkMode.Tappables;
        }

        /// <summary>
        /// Same mode switch as RequestLocation, but without the save point.
        /// </summary>
        public void RequestLocationTappables(string input)
        {
            CurrentInkMode = DataModel.Instance.LoadLocation(input) ? InkMode.Location : CurrentInkMode;
        }

        /// <summary>
        /// Postcard mode is entered only if LoadPostcard succeeds; otherwise the mode is kept.
        /// </summary>
        public void RequestPostcard(string input)
        {
            CurrentInkMode = DataModel.Instance.LoadPostcard(input) ? InkMode.Postcard : CurrentInkMode;
        }

        /// <summary>
        /// Handler for SetImage tags; in Postcard mode these run before the line's text is added.
        /// </summary>
        public void RequestImage(string input)
        {
            DataModel.Instance.SetPostcardSketch(input);
        }


        #endregion

        #region Misc


        /// <summary>
        /// With one argument, the Messenger_Note Ink variable becomes the first argument and the
        /// given text the second. A third argument names an icon in the message atlas.
        /// </summary>
        public void DoSendMessage(string input)
        {
            //I tried to use regex for this, but it wasn't working, if you can get it working that would look a lot neater.
            string[] messageInputs = input.Split(PARAMETER_DELIMITER);

            if (messageInputs.Length < 2) //this tag expects there will always be two inputs, but when we localize, we will accidentally remove the note player.
            {
                messageInputs = new[]
                    {DataModel.Instance.GetInkVar<string>("Messenger_Note"), messageInputs[0]};
            }

            Sprite medalSprite = null;
            // The message is shown only in the load's Completed callback, so it appears once the
            // sprite is ready rather than at once.
            if(messageInputs.Length > 2)
            {
                // Optionally will have an icon as the 3rd argument.
                Addressables.LoadAssetAsync<Sprite>($"MessageIconsAtlas[{messageInputs[2]}]").Completed += (AsyncOperationHandle<Sprite> handle) =>
                {
                    medalSprite = handle.Result;

                    MessagePresenter.ShowTimed(messageInputs[0], messageInputs[1], ":", 4f + messageInputs[1].Length / 51f, medalSprite);
                };
            }
            else
            {
                // The timed value grows with the body length: a 102-character body gives 4 +
                // 102/51 = 6.
                MessagePresenter.ShowTimed(messageInputs[0], messageInputs[1], ":", 4f + messageInputs[1].Length/51f, medalSprite);
            }
        }

        /// <summary>
        /// Records one clue and zero misdirections against the current postcard index, then shows
        /// the footprint warning once its icon has loaded.
        /// </summary>
        public void DoAddClue(string input)
        {
            DataModel.Instance.currentFieldReportData.AddPostcard(Postcard.CurrentPostcardIndex, 1, 0);

            Utilities.DebugFunction(input);

            Sprite medalSprite = null;
            Addressables.LoadAssetAsync<Sprite>("MessageIconsAtlas[Footprint]").Completed += (AsyncOperationHandle<Sprite> handle) =>
            {
                medalSprite = handle.Result; 
                
                MessagePresenter.ShowTimed(DataModel.Instance.GetInkVar<string>("Messenger_Warning"), DataModel.Instance.GetInkVar<string>("Messenger_Footprint"), ":", 4f + DataModel.Instance.GetInkVar<string>("Messenger_Footprint").Length / 51f, medalSprite);
            };
        }

        /// <summary>
        /// Ends the game. Looks for this ink tag: EndGame(ID of Location that is Ink.Story style). 
        /// </summary>
        void DoEndGame(string input)
        {
            // From here on, EndingGame makes ShouldLocationTransitionWait return true.
            AnalyticsEvent.GameOver();
            EndingGame = true;
            DataModel.Instance.EndStory(input);
        }

        #endregion

        #region Route Management

        /// <summary>
        /// Called with a route the player chose on the map, outside the tag table; DataModel
        /// performs the move.
        /// </summary>
        public void RequestTakeRoute(Route route)
        {
            Debug.Log("Taking route");
            DataModel.Instance.TakeRoute(route);
        }
        
        /// <summary>
        /// The input is ignored, which is why InkLoop can pass an empty string. The method marks
        /// the map as opened automatically, raises OnMapOpenAuto and opens the map.
        /// </summary>
        public void RequestMap(string input)
        {
            DataModel.Instance.MapAutomaticallyOpened = true;
            GlobalEvents.Instance.Invoke(GlobalEvent.OnMapOpenAuto);
            DataModel.Instance.OpenMap(false);
        }

        /// <summary>
        /// Does not add Routes to queue, as it is entirely driven by response
        /// </summary>
        /// <param name="input"></param>
        public void RequestRoutes(string input)
        {
            // Only sets the mode; routes are built when InkLoop next runs in Route mode.
            CurrentInkMode = InkMode.Route;
        }

        /// <summary>
        /// Invoked only when Player taps a Route in the Map. 
        /// </summary>
        /// <param name="choice">The Ink response plucked from MainDirector Queue when player selects route</param>
        public void RequestChoice(Choice choice)
        {
            // If InkTakeChoice fails, the story is neither continued nor looped, so the director
            // keeps its current mode.
            if (!DataModel.Instance.InkTakeChoice(choice))
            {
                return; // something has happened, and we are no long able to take our choice, return.
            }

            DataModel.Instance.InkContinue();
            InkLoop();
        }

        #endregion

        #region Paper

        /// <summary>
        /// Only sets the mode; InkLoop's Newspaper branch gathers the lines that follow.
        /// </summary>
        public void RequestNewspaper(string input)
        {
            CurrentInkMode = InkMode.Newspaper;
        }

        #endregion

        #region Medals

        /// <summary>
        /// A priority tag, so it runs even while a mode waits on choices.
        /// </summary>
        void RequestUnlockStamp(string input)
        {
            AchievementManager.Instance.SetAchievementComplete(input);
        }

        #endregion

        /// <summary>
        /// Counterpart of DoAddClue: records zero clues and one misdirection, and shows the
        /// diversion message with its icon.
        /// </summary>
        void DoAddMisdirection(string input)
        {
            Utilities.DebugFunction(input);
            DataModel.Instance.currentFieldReportData.AddPostcard(Postcard.CurrentPostcardIndex, 0, 1);

            Sprite medalSprite = null;
            Addressables.LoadAssetAsync<Sprite>("MessageIconsAtlas[Diversion]").Completed += (AsyncOperationHandle<Sprite> handle) =>
            {
                medalSprite = handle.Result;

                MessagePresenter.ShowTimed(DataModel.Instance.GetInkVar<string>("Messenger_Note"), DataModel.Instance.GetInkVar<string>("Messenger_Diversion"), ":", 4f + DataModel.Instance.GetInkVar<string>("Messenger_Diversion").Length / 51f, medalSprite);
            };
        }

        /// <summary>
        /// The input is only passed to the debug helper; the police distance is reset regardless.
        /// </summary>
        void ResetCluesMisdirectionsAfterCapture(string input)
        {
            Utilities.DebugFunction(input);
            DataModel.Instance.ResetPoliceDistance();
        }

				/// <summary>
				/// Input is a clip name, optionally followed by a comma and loop, with spaces
				/// trimmed. Only an exact second word loop makes the foley repeat; for example '
				/// rain , loop ' plays rain looped.
				/// </summary>
				void RequestAudio(string input)
		    {
		        string[] parameters = input.Split(',');

            for (int i = 0; i < parameters.Length; i++)
            {
							parameters[i] = parameters[i].Trim();
            }

            if(parameters.Length == 0)
            {
                Debug.LogError("Request audio was sent a blank string");
                return;
            }

            bool shouldLoop = false;
            if (parameters.Length > 1)
            {
                shouldLoop = parameters[1] == "loop";
            }
            _locationAudio.PlayFoleyAudio(parameters[0], shouldLoop);
        }

        #endregion

        #region Core Director Functions

        #region Debug

        /// <summary>
        /// Scaling to one shows the menu while the object stays in whatever active state it had;
        /// CloseDebugMenu scales it to zero.
        /// </summary>
        public void OpenDebugMenu()
        {
            DebugMenu.transform.localScale = new Vector3(1, 1, 1);
        }

        public void CloseDebugMenu()
        {
            DebugMenu.transform.localScale = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Sets up a list that maps tags fired from ink to actions on the Main Director. 
        /// Only built once at start.
        /// Due to the way Ink functions, parameters in Ink can only be one String in length.
        /// To pass multiple arguments, use Parameter delimiter in between arguments Location Name^path
        /// Some Director commands support this and use string.split.
        /// </summary>
        void SetupTagsToActions()
        {
            // Keys are tag names as ParseTag extracts them, the text before the opening bracket.
            // Several tags can share a handler here, as SetLocationTappables uses
            // RequestTappables.
            TagsToActions = new Dictionary<string, Action<string>>()
            {
                    {"SetImage",                RequestImage},
                    {"SetLocation",             RequestLocation},
                    {"SetPostcard",             RequestPostcard},
                    {"SetRoutes",               RequestRoutes},                    
                    {"SetNewspaper",            RequestNewspaper},
                    {"SetLocationTappables",    RequestTappables},
                    {"OpenMap",                 RequestMap},
                    {"UnlockStamp",             RequestUnlockStamp},                    
                    {"SendMessage",             DoSendMessage},
                    {"AddClue",                 DoAddClue},
                    {"AddMisdirection",         DoAddMisdirection},
                    {"ResetCluesMisdirectionsAfterCapture",         ResetCluesMisdirectionsAfterCapture},
                    {"PlayAudio",               RequestAudio},
                    {"EndGame",                 DoEndGame}
            };

            // Matched against the tag text before its first bracket. These tags are kept out of
            // CurrentTagsQueue and run as soon as a mode pass sees them.
            TagsImmediatePriority = new List<string>()
            {
                "UnlockStamp",
                "SendMessage",
                "AddClue",
                "AddMisdirection",
                "ResetCluesMisdirectionsAfterCapture",
                "PlayAudio"
            };
        }

        /// <summary>
        /// The null-conditional calls skip any list that is null. The mode returns to None, so the
        /// next InkLoop starts by reading tags.
        /// </summary>
        public void ClearGameStates()
        {
            Utilities.DebugFunction();
            DataModel.Instance.ClearDataModelData();
            CurrentTagsQueue?.Clear();
            LastProcessedTags?.Clear();
            CurrentPriorityTags?.Clear();
            CurrentInkMode = InkMode.None;
        }


        #endregion

        /// <summary>
        /// Uses Debug.Log, so these reports appear only when logging is enabled, which Awake limits
        /// to debug builds. The context added is the current text when the story can continue, and
        /// otherwise the choice count and first choice.
        /// </summary>
        void LogInkError(string message)
        {
            var story = DataModel.Instance.InkStory;

            if (story.canContinue)
            {
                Debug.Log($"<color=purple><b>MainDir Ink Error</b>: {message}. Current Ink Text is: {story.currentText}</color>");
            }
            else
            {
                var firstChoiceText = story.currentChoices.Count > 0 ? story.currentChoices[0].text : "";
                Debug.Log($"<color=purple><b>MainDir Ink Error</b>: {message}. There are {story.currentChoices.Count} choices, of which the first is: '{firstChoiceText}'</color>");
            }
        }

        #endregion

        #region Sound

        public void SetStingToPlay(string locationName, string choicePath)
        {
            _musicStingPlaying.PlaySting(locationName, choicePath);
        }
        
        public void SetCurrentFoleyLoop(string clipName)
        {
            _locationAudio.SetCurrentFoleyLoop(clipName);
        }

        #endregion

        #region debug/cheat

        [Button("Jump to location")]
        public void JumpToLocation()
        {
            // The path is chosen before state is cleared and the loop restarted, so InkLoop begins
            // from the tags of that intro knot.
            DataModel.Instance.InkStory.ChoosePathString(JumpLocation.Name + ".intro");
          
            MainDirector.Instance.ClearGameStates();
            MainDirector.Instance.InkLoop();
        }
        
        /// <summary>
        /// None means the loop is working through queued tags; every other value is a stage that
        /// InkLoop handles on each pass until TagComplete or ClearGameStates returns it to None.
        /// </summary>
        public enum InkMode
        {
            None,
            Location,
            Postcard,
            Route,
            Tappables,
            Newspaper
        }

        /// <summary>
        /// Pairs a tag handler with the argument string it should receive.
        /// </summary>
        public class TagRequest
        {
            public TagRequest(Action<string> actionToRun, string parameters)
            {
                ActionToRun = actionToRun;
                Parameters = parameters;
            }

            public Action<string> ActionToRun;
            public string Parameters;
        }

        #endregion
    }
}
