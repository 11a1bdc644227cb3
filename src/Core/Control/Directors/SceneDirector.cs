/*
 * Drives the game's screen flow as a state machine over SceneState assets, where each state lists
 * its scenes and belongs to a memory zone. Entering a state in a different zone, or at startup,
 * additively loads the scenes of every state in that zone. It then shows the target state's scenes
 * once loading completes and unloads the old zone afterwards. Within the same zone it only toggles
 * scene root objects on and off. Newly loaded scenes are hidden by the sceneLoaded hook, so a
 * scene shows only when a state activates it. The _scenesLoaded flag and _currentlyLoadedScenes
 * link the load, activate and unload steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.Arch.Utilities;
using Core.Objects.Classes;
using Core.ScriptableObjects;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Core.Control.Directors
{
    public class SceneDirector : Singleton<SceneDirector>
    {
        /// <summary>
        /// Every known state. The start state is the first one here with StartState set, and a
        /// zone's scene set is gathered from all of its states in this list.
        /// </summary>
        [SerializeField] private List<SceneState> _states;
        [SerializeField] private SceneReference _mainScene;

        /// <summary>
        /// Fixed states for the Enter*State shortcuts. If one is unassigned, its shortcut logs an
        /// error and does nothing.
        /// </summary>
        [SerializeField] private SceneState _postcardState;
        [SerializeField] private SceneState _locationState;
        [SerializeField] private SceneState _newspaperScene;
        [SerializeField] private SceneState _journalState;
        [SerializeField] private SceneState _mapState;
        [SerializeField] private SceneState _pauseState;

        /// <summary>
        /// Holds the enum's default value until the first entry, so _startUp is what forces the
        /// initial load.
        /// </summary>
        private Core.Arch.Enums.MemoryZone _currentMemoryZone;

        /// <summary>
        /// Scene paths are added when their load starts and removed when their unload starts, so
        /// this can list scenes still loading.
        /// </summary>
        private List<SceneReference> _currentlyLoadedScenes;
        /// <summary>
        /// Overwritten on every entry, including by PreviousFromAdditional itself, so two calls in
        /// a row toggle between two states.
        /// </summary>
        private SceneState _previousState;
        /// <summary>
        /// False while a batch of loads is pending. Activation and unloading both wait on it.
        /// </summary>
        private bool _scenesLoaded;
        private bool _startUp;
        public SceneState CurrentState { get; private set; }
        
        public SceneState rebootSceneToLoad;

        protected override void Awake()
        {
            base.Awake();
            // Subscribed before the first load so the start zone's scenes are also hidden as they
            // arrive.
            SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
            _currentlyLoadedScenes = new List<SceneReference>();
            // Forces EnterState to load scenes even when the start state's zone equals the default
            // _currentMemoryZone.
            _startUp = true;
            EnterStartState();
        }

        private void EnterStartState()
        {
            var startState = _states.FirstOrDefault(state => state.StartState);
            if (startState != null)
            {
                EnterState(startState);
            }
            else
            {
                Debug.LogError("Start state must be checked for a state.");
            }
        }

        /// <summary>
        /// Next, Back and Option1 to Option5 follow the current state's matching transition field.
        /// Passing additional keeps the other loaded scenes of the zone visible.
        /// </summary>
        public void Next(bool additional = false)
        {
            EnterState(CurrentState.NextState, additional);
        }

        public void Back(bool additional = false)
        {
            EnterState(CurrentState.BackState, additional);
        }

        public void Option1(bool additional = false)
        {
            EnterState(CurrentState.Option1State, additional);
        }

        public void Option2(bool additional = false)
        {
            EnterState(CurrentState.Option2State, additional);
        }

        public void Option3(bool additional = false)
        {
            EnterState(CurrentState.Option3State, additional);
        }

        public void Option4(bool additional = false)
        {
            EnterState(CurrentState.Option4State, additional);
        }

        public void Option5(bool additional = false)
        {
            EnterState(CurrentState.Option5State, additional);
        }

        /// <summary>
        /// Always non-additional, so within a zone this hides every loaded scene that the previous
        /// state does not list.
        /// </summary>
        public void PreviousFromAdditional()
        {
            EnterState(_previousState);
        }

        public void EnterPostcardScene(bool additional = false)
        {
            // Re-entering the current state is skipped. Otherwise _previousState would be set to
            // the same state and PreviousFromAdditional would lead nowhere.
            if (CurrentState == _postcardState) return;
            // Uses Unity's object truth test, so an unassigned reference logs instead of entering.
            if (_postcardState)
                EnterState(_postcardState, additional);
            else
                Debug.LogError("No State called PostcardState was found");
        }

        public void EnterLocationScene(bool additional = false)
        {
            if(CurrentState == _locationState) return;
            
            if (_locationState)
                EnterState(_locationState, additional);
            else
                Debug.LogError("No State called LocationState was found");
        }

        public void EnterNewspaperState(bool additional = false)
        {
            if (CurrentState == _newspaperScene) return;
            if (_newspaperScene)
                EnterState(_newspaperScene, additional);
            else
                Debug.LogError("No State called NewspaperState found");
        }
        public void EnterJournalState(bool additional = false)
        {
            if (CurrentState == _journalState) return;
            
            if (_journalState)
                EnterState(_journalState, additional);
            else
                Debug.LogError("No State called JournalState found");
        }

        public void EnterMapState(bool additional = false)
        {
            if (CurrentState == _mapState) return;
            if (_mapState)
                EnterState(_mapState, additional);
            else
                Debug.LogError("No State called MapState found");
        }

        public void EnterPauseState(bool additional = false)
        {
            if (CurrentState == _pauseState) return;
            if (_pauseState)
                EnterState(_pauseState, additional);
            else
                Debug.LogError("No State called PauseState found");
        }

        private void EnterState(SceneState state, bool additional = false)
        {
            // Captured before CurrentState changes.
            _previousState = CurrentState;
            
            // Load new scenes if we're not currently in the right memory zone
            if (state.MemoryZone != _currentMemoryZone || _startUp)
            {
                // Load new zone scenes
                var scenesToLoad = _states.Where(s => s.MemoryZone == state.MemoryZone);
                // Scenes shared by several states in the zone appear more than once here.
                // LoadScenesAsync skips paths already registered.
                var loadSceneReferences = new List<SceneReference>();
                foreach (var s in scenesToLoad)
                    loadSceneReferences.AddRange(s.Scenes);
                LoadScenesAsync(loadSceneReferences);

                // Activate on load
                AsyncUtil.Instance.WaitFor(() => _scenesLoaded, () =>
                {
                    // Runs only after the whole batch has loaded. The state's first scene becomes
                    // Unity's active scene, so Scenes must not be empty.
                    SetScenesActive(state.Scenes);
                    SceneManager.SetActiveScene(SceneManager.GetSceneByPath(state.Scenes[0]));
                });

                // Unload old zone scenes
                if (!_startUp)
                {
                    // Uses the old zone because _currentMemoryZone is only updated further down.
                    var scenesToUnload = _states.Where(s => s.MemoryZone == _currentMemoryZone);
                    var unloadSceneReferences = new List<SceneReference>();
                    foreach (var s in scenesToUnload)
                        unloadSceneReferences.AddRange(s.Scenes);
                    // Deferred until the new zone's loads finish, so the old zone stays loaded
                    // until then.
                    UnloadScenesAsync(unloadSceneReferences);
                }
            }
            else
            {
                SetScenesActive(state.Scenes);
                // Example: loaded A, B and C, target lists A. B and C are hidden, while with
                // additional they stay as they were.
                if (!additional)
                {
                    // Deactivate scenes not needed anymore
                    var scenesToDeactivate = GetScenesToDeactivate(state.Scenes);
                    SetScenesActive(scenesToDeactivate, false);
                }
            }

            // On a zone change this is set at once, although the scenes show later, when loading
            // completes.
            CurrentState = state;
            _currentMemoryZone = state.MemoryZone;

            _startUp = false;
        }

        /// <summary>
        /// Frees unused assets, then re-enters the start state. _startUp is false by now, so scenes
        /// reload only if the start state's zone differs from the current one.
        /// </summary>
        public void ClearScenes()
        {
            Resources.UnloadUnusedAssets();
            EnterStartState();
        }

        private IEnumerable<SceneReference> GetScenesToDeactivate(IEnumerable<SceneReference> sceneReferences)
        {
            var scenesToDeactivate = new List<SceneReference>();
            // Scenes are compared by path string, not by reference identity.
            var sceneReferencesList = sceneReferences.Select(x => (string)x).ToList();
            foreach (var loadedScene in _currentlyLoadedScenes)
                if (!sceneReferencesList.Contains((string)loadedScene)) scenesToDeactivate.Add(loadedScene);
            return scenesToDeactivate;
        }

        private void SetScenesActive(IEnumerable<SceneReference> sceneReferences, bool setActive = true)
        {
            foreach (var scene in sceneReferences) SetRootGameObjectsActive(scene, setActive);
        }

        /// <summary>
        ///     Load additive scenes if they are not already loaded
        /// </summary>
        private void LoadScenesAsync(IEnumerable<SceneReference> sceneReferences)
        {
            // With nothing new to load, the operation list is empty and All is true, so the flag
            // is set again on the first check.
            _scenesLoaded = false;
            var asyncOperations = new List<AsyncOperation>();
            foreach (var scene in sceneReferences.ToList())
                if (!_currentlyLoadedScenes.Select(x => (string)x).Contains((string)scene))
                {
                    // Registered before the load completes so a request made in the meantime does
                    // not load the scene twice.
                    _currentlyLoadedScenes.Add(scene);
                    var asyncOperation = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
                    asyncOperations.Add(asyncOperation);
                }

            AsyncUtil.Instance.WaitFor(() => asyncOperations.All(a => a.isDone), () => _scenesLoaded = true);
        }

        private void SceneManagerOnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Every scene loaded by any caller starts with its root objects inactive until a state
            // activates it.
            SetRootGameObjectsActive(scene, false);
        }

        private void SetRootGameObjectsActive(SceneReference sceneReference, bool setActive)
        {
            SetRootGameObjectsActive(SceneManager.GetSceneByPath(sceneReference), setActive);
        }

        private void SetRootGameObjectsActive(Scene scene, bool setActive)
        {
            // The main scene is never toggled, whether by this hook or by state changes.
            if (scene.path == _mainScene) return;
            foreach (var go in scene.GetRootGameObjects()) go.SetActive(setActive);
        }

        /// <summary>
        ///     Unloads the provided scenes once pending loads have finished
        /// </summary>
        private void UnloadScenesAsync(IEnumerable<SceneReference> sceneReferences)
        {
            // Waits on the current batch's flag, which LoadScenesAsync reset just before this
            // call.
            AsyncUtil.Instance.WaitFor(() => _scenesLoaded, () =>
            {
                foreach (var scene in sceneReferences)
                {
                    // Unregistered before the unload finishes, so a later load of the same path
                    // can start again.
                    _currentlyLoadedScenes.Remove(scene);
                    SceneManager.UnloadSceneAsync(scene);
                }
            });
        }
    }
}
