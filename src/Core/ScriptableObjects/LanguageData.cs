/*
 * A per-language asset that groups four Ink story files, an Ink constants file, the language it
 * serves, flags for Arabic support and no italics, a TextMeshPro style sheet and a font list.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Core.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Languages/Language Data")]
    public class LanguageData : ScriptableObject
    {
        [Header("Story files")]
        public TextAsset InkFileA;
        public TextAsset InkFileB;
        public TextAsset InkFileC;
        public TextAsset InkFileD;
        [Header("Const file")]
        public TextAsset InkConstFile;
        [Header("Settings")]
        public Language Language;
        public bool ArabicSupport;
        public bool NoItalics;
        public TMP_StyleSheet StyleSheet;
        public List<TMP_FontAsset> Fonts;
    }
}
