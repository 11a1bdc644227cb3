// Stand-in for TMPro's TMP_Style, TMP_StyleSheet and TMP_TextUtilities (TextMesh Pro, with this project's static style sheet instance).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        // TextMesh Pro's hash of tag and style names.
        public static int GetSimpleHashCode(string s)
        {
            int hashCode = 0;
            for (int i = 0; i < s.Length; i++)
            {
                hashCode = ((hashCode << 5) + hashCode) ^ s[i];
            }
            return hashCode;
        }
    }

    [Serializable]
    public class TMP_Style
    {
        [SerializeField]
        private string m_Name;

        [SerializeField]
        private int m_HashCode;

        [SerializeField]
        private string m_OpeningDefinition;

        [SerializeField]
        private string m_ClosingDefinition;

        /// <summary>
        /// Unlike TMP, no opening or closing tag arrays are built from the definitions; only the
        /// two strings and the name's hash are kept.
        /// </summary>
        public TMP_Style(string styleName, string styleOpeningDefinition, string styleClosingDefinition)
        {
            m_Name = styleName;
            m_HashCode = TMP_TextUtilities.GetSimpleHashCode(styleName);
            m_OpeningDefinition = styleOpeningDefinition;
            m_ClosingDefinition = styleClosingDefinition;
        }

        public string name
        {
            get => m_Name;
            set
            {
                if (value != m_Name)
                {
                    m_Name = value;
                    m_HashCode = TMP_TextUtilities.GetSimpleHashCode(value);
                }
            }
        }

        public int hashCode => m_HashCode;

        public string styleOpeningDefinition => m_OpeningDefinition;

        public string styleClosingDefinition => m_ClosingDefinition;
    }

    public class TMP_StyleSheet : ScriptableObject
    {
        private static TMP_StyleSheet s_Instance;

        [SerializeField]
        private List<TMP_Style> m_StyleList = new List<TMP_Style>();

        [NonSerialized]
        private Dictionary<int, TMP_Style> m_StyleDictionary;

        // The active sheet: the one last given to LoadStyleSheetResource, else TextMesh Pro's
        // default sheet from Resources ("Style Sheets/Default Style Sheet"), else an empty sheet.
        public static TMP_StyleSheet instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = Resources.Load<TMP_StyleSheet>("Style Sheets/Default Style Sheet");
                    if (s_Instance == null)
                    {
                        s_Instance = CreateInstance<TMP_StyleSheet>();
                    }
                }
                return s_Instance;
            }
        }

        public List<TMP_Style> styles => m_StyleList;

        // Styles keyed by TMP_TextUtilities.GetSimpleHashCode(name); the first of a name wins.
        public Dictionary<int, TMP_Style> StyleDictionary
        {
            get
            {
                if (m_StyleDictionary == null)
                {
                    RefreshStyles();
                }
                return m_StyleDictionary;
            }
        }

        public static void LoadStyleSheetResource(TMP_StyleSheet styleSheet)
        {
            s_Instance = styleSheet;
            if (s_Instance != null)
            {
                s_Instance.RefreshStyles();
            }
        }

        public void RefreshStyles()
        {
            m_StyleDictionary = new Dictionary<int, TMP_Style>();
            foreach (var style in m_StyleList)
            {
                if (style != null && !m_StyleDictionary.ContainsKey(style.hashCode))
                {
                    m_StyleDictionary.Add(style.hashCode, style);
                }
            }
        }

        internal static void ResetStatics()
        {
            s_Instance = null;
        }
    }
}
