// Stand-in for the Unity engine's native core: object registry, scenes, lifecycle, player loop (internal).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        private static int _lastHandle;

        internal readonly int Handle = ++_lastHandle;
        internal readonly string Path;
        internal readonly string Name;
        internal readonly List<GameObject> Roots = new List<GameObject>();
        internal bool IsLoaded;
        internal bool Building;
        internal bool IsAssets;

        internal SceneData(string path, string name)
        {
            Path = path;
            Name = name;
        }
    }

    internal static class Engine
    {
        private sealed class BuildContext
        {
            internal SceneData Scene;
            internal readonly List<ScriptableObject> ScriptableObjects = new List<ScriptableObject>();
        }

        private sealed class PendingDestroy
        {
            internal Object Target;
            internal float Due;
        }

        // Runs async continuations (await) on the player loop's thread, between frame phases.
        private sealed class LoopContext : SynchronizationContext
        {
            internal readonly Queue<(SendOrPostCallback, object)> Queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (Queue)
                {
                    Queue.Enqueue((d, state));
                }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                d(state);
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        internal static readonly List<SceneData> LoadedScenes = new List<SceneData>();
        internal static SceneData ActiveScene;
        internal static SceneData DontDestroyScene;
        internal static SceneData AssetScene = new SceneData("", "Assets") { IsAssets = true };
        private static readonly Stack<BuildContext> _builds = new Stack<BuildContext>();
        private static readonly List<ScriptableObject> _scriptableObjects = new List<ScriptableObject>();
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _enabled = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<PendingDestroy> _destroyQueue = new List<PendingDestroy>();
        private static readonly List<Action> _nextFrame = new List<Action>();
        private static LoopContext _context = new LoopContext();
        private static float _fixedAccumulator;
        internal static bool InFrame;

        // Drops every object without running game code: they all compare equal to null afterwards.
        internal static void Reset()
        {
            var scenes = AllLiveScenes().ToList();
            if (AssetScene != null)
            {
                scenes.Add(AssetScene);
            }
            foreach (var scene in scenes)
            {
                foreach (var root in scene.Roots.ToArray())
                {
                    var all = new List<GameObject>();
                    Collect(root, all);
                    foreach (var go in all)
                    {
                        foreach (var c in go._components)
                        {
                            c._destroyed = true;
                        }
                        go._destroyed = true;
                    }
                }
                scene.Roots.Clear();
                scene.IsLoaded = false;
            }
            foreach (var so in _scriptableObjects)
            {
                so._destroyed = true;
            }
            LoadedScenes.Clear();
            ActiveScene = null;
            DontDestroyScene = null;
            AssetScene = new SceneData("", "Assets") { IsAssets = true };
            _builds.Clear();
            _scriptableObjects.Clear();
            _pendingStart.Clear();
            _enabled.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _nextFrame.Clear();
            _context = new LoopContext();
            _fixedAccumulator = 0f;
            InFrame = false;
            UseContext();
        }

        internal static void UseContext()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        // ---- scenes ----

        internal static IEnumerable<SceneData> AllLiveScenes()
        {
            foreach (var s in LoadedScenes)
            {
                yield return s;
            }
            if (DontDestroyScene != null)
            {
                yield return DontDestroyScene;
            }
        }

        internal static SceneData ActiveOrDefault()
        {
            if (ActiveScene == null)
            {
                ActiveScene = new SceneData("", "Untitled") { IsLoaded = true };
                LoadedScenes.Add(ActiveScene);
            }
            return ActiveScene;
        }

        internal static SceneData TargetScene => _builds.Count > 0 ? _builds.Peek().Scene : ActiveOrDefault();

        internal static SceneData SceneOf(GameObject go) => go.transform.root._gameObject._scene;

        internal static bool IsLive(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            var scene = SceneOf(go);
            return scene != null && scene.IsLoaded && !scene.Building && !scene.IsAssets;
        }

        // Runs a builder with the engine's lifecycle held back, so fields are set before Awake
        // (as when Unity loads serialized data); objects created land in the given scene.
        internal static T Build<T>(SceneData scene, Func<T> build)
        {
            var context = new BuildContext { Scene = scene };
            bool wasBuilding = scene.Building;
            scene.Building = true;
            _builds.Push(context);
            T result;
            try
            {
                result = build();
            }
            finally
            {
                _builds.Pop();
                scene.Building = wasBuilding;
            }
            foreach (var so in context.ScriptableObjects)
            {
                WakeScriptableObject(so);
            }
            return result;
        }

        /// <summary>
        /// Unlike Unity's SceneManager.LoadScene, which finishes loading in the next frame, this
        /// builds the scene, runs Awake and OnEnable on its objects and raises sceneLoaded before
        /// it returns.
        /// </summary>
        internal static SceneData LoadScene(string path, Action build, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var loaded in LoadedScenes.ToArray())
                {
                    UnloadScene(loaded);
                }
            }
            var scene = new SceneData(path, System.IO.Path.GetFileNameWithoutExtension(path));
            LoadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single || ActiveScene == null)
            {
                ActiveScene = scene;
            }
            Build(scene, () =>
            {
                build();
                return 0;
            });
            scene.IsLoaded = true;
            foreach (var root in scene.Roots.ToArray())
            {
                Refresh(root);
            }
            if (mode == LoadSceneMode.Single)
            {
                Time.OnLevelLoaded();
            }
            SceneManager.RaiseSceneLoaded(new Scene(scene), mode);
            return scene;
        }

        internal static void UnloadScene(SceneData scene)
        {
            foreach (var root in scene.Roots.ToArray())
            {
                DestroyNow(root);
            }
            LoadedScenes.Remove(scene);
            scene.IsLoaded = false;
            if (ActiveScene == scene)
            {
                ActiveScene = LoadedScenes.FirstOrDefault();
            }
            SceneManager.RaiseSceneUnloaded(new Scene(scene));
        }

        internal static void NextFrame(Action action)
        {
            _nextFrame.Add(action);
        }

        // ---- objects ----

        internal static void OnGameObjectCreated(GameObject go)
        {
            var scene = TargetScene;
            go._scene = scene;
            scene.Roots.Add(go);
        }

        internal static void OnScriptableObjectCreated(ScriptableObject so)
        {
            _scriptableObjects.Add(so);
            if (_builds.Count > 0)
            {
                _builds.Peek().ScriptableObjects.Add(so);
            }
            else
            {
                WakeScriptableObject(so);
            }
        }

        private static void WakeScriptableObject(ScriptableObject so)
        {
            if (so._destroyed || so._awoken)
            {
                return;
            }
            so._awoken = true;
            Call(so, "Awake");
            if (!so._destroyed)
            {
                so._enabledCalled = true;
                Call(so, "OnEnable");
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go._destroyed || type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent failed: " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (required != null && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform))
                {
                    ReplaceTransform(go);
                }
                return go.transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            RefreshComponent(c);
            return c;
        }

        internal static void ReplaceTransform(GameObject go)
        {
            var old = go.transform;
            var rt = new RectTransform
            {
                _gameObject = go,
                _parent = old._parent,
                _localPosition = old._localPosition,
                _localRotation = old._localRotation,
                _localScale = old._localScale,
            };
            rt._children.AddRange(old._children);
            foreach (var child in rt._children)
            {
                child._parent = rt;
            }
            if (old._parent != null)
            {
                int i = old._parent._children.IndexOf(old);
                old._parent._children[i] = rt;
            }
            go._components[0] = rt;
            old._destroyed = true;
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays, bool refresh = true)
        {
            if (t._destroyed || parent == t._parent)
            {
                return;
            }
            if (parent != null && parent.IsChildOf(t))
            {
                Debug.LogError("SetParent: a transform cannot be parented to its own child.");
                return;
            }
            var go = t._gameObject;
            Vector3 wp = t.position;
            Quaternion wr = t.rotation;
            Vector3 ws = t.lossyScale;
            var scene = SceneOf(go);
            if (t._parent == null)
            {
                scene.Roots.Remove(go);
            }
            else
            {
                t._parent._children.Remove(t);
            }
            t._parent = parent;
            if (parent == null)
            {
                go._scene = scene;
                scene.Roots.Add(go);
            }
            else
            {
                parent._children.Add(t);
            }
            if (worldPositionStays)
            {
                t.position = wp;
                t.rotation = wr;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                t._localScale = new Vector3(ps.x != 0f ? ws.x / ps.x : 0f, ps.y != 0f ? ws.y / ps.y : 0f, ps.z != 0f ? ws.z / ps.z : 0f);
            }
            if (refresh)
            {
                Refresh(go);
            }
        }

        internal static void SetRootIndex(Transform t, int index)
        {
            var roots = SceneOf(t._gameObject).Roots;
            roots.Remove(t._gameObject);
            roots.Insert(Mathf.Clamp(index, 0, roots.Count), t._gameObject);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._gameObject;
            if (go == null || go._destroyed)
            {
                return;
            }
            if (go.transform._parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (DontDestroyScene == null)
            {
                DontDestroyScene = new SceneData("", "DontDestroyOnLoad") { IsLoaded = true };
            }
            var scene = SceneOf(go);
            if (scene == DontDestroyScene)
            {
                return;
            }
            scene.Roots.Remove(go);
            go._scene = DontDestroyScene;
            DontDestroyScene.Roots.Add(go);
            Refresh(go);
        }

        // ---- lifecycle ----

        internal static void Refresh(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }
            foreach (var c in go._components.ToArray())
            {
                RefreshComponent(c);
            }
            foreach (var child in go.transform._children.ToArray())
            {
                Refresh(child._gameObject);
            }
        }

        internal static void RefreshComponent(Component c)
        {
            if (c._destroyed || c._gameObject == null)
            {
                return;
            }
            var go = c._gameObject;
            bool live = IsLive(go);
            if (!(c is MonoBehaviour mb))
            {
                c._awoken |= live;
                c._enabledCalled = live && (!(c is Behaviour b) || b.enabled);
                return;
            }
            if (live)
            {
                if (!mb._awoken)
                {
                    mb._awoken = true;
                    Call(mb, "Awake");
                    if (mb._destroyed || !IsLive(go))
                    {
                        return;
                    }
                }
                if (mb.enabled && !mb._enabledCalled)
                {
                    mb._enabledCalled = true;
                    _enabled.Add(mb);
                    if (!mb._started)
                    {
                        _pendingStart.Add(mb);
                    }
                    Call(mb, "OnEnable");
                }
                else if (!mb.enabled && mb._enabledCalled)
                {
                    Disable(mb);
                }
            }
            else
            {
                if (mb._enabledCalled)
                {
                    Disable(mb);
                }
                if (!go.activeInHierarchy || go._destroyed)
                {
                    foreach (var co in mb._coroutines.ToArray())
                    {
                        co.Stop();
                    }
                }
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            mb._enabledCalled = false;
            _enabled.Remove(mb);
            Call(mb, "OnDisable");
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (_messages.TryGetValue((type, name), out var mi))
            {
                return mi;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (mi != null)
                {
                    break;
                }
            }
            _messages[(type, name)] = mi;
            return mi;
        }

        // Calls a Unity message by reflection; as in Unity an exception is logged and the loop goes on.
        internal static void Call(Object target, string name)
        {
            var mi = FindMessage(target.GetType(), name);
            if (mi == null)
            {
                return;
            }
            try
            {
                object result = mi.Invoke(target, null);
                if (name == "Start" && result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            _destroyQueue.Add(new PendingDestroy { Target = obj, Due = Time.time + Math.Max(0f, t) });
        }

        internal static void ProcessDestroys()
        {
            var due = _destroyQueue.Where(p => p.Due <= Time.time).ToList();
            foreach (var p in due)
            {
                _destroyQueue.Remove(p);
                DestroyNow(p.Target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj._destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c._gameObject._components.Remove(c);
                    break;
                case ScriptableObject so:
                    if (so._enabledCalled)
                    {
                        so._enabledCalled = false;
                        Call(so, "OnDisable");
                    }
                    if (so._awoken)
                    {
                        Call(so, "OnDestroy");
                    }
                    so._destroyed = true;
                    _scriptableObjects.Remove(so);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            // OnDisable for the whole subtree, then OnDestroy, then unlink.
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
            {
                foreach (var c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._enabledCalled && !mb._destroyed)
                    {
                        Disable(mb);
                    }
                }
            }
            foreach (var g in all)
            {
                foreach (var c in g._components.ToArray())
                {
                    DestroyComponent(c);
                }
                g._destroyed = true;
            }
            var t = go.transform;
            if (t._parent != null)
            {
                t._parent._children.Remove(t);
            }
            else
            {
                go._scene?.Roots.Remove(go);
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform._children)
            {
                Collect(child._gameObject, all);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (mb._enabledCalled)
                {
                    Disable(mb);
                }
                foreach (var co in mb._coroutines.ToArray())
                {
                    co.Stop();
                }
                if (mb._awoken)
                {
                    Call(mb, "OnDestroy");
                }
                _pendingStart.Remove(mb);
            }
            c._destroyed = true;
        }

        // ---- lookup ----

        internal static IEnumerable<GameObject> Hierarchy(bool activeOnly)
        {
            foreach (var scene in AllLiveScenes().ToList())
            {
                foreach (var root in scene.Roots.ToArray())
                {
                    foreach (var go in Walk(root, activeOnly))
                    {
                        yield return go;
                    }
                }
            }
        }

        private static IEnumerable<GameObject> Walk(GameObject go, bool activeOnly)
        {
            if (go._destroyed || (activeOnly && !go._activeSelf))
            {
                yield break;
            }
            yield return go;
            foreach (var child in go.transform._children.ToArray())
            {
                foreach (var g in Walk(child._gameObject, activeOnly))
                {
                    yield return g;
                }
            }
        }

        internal static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t._parent)
            {
                parts.Add(t._gameObject.name);
            }
            parts.Reverse();
            return string.Join("/", parts);
        }

        internal static GameObject Find(string name) => FindAll(name).FirstOrDefault();

        // Active objects of the loaded scenes by name, or by path "A/B/C" (matching the end of the
        // object's path; a leading '/' anchors it at a root), in hierarchy order.
        internal static IEnumerable<GameObject> FindAll(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                yield break;
            }
            bool anchored = name.StartsWith("/");
            string path = anchored ? name.Substring(1) : name;
            foreach (var go in Hierarchy(true))
            {
                if (!path.Contains('/'))
                {
                    if (go.name == path && (!anchored || go.transform._parent == null))
                    {
                        yield return go;
                    }
                    continue;
                }
                string full = PathOf(go);
                if (full == path || (!anchored && full.EndsWith("/" + path, StringComparison.Ordinal)))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return _scriptableObjects.Where(so => !so._destroyed && type.IsInstanceOfType(so)).Cast<Object>().ToList();
            }
            if (type == typeof(GameObject))
            {
                return Hierarchy(true).Cast<Object>().ToList();
            }
            return Hierarchy(true).SelectMany(go => go._components).Where(c => !c._destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy || owner._destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            owner._coroutines.Add(co);
            _coroutines.Add(co);
            co.Step();
            return co;
        }

        // ---- the player loop ----

        internal static void Frame()
        {
            UseContext();
            InFrame = true;
            try
            {
                Time.Advance();
                var actions = _nextFrame.ToList();
                _nextFrame.Clear();
                foreach (var action in actions)
                {
                    Guard(action);
                }
                PumpContext();
                ProcessDestroys();

                foreach (var mb in _pendingStart.ToArray())
                {
                    _pendingStart.Remove(mb);
                    if (!mb._started && mb._enabledCalled && !mb._destroyed)
                    {
                        mb._started = true;
                        Call(mb, "Start");
                    }
                }

                _fixedAccumulator += Time.deltaTime;
                int steps = 0;
                // At most five FixedUpdate calls run per frame, and unspent time stays in the
                // accumulator for later frames, whereas Unity bounds the catch-up with
                // Time.maximumDeltaTime rather than a count. For example, with fixedDeltaTime 0.02
                // and a 0.15 s frame, five steps use 0.10 and 0.05 carries over.
                while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && steps++ < 5)
                {
                    _fixedAccumulator -= Time.fixedDeltaTime;
                    RunMessage("FixedUpdate");
                }

                RunMessage("Update");
                PlayerLoop.RaiseEngineUpdate();

                foreach (var co in _coroutines.ToArray())
                {
                    if (co._finished)
                    {
                        _coroutines.Remove(co);
                        continue;
                    }
                    if (co._owner._destroyed || !co._owner.gameObject.activeInHierarchy)
                    {
                        co.Stop();
                        _coroutines.Remove(co);
                        continue;
                    }
                    if (co.Ready)
                    {
                        co.Step();
                    }
                }
                PumpContext();

                PlayerLoop.RaiseTweenUpdate();
                RunMessage("LateUpdate");
                ProcessDestroys();

                foreach (var co in _coroutines.ToArray())
                {
                    if (!co._finished && co._atEndOfFrame)
                    {
                        co.StepAtEndOfFrame();
                    }
                }
                PlayerLoop.RaiseEndOfFrame();
                Input.EndFrame();
            }
            finally
            {
                InFrame = false;
            }
        }

        // Work done on the host's call outside a frame (a click): deferred destroys and async continuations.
        internal static void Settle()
        {
            PumpContext();
            ProcessDestroys();
        }

        private static void RunMessage(string name)
        {
            foreach (var mb in _enabled.ToArray())
            {
                if (mb._enabledCalled && mb._started && !mb._destroyed)
                {
                    Call(mb, name);
                }
            }
        }

        private static void PumpContext()
        {
            for (int guard = 0; guard < 10000; guard++)
            {
                (SendOrPostCallback, object) item;
                lock (_context.Queue)
                {
                    if (_context.Queue.Count == 0)
                    {
                        return;
                    }
                    item = _context.Queue.Dequeue();
                }
                Guard(() => item.Item1(item.Item2));
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
