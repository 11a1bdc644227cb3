// Stand-in for UnityEngine's Resources (registered assets by path, else text files under the output's Resources/ folder).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, TextAsset> _texts = new Dictionary<string, TextAsset>();
        private static readonly string[] _textExtensions = { ".txt", ".json", ".ink", ".bytes", ".csv", ".xml" };

        internal static void Reset()
        {
            _texts.Clear();
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            var asset = Host.GetAsset(path);
            if (asset != null)
            {
                return asset;
            }
            if (_texts.TryGetValue(path, out var cached))
            {
                return cached;
            }
            foreach (string ext in _textExtensions)
            {
                string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file))
                {
                    var text = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                    _texts[path] = text;
                    return text;
                }
            }
            return null;
        }

        /// <summary>
        /// The returned operation is already complete here, whereas Unity unloads asynchronously
        /// and finishes the operation on a later frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
