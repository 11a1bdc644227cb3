/*
 * Schedules scene tutorials so that only one is current at a time. Each TutorialEventGroup ties a
 * global event to TutorialInstance entries, each paired with the TutorialScript that shows it once
 * that script registers. After SubscribeEvents, an on-group's event moves its Waiting tutorials
 * into the backlog, and an off-group's event ends the current one. Both then pick the
 * highest-priority backlog tutorial. CurrentTutorial is the shared state; scripts report in
 * through RegisterForPlay when enabled and RegisterAsFinished when disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.Control.Directors;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Core.ScriptableObjects.Tutorials
{
    public partial class TutorialEventGroup
    {
        [HideIf("GlobalEvent")]
        [VerticalGroup("Trigger")] [ListDrawerSettings(Expanded = true)]
        public GlobalEvent GlobalEvent;
        /// <summary>
        /// Keys are the tutorials this group starts or ends; a value stays null until the matching
        /// TutorialScript registers.
        /// </summary>
        [VerticalGroup("Tutorial")] [ListDrawerSettings(Expanded = true)]
        public Dictionary<TutorialInstance, TutorialScript> Tutorials;

        public TutorialEventGroup(GlobalEvent globalEvent, TutorialInstance instance)
        {
            GlobalEvent = globalEvent;
            Tutorials = new Dictionary<TutorialInstance, TutorialScript>();
            Tutorials.Add(instance, null);
        }

        public void TrySubscribeEvent(Action action)
        {
            GlobalEvents.Instance.AddListener(GlobalEvent, action);
        }

        public void UpdateScriptsToInstances(TutorialScript script)
        {
            // Iterates over a copy so that writing into Tutorials does not change the dictionary
            // being enumerated. Keys are compared to script.Tutorial with !=, not by name, and a
            // script whose tutorial is absent is ignored.
            foreach (var tutorial in new Dictionary<TutorialInstance, TutorialScript>(Tutorials))
            {
                if (tutorial.Key != script.Tutorial)
                    continue;

                Tutorials[script.Tutorial] = script;
            }
        }

        /// <summary>
        /// Matches by Name rather than by reference, returning the first match, or null when the
        /// group does not list the tutorial.
        /// </summary>
        public KeyValuePair<TutorialInstance, TutorialScript>? FindAndReturnInstance(TutorialInstance instance)
        {
            foreach (var pair in Tutorials)
            {
                if (pair.Key.Name == instance.Name)
                {
                    return pair;
                }
            }

            return null;
        }
    }
    
    [CreateAssetMenu(menuName = "Tutorials/TutorialContainer")]
    public class TutorialManager : SerializedScriptableObject
    {
        [TableList(ShowPaging = true, NumberOfItemsPerPage = 4)]
        public List<TutorialEventGroup> OnEventTriggers = new List<TutorialEventGroup>();
        [TableList(ShowPaging = true, NumberOfItemsPerPage = 4)]
        public List<TutorialEventGroup> OffEventTriggers = new List<TutorialEventGroup>();

        [TableList(ShowPaging = true, NumberOfItemsPerPage = 4)]
        public List<TutorialInstance> Tutorials = new List<TutorialInstance>();

        [ReadOnly][UsedImplicitly]
        public TutorialInstance CurrentTutorial;

        private void OnDisable()
        {
            TearDown();
        }

        /// <summary>
        /// Must run before any tutorial can trigger. Each lambda captures its own group, so every
        /// callback knows which group fired.
        /// </summary>
        public void SubscribeEvents()
        {
            foreach (var trigger in OnEventTriggers)
            {
                trigger.TrySubscribeEvent(() =>
                {
                    RequestTutorialOn(trigger);
                });
            }

            foreach (var trigger in OffEventTriggers)
            {
                trigger.TrySubscribeEvent(() =>
                {
                    RequestTutorialOff(trigger, false);
                });
            }
        }

        private void TearDown()
        {
            CurrentTutorial = null;

            foreach (var trigger in OnEventTriggers)
            {
                trigger.UnsubscribeEvent();
            }

            foreach (var trigger in OffEventTriggers)
            {
                trigger.UnsubscribeEvent();
            }
        }

        private void RequestTutorialOn(TutorialEventGroup onEventGroup)
        {
            // While a tutorial is current, on-events from groups that do not list it are ignored
            // entirely and nothing is queued.
            if (CurrentTutorial != null)
            {
                if (onEventGroup.FindAndReturnInstance(CurrentTutorial) == null)
                {
                    return;
                }
            }

            foreach (var computedOnTutorial in onEventGroup.Tutorials)
            {
                if(computedOnTutorial.Value == null)
                    continue;
                
                var tutorial = computedOnTutorial.Key;
                var script = computedOnTutorial.Value;
                
                if (tutorial.State == TutorialState.Waiting)
                {
                    tutorial.State = TutorialState.Backlog;
                    // Only Waiting tutorials with a registered script move to the backlog, taking
                    // that script's start, reset and kill timer callbacks with them. Tutorials
                    // that are already queued, running or satisfied are left alone.
                    tutorial.StoreActions(script.StartTimer, script.ResetTimer, script.KillTimer); 
                }
            }

            var nextTutorial = FindNextTutorial();

            if (nextTutorial != null)
            {
                BeginTutorial(nextTutorial);
            }
        }

        /// <summary>
        /// forced is true only for calls from RegisterAsFinished; events from off-groups pass false
        /// and count as a finished showing.
        /// </summary>
        private void RequestTutorialOff(TutorialEventGroup offEventGroup, bool forced)
        {
            if (CurrentTutorial == null)
            {
                return;
            }

            var findAndReturnInstance = offEventGroup.FindAndReturnInstance(CurrentTutorial);

            if (findAndReturnInstance == null)
            {
                return;
            }

            var tutorial = findAndReturnInstance.Value.Key;

            if (forced)
            {
                // A forced stop returns the tutorial to Waiting without counting a play, so it
                // needs another on-event to be queued again.
                tutorial.State = TutorialState.Waiting;
            }
            else
            {
                // PlaysOnce tutorials end as Satisfied; others return to the backlog with one more
                // play, which ranks them below less-played tutorials.
                tutorial.State = tutorial.PlaysOnce
                    ? TutorialState.Satisfied
                    : TutorialState.Backlog;
                tutorial.TimesPlayed++;
            }

            var nextTutorial = FindNextTutorial();

            if (nextTutorial == null)
            {
                tutorial.KillAction();

                CurrentTutorial = null;
                return;
            }

            // Example: if a finished non-PlaysOnce tutorial A is the only backlog entry,
            // FindNextTutorial returns A itself, because a shared name counts as the same
            // priority. The else branch then restarts A's timer and sets it Listening again,
            // without BeginTutorial.
            if (nextTutorial.Name != tutorial.Name)
            {
                tutorial.KillAction();

                BeginTutorial(nextTutorial);
            }
            else
            {
                findAndReturnInstance.Value.Value.ResetTimer();

                tutorial.State = TutorialState.Listening;
            }
        }

        /// <summary>
        /// Fills the script into every on- and off-group that lists its tutorial, which lets
        /// on-events queue that tutorial.
        /// </summary>
        public void RegisterForPlay(TutorialScript script)
        {
            foreach (var tutorialEventGroup in OffEventTriggers)
            {
                tutorialEventGroup.UpdateScriptsToInstances(script);
            }

            foreach (var tutorialEventGroup in OnEventTriggers)
            {
                tutorialEventGroup.UpdateScriptsToInstances(script);
            }
        }

        public void RegisterAsFinished(TutorialScript script)
        {
            foreach (var tutorialEventGroup in OffEventTriggers)
            {
                var instanceAndScript = tutorialEventGroup.FindAndReturnInstance(script.Tutorial);
                // Acts only while the script's tutorial is current, forcing it off through each
                // off-group that lists it.
                if (instanceAndScript != null && CurrentTutorial == script.Tutorial)
                {
                    RequestTutorialOff(tutorialEventGroup, true);
                }
            }
        }

        private void BeginTutorial(TutorialInstance tutorial)
        {
            CurrentTutorial = tutorial;
            // Runs the start action stored for this tutorial when it entered the backlog.
            tutorial.State = TutorialState.Listening;
            tutorial.StartAction();
        }

        /// <summary>
        /// Scans Tutorials in list order and keeps a Backlog entry only if it ranks at least as
        /// high as the current tutorial, when there is one, and as the best entry found so far.
        /// </summary>
        private TutorialInstance FindNextTutorial()
        {
            TutorialInstance tutorialInstance = null;

            foreach (var tutorial in Tutorials)
            {
                if (tutorial.State == TutorialState.Backlog)
                {
                    if (CurrentTutorial == null && tutorialInstance == null)
                    {
                        tutorialInstance = tutorial;
                    }
                    else if (CurrentTutorial != null && tutorialInstance == null)
                    {
                        if (IsTutorialSameOrHigherPriority(tutorial, CurrentTutorial))
                        {
                            tutorialInstance = tutorial;
                        }
                    }
                    else if (CurrentTutorial == null && tutorialInstance != null)
                    {
                        // Checking tutorial instance backlog against a higher priority.
                        if (IsTutorialSameOrHigherPriority(tutorial, tutorialInstance))
                        {
                            // A later entry replaces the best so far only by outranking it or
                            // sharing its name, so earlier list entries win full ties. Example:
                            // with nothing current, backlog A (played 1, Order 2) followed by B
                            // (played 0, Order 5) picks B, since play count is checked before
                            // Order.
                            tutorialInstance = tutorial;
                        }
                    }
                    else if (CurrentTutorial != null && tutorialInstance != null)
                    {
                        if (IsTutorialSameOrHigherPriority(tutorial, CurrentTutorial) &&
                            IsTutorialSameOrHigherPriority(tutorial, tutorialInstance))
                        {
                            tutorialInstance = tutorial;
                        }
                    }
                }
            }

            return tutorialInstance;
        }

        /// <summary>
        /// A non-null value beats a null comparison, and equal names count in value's favour. After
        /// that, State is compared by enum order, then fewer TimesPlayed wins, then lower Order; a
        /// full tie returns false.
        /// </summary>
        private bool IsTutorialSameOrHigherPriority(TutorialInstance value, TutorialInstance comparison)
        {
            if (value != null & comparison == null)
            {
                return true;
            }

            if (value.Name == comparison.Name)
            {
                return true;
            }

            // A value in a state below Animating loses to any comparison whose state comes later
            // in the enum.
            if (value.State < TutorialState.Animating && comparison.State > value.State)
            {
                return false;
            }

            if (value.TimesPlayed != comparison.TimesPlayed)
            {
                return value.TimesPlayed < comparison.TimesPlayed;
            }

            if (value.Order < comparison.Order)
            {
                return true;
            }

            return false;
        }
    }
}
