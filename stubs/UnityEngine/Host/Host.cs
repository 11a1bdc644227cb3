// Stand-in for the Unity player itself: the host-facing calls that boot, drive and look at the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        // Set by the UI / input stand-ins from a [ModuleInitializer].
        internal static Func<GameObject, bool> ClickHandler;
        internal static Func<GameObject, float, bool> SlideHandler;
        internal static Func<GameObject, int, bool> ChooseHandler;
        internal static Func<GameObject, string, bool> TypeHandler;
        internal static Func<string, bool> PressHandler;

        internal static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, Func<Object>> AssetBuilders = new Dictionary<string, Func<Object>>();
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static event Action BeforeFrame;

        // Raised by Application.Quit().
        public static event Action QuitRaised;

        public static bool QuitRequested { get; private set; }

        internal static void RequestQuit()
        {
            QuitRequested = true;
            QuitRaised?.Invoke();
        }

        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            PrefabBuilders.Clear();
            AssetBuilders.Clear();
            _prefabs.Clear();
            _assets.Clear();
            BeforeFrame = null;
            QuitRaised = null;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Debug.Reset();
            Screen.Reset();
            Application.Reset();
            Cursor.visible = true;
            Random.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            PlayerLoop.RaiseReset();
        }

        public static void RegisterScene(string path, Action build)
        {
            SceneManager.Builders[path] = build;
        }

        public static void RegisterPrefab(string key, Func<GameObject> build)
        {
            PrefabBuilders[key] = build;
            _prefabs.Remove(key);
        }

        public static void RegisterAsset(string key, Func<Object> build)
        {
            AssetBuilders[key] = build;
            _assets.Remove(key);
        }

        // The prefab's template: built once, kept out of every scene, never awake.
        internal static GameObject GetPrefab(string key) => GetBuilt(key, _prefabs, PrefabBuilders);

        // The asset for a key: built once; its ScriptableObjects Awake after the builder has set their fields.
        internal static Object GetAsset(string key) => GetBuilt(key, _assets, AssetBuilders);

        private static T GetBuilt<T>(string key, Dictionary<string, T> built, Dictionary<string, Func<T>> builders) where T : Object
        {
            if (key == null)
            {
                return null;
            }
            if (built.TryGetValue(key, out var cached) && cached)
            {
                return cached;
            }
            if (!builders.TryGetValue(key, out var build))
            {
                return null;
            }
            var result = Engine.Build(Engine.AssetScene, build);
            built[key] = result;
            return result;
        }

        public static void LoadFirstScene(string path)
        {
            Engine.UseContext();
            string resolved = SceneManager.Resolve(path);
            if (resolved == null)
            {
                throw new ArgumentException("No scene registered for " + path);
            }
            Engine.LoadScene(resolved, SceneManager.Builders[resolved], LoadSceneMode.Single);
            Engine.Settle();
        }

        public static void Frame()
        {
            Engine.UseContext();
            BeforeFrame?.Invoke();
            Engine.Frame();
        }

        // Frames until that much game time has passed (unscaled time while the game is paused).
        public static void Wait(float seconds)
        {
            float elapsed = 0f;
            do
            {
                Frame();
                elapsed += Time.deltaTime > 0f ? Time.deltaTime : Time.unscaledDeltaTime;
            }
            while (elapsed < seconds - 1e-4f && !QuitRequested);
        }

        public static bool Click(string nameOrPath)
        {
            var go = Target(nameOrPath);
            return go != null && Deliver(() => ClickHandler(go));
        }

        public static bool Press(string action)
        {
            Engine.UseContext();
            return Deliver(() => PressHandler(action));
        }

        public static bool Key(string keyCode)
        {
            if (!Enum.TryParse(keyCode, true, out KeyCode key) || key == KeyCode.None)
            {
                return false;
            }
            Input.PressKey(key);
            return true;
        }

        public static bool Slide(string nameOrPath, float value)
        {
            var go = Target(nameOrPath);
            return go != null && Deliver(() => SlideHandler(go, value));
        }

        public static bool Choose(string nameOrPath, int index)
        {
            var go = Target(nameOrPath);
            return go != null && Deliver(() => ChooseHandler(go, index));
        }

        public static bool Type(string nameOrPath, string text)
        {
            var go = Target(nameOrPath);
            return go != null && Deliver(() => TypeHandler(go, text));
        }

        // One line per active object (hierarchy order, loaded scenes then DontDestroyOnLoad) whose enabled
        // components describe something: "Root/Child/Name: part1 part2". Objects that are not drawn
        // (see Hidden) are left out.
        public static string Describe()
        {
            var sb = new StringBuilder();
            foreach (var go in Engine.Hierarchy(true))
            {
                if (Hidden(go))
                {
                    continue;
                }
                var parts = new List<string>();
                foreach (var c in go._components.ToArray())
                {
                    if (c._destroyed || (c is Behaviour b && !b.enabled))
                    {
                        continue;
                    }
                    string part = c.Describe();
                    if (part != null)
                    {
                        parts.Add(part);
                    }
                }
                if (parts.Count > 0)
                {
                    sb.Append(Engine.PathOf(go)).Append(": ").Append(string.Join(" ", parts)).Append('\n');
                }
            }
            return sb.ToString().TrimEnd('\n');
        }

        // Not drawn: under a CanvasGroup at alpha 0, a disabled Canvas, or a transform scaled to zero.
        // Without the alpha: what a raycast can still reach (Unity's raycaster ignores a group's alpha).
        private static bool Hidden(GameObject go, bool countAlpha = true)
        {
            for (var t = go.transform; t != null; t = t._parent)
            {
                if (t._localScale.x == 0f || t._localScale.y == 0f)
                {
                    return true;
                }
                var group = t._gameObject.GetComponent<CanvasGroup>();
                if (countAlpha && group != null && group.enabled && group.alpha <= 0f)
                {
                    return true;
                }
                var canvas = t._gameObject.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    return true;
                }
            }
            return false;
        }

        // The first visible match (not under a CanvasGroup at alpha 0), else the first match a pointer
        // can reach; none when every match is scaled to zero or under a disabled Canvas.
        private static GameObject Target(string nameOrPath)
        {
            Engine.UseContext();
            var matches = Engine.FindAll(nameOrPath).ToList();
            return matches.FirstOrDefault(go => !Hidden(go)) ?? matches.FirstOrDefault(go => !Hidden(go, false));
        }

        // As Unity's event dispatch: an exception in the game's handler is logged and play goes on.
        private static bool Deliver(Func<bool> deliver)
        {
            bool result;
            try
            {
                result = deliver();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
                result = true;
            }
            Engine.Settle();
            return result;
        }
    }
}
