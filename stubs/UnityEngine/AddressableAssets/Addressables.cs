// Stand-in for UnityEngine.AddressableAssets (loads by key from Host registrations, completing on the next frame).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Video;

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type)
            : base($"Exception of type 'UnityEngine.AddressableAssets.InvalidKeyException' was thrown., Key={key}, Type={type}")
        {
        }
    }

    public static class Addressables
    {
        private static readonly Dictionary<(string, Type), Object> _placeholders = new Dictionary<(string, Type), Object>();

        static Addressables()
        {
            PlayerLoop.Reset += () => _placeholders.Clear();
        }

        private static AsyncOperationHandle<T> Later<T>(Func<T> produce)
        {
            var op = new AsyncOp<T>();
            op.Run = () =>
            {
                if (op.IsDone)
                {
                    return;
                }
                T result;
                try
                {
                    result = produce();
                }
                catch (Exception e)
                {
                    op.Finish(default, e);
                    return;
                }
                op.Finish(result, null);
            };
            Engine.NextFrame(op.Run);
            return new AsyncOperationHandle<T>(op);
        }

        // The registered prefab (its template), else the registered asset, else a blank placeholder for
        // art and sound named after the key (for "Atlas[Name]" keys, after Name).
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            string k = key?.ToString();
            return Later(() => Resolve<TObject>(k) is TObject found ? found : throw new InvalidKeyException(k, typeof(TObject)));
        }

        // Every registered asset of that type whose key is the key itself or starts with "key/" or "key[".
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            string k = key?.ToString() ?? "";
            return Later<IList<TObject>>(() =>
            {
                var list = new List<TObject>();
                foreach (string assetKey in Host.AssetBuilders.Keys.ToList())
                {
                    // Addressables matches a key or label exactly; matching by prefix is this
                    // stub's own rule.
                    if (assetKey == k || assetKey.StartsWith(k + "/") || assetKey.StartsWith(k + "["))
                    {
                        if (Host.GetAsset(assetKey) is TObject item)
                        {
                            list.Add(item);
                            callback?.Invoke(item);
                        }
                    }
                }
                return list;
            });
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null,
            bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            string k = key?.ToString();
            return Later(() =>
            {
                var template = Host.GetPrefab(k);
                if (template == null)
                {
                    throw new InvalidKeyException(k, typeof(GameObject));
                }
                if ((object)parent != null && !parent)
                {
                    throw new Exception("InstantiateAsync: the parent was destroyed before the instance was made.");
                }
                return Object.Instantiate(template, parent, instantiateInWorldSpace);
            });
        }

        /// <summary>
        /// Empty here; Addressables lowers the handle's reference count and can unload the asset.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
        }

        public static bool ReleaseInstance(AsyncOperationHandle<GameObject> handle)
        {
            if (handle._op == null || !handle.IsDone)
            {
                return false;
            }
            return ReleaseInstance(handle.Result);
        }

        /// <summary>
        /// Destroys any live GameObject and returns true; Addressables returns false for an
        /// instance it did not create.
        /// </summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (!instance)
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }

        private static object Resolve<T>(string key)
        {
            if (key == null)
            {
                return null;
            }
            var type = typeof(T);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                var prefab = Host.GetPrefab(key);
                if (prefab != null)
                {
                    return type == typeof(Component) || typeof(Component).IsAssignableFrom(type) ? (object)prefab.GetComponent(type) : prefab;
                }
            }
            var asset = Host.GetAsset(key);
            if (asset is T)
            {
                return asset;
            }
            return Placeholder(key, type);
        }

        private static Object Placeholder(string key, Type type)
        {
            if (_placeholders.TryGetValue((key, type), out var cached) && cached)
            {
                return cached;
            }
            int open = key.IndexOf('[');
            string name = open >= 0 && key.EndsWith("]") ? key.Substring(open + 1, key.Length - open - 2) : key;
            Object made = null;
            if (type == typeof(Sprite))
            {
                made = Sprite.Placeholder(name);
            }
            else if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                made = new Texture2D(256, 256) { name = name };
            }
            else if (type == typeof(AudioClip))
            {
                made = AudioClip.Placeholder(name);
            }
            else if (type == typeof(VideoClip))
            {
                made = new VideoClip { name = name };
            }
            else if (type == typeof(Material))
            {
                made = new Material(new Shader { name = "UI/Default" }) { name = name };
            }
            if (made != null)
            {
                _placeholders[(key, type)] = made;
            }
            return made;
        }
    }
}
