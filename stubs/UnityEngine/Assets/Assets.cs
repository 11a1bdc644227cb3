// Stand-in for UnityEngine's asset types (Sprite, Texture, Texture2D, Material, Shader, AudioClip, TextAsset): blank placeholders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 256;
        public virtual int height { get; set; } = 256;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal Texture2D()
        {
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;

        internal Sprite()
        {
        }

        public Texture2D texture => _texture;

        public Rect rect => _rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { _texture = texture, _rect = rect, name = texture != null ? texture.name : "" };
        }

        // A blank placeholder sprite named after its key (art is not shipped).
        internal static Sprite Placeholder(string name)
        {
            var texture = new Texture2D(256, 256) { name = name };
            return new Sprite { _texture = texture, _rect = new Rect(0f, 0f, 256f, 256f), name = name };
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        /// <summary>
        /// This always makes a new shader with that name; Unity returns null when no shader by that
        /// name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                id = _ids.Count + 1;
                _ids[name] = id;
            }
            return id;
        }

        internal static string NameOf(int id)
        {
            foreach (var pair in _ids)
            {
                if (pair.Value == id)
                {
                    return pair.Key;
                }
            }
            return null;
        }
    }

    // Holds its properties by name; every property exists once set or when named in the known set.
    public class Material : Object
    {
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        internal Material()
        {
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public bool HasProperty(string name) =>
            name == "_Color" || name == "_MainTex" || _floats.ContainsKey(name) || _colors.ContainsKey(name) ||
            _textures.ContainsKey(name) || _offsets.ContainsKey(name);

        public bool HasProperty(int nameID) => HasProperty(Shader.NameOf(nameID) ?? "");

        public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public Color GetColor(string name) => _colors.TryGetValue(name, out var c) ? c : Color.white;

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            _textures[name] = value;
        }

        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(name, out var v) ? v : Vector2.zero;

        public Vector2 GetTextureOffset(int nameID) => GetTextureOffset(Shader.NameOf(nameID) ?? "");

        public void SetTextureOffset(string name, Vector2 value)
        {
            _offsets[name] = value;
        }

        public void SetTextureOffset(int nameID, Vector2 value)
        {
            SetTextureOffset(Shader.NameOf(nameID) ?? nameID.ToString(), value);
        }
    }

    public sealed class AudioClip : Object
    {
        private float _length;

        internal AudioClip()
        {
        }

        public float length => _length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }

        // A silent placeholder clip named after its key, one second long.
        internal static AudioClip Placeholder(string name) => new AudioClip { name = name, _length = 1f };
    }

    /// <summary>
    /// Only ToString gives the text here; Unity's TextAsset also exposes it through the text and
    /// bytes properties.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            _text = text ?? "";
        }

        public override string ToString() => _text;
    }
}
