// Stand-in for UnityEngine.SceneManagement (Unity scene loading; scenes are built by registered C# builders).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public int handle => _data?.Handle ?? 0;
        public string path => _data?.Path;
        public bool isLoaded => _data != null && _data.IsLoaded;

        public GameObject[] GetRootGameObjects()
        {
            if (!isLoaded)
            {
                throw new ArgumentException("The scene is not loaded.");
            }
            return _data.Roots.Where(g => !g._destroyed).ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.handle == rhs.handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.handle != rhs.handle;

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void Reset()
        {
            Builders.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            try
            {
                sceneLoaded?.Invoke(scene, mode);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void RaiseSceneUnloaded(Scene scene)
        {
            try
            {
                sceneUnloaded?.Invoke(scene);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // A registered scene by path, or by name (file name without extension) as Unity also accepts.
        internal static string Resolve(string pathOrName)
        {
            if (pathOrName == null)
            {
                return null;
            }
            if (Builders.ContainsKey(pathOrName))
            {
                return pathOrName;
            }
            return Builders.Keys.FirstOrDefault(p => System.IO.Path.GetFileNameWithoutExtension(p) == pathOrName);
        }

        private static SceneData Loaded(string pathOrName) =>
            Engine.LoadedScenes.FirstOrDefault(s => s.Path == pathOrName) ??
            Engine.LoadedScenes.FirstOrDefault(s => s.Name == pathOrName);

        public static Scene GetSceneByPath(string scenePath) => new Scene(Engine.LoadedScenes.FirstOrDefault(s => s.Path == scenePath));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
                return false;
            }
            Engine.ActiveScene = scene._data;
            return true;
        }

        // Completes on the next frame: the scene is built, its objects Awake, then sceneLoaded is raised.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string path = Resolve(sceneName);
            if (path == null)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.NextFrame(() =>
            {
                try
                {
                    // The scene is built by running the C# builder registered for the path, not
                    // loaded from a scene asset as Unity does.
                    Engine.LoadScene(path, Builders[path], mode);
                }
                finally
                {
                    op.Complete();
                }
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var data = Loaded(sceneName);
            if (data == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            return Unload(data);
        }

        private static AsyncOperation Unload(SceneData data)
        {
            var op = new AsyncOperation();
            Engine.NextFrame(() =>
            {
                try
                {
                    if (data.IsLoaded)
                    {
                        Engine.UnloadScene(data);
                    }
                }
                finally
                {
                    op.Complete();
                }
            });
            return op;
        }
    }
}
