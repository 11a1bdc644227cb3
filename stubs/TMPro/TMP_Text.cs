// Stand-in for TMPro.TMP_Text and TextMeshProUGUI (TextMesh Pro): holds the raw (rich) text, builds textInfo from it, estimates preferred size.
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_Tag = new Regex("<[^<>]+>", RegexOptions.Compiled);

        [SerializeField]
        protected string m_text = string.Empty;

        [SerializeField]
        protected float m_fontSize = 36f;

        [SerializeField]
        protected float m_fontSizeMin = 18f;

        [SerializeField]
        protected float m_fontSizeMax = 72f;

        [SerializeField]
        protected FontStyles m_fontStyle = FontStyles.Normal;

        [SerializeField]
        protected Vector4 m_margin = new Vector4(0f, 0f, 0f, 0f);

        [NonSerialized]
        private TMP_TextInfo _textInfo;

        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value)
                {
                    return;
                }
                m_text = value;
                GenerateTextInfo();
                // TMP raises this after the mesh is rebuilt; here it fires at once from the
                // setter, and only when the string actually changes.
                TMPro_EventManager.ON_TEXT_CHANGED(this);
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(StringBuilder sourceText)
        {
            text = sourceText != null ? sourceText.ToString() : null;
        }

        public override Color color
        {
            get => base.color;
            set
            {
                if (base.color == value)
                {
                    return;
                }
                base.color = value;
                // TMP recolors on its next rebuild; here the new color goes at once into every
                // character entry and vertex color, overwriting any colors set through textInfo.
                ApplyColor();
            }
        }

        /// <summary>
        /// Unlike TMP, these size, style and margin setters mark nothing for rebuild, so textInfo
        /// and the change event stay untouched.
        /// </summary>
        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public float fontSizeMin
        {
            get => m_fontSizeMin;
            set => m_fontSizeMin = value;
        }

        public float fontSizeMax
        {
            get => m_fontSizeMax;
            set => m_fontSizeMax = value;
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set => m_fontStyle = value;
        }

        // left, top, right, bottom
        public virtual Vector4 margin
        {
            get => m_margin;
            set => m_margin = value;
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null)
                {
                    _textInfo = new TMP_TextInfo();
                    GenerateTextInfo();
                }
                return _textInfo;
            }
        }

        // Pushes the edited vertex data to the mesh; there is no mesh headless.
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
        }

        // Preferred width unbounded, preferred height wrapped at the rect's width less margins.
        public Vector2 GetPreferredValues()
        {
            float wrapWidth = rectTransform != null ? rectTransform.rect.width - m_margin.x - m_margin.z : 0f;
            return new Vector2(Measure(m_text, float.PositiveInfinity).x, Measure(m_text, wrapWidth > 0f ? wrapWidth : float.PositiveInfinity).y);
        }

        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            float wrapWidth = width - m_margin.x - m_margin.z;
            return new Vector2(Measure(text, float.PositiveInfinity).x, Measure(text, wrapWidth > 0f ? wrapWidth : float.PositiveInfinity).y);
        }

        // A fixed-pitch estimate: every character half the font size wide, lines 1.2 font sizes
        // high, words wrapped greedily at wrapWidth.
        private Vector2 Measure(string source, float wrapWidth)
        {
            string visible = StripTags(source);
            if (visible.Length == 0)
            {
                return new Vector2(m_margin.x + m_margin.z, m_margin.y + m_margin.w);
            }
            float charWidth = m_fontSize * 0.5f;
            float lineHeight = m_fontSize * 1.2f;
            int lines = 0;
            float widest = 0f;
            foreach (string paragraph in visible.Split('\n'))
            {
                float lineWidth = 0f;
                lines++;
                foreach (string word in paragraph.Split(' '))
                {
                    float wordWidth = word.Length * charWidth;
                    float withSpace = lineWidth > 0f ? lineWidth + charWidth + wordWidth : wordWidth;
                    if (lineWidth > 0f && withSpace > wrapWidth)
                    {
                        lines++;
                        widest = Math.Max(widest, lineWidth);
                        lineWidth = wordWidth;
                    }
                    else
                    {
                        lineWidth = withSpace;
                    }
                }
                widest = Math.Max(widest, lineWidth);
            }
            return new Vector2(widest + m_margin.x + m_margin.z, lines * lineHeight + m_margin.y + m_margin.w);
        }

        private static string StripTags(string source)
        {
            // Anything between < and > is dropped, so "<3 and 4>" vanishes, unlike TMP, which
            // shows unknown tags as plain text.
            return string.IsNullOrEmpty(source) ? string.Empty : s_Tag.Replace(source, string.Empty);
        }

        // One character entry per character outside rich-text tags; visible unless white space;
        // four vertex colors per character in meshInfo[0], all of the text's color.
        private void GenerateTextInfo()
        {
            if (_textInfo == null)
            {
                return;
            }
            string visible = StripTags(m_text);
            int count = visible.Length;
            if (count > _textInfo.characterInfo.Length)
            {
                int size = 8;
                while (size < count)
                {
                    size *= 2;
                }
                _textInfo.characterInfo = new TMP_CharacterInfo[size];
            }
            Color32 color32 = color;
            for (int i = 0; i < count; i++)
            {
                _textInfo.characterInfo[i] = new TMP_CharacterInfo
                {
                    isVisible = !char.IsWhiteSpace(visible[i]),
                    vertexIndex = 4 * i,
                    materialReferenceIndex = 0,
                    color = color32
                };
            }
            _textInfo.characterCount = count;
            _textInfo.meshInfo[0].colors32 = new Color32[4 * count];
            ApplyColor();
        }

        private void ApplyColor()
        {
            if (_textInfo == null)
            {
                return;
            }
            Color32 color32 = color;
            for (int i = 0; i < _textInfo.characterCount; i++)
            {
                _textInfo.characterInfo[i].color = color32;
            }
            var colors = _textInfo.meshInfo[0].colors32;
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = color32;
            }
        }

        protected internal override string Describe()
        {
            if (!enabled || string.IsNullOrEmpty(m_text))
            {
                return null;
            }
            return "\"" + m_text + "\"";
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }
    }
}
