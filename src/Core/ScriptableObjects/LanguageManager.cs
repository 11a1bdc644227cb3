/*
 * A ScriptableObject holds an array of LanguageData entries, and a static property loads it once
 * from Resources. GetLanguageData searches that array for a requested Language and returns null,
 * with a logged error, when none matches. An inspector button collects every language stylesheet's
 * style names and logs an error for each name absent from the default TMP stylesheet.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace Core.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Languages/Language Manager")]
    public class LanguageManager : ScriptableObject
    {
        private static LanguageManager _Instance;
        public static LanguageManager Instance
        {
            get
            {
                // Unity's bool conversion treats a destroyed or unloaded asset as false, so the
                // asset is loaded again in that case as well.
                if (!_Instance)
                {
                    // Returns null when no Resources folder holds an asset of this type under that
                    // name.
                    _Instance = Resources.Load<LanguageManager>("Language Manager");
                }

                return _Instance;
            }
        }

        public LanguageData[] Languages;

        public LanguageData GetLanguageData(Language language)
        {
            LanguageData output = null;
            // The first matching entry wins, so any later entries for the same language are never
            // returned.
            for (int i = 0; i < Languages.Length; i++)
            {
                if (Languages[i].Language == language)
                {
                    output = Languages[i];
                    break;
                }
            }

            if (output == null)
            {
                Debug.LogError($"LanguageManager: {language} not found");
            }
            return output;
        }
        
        [Button("Smoke Test")]
        private void SmokeTest()
        {
            var manager = LanguageManager.Instance;

            var styleDictionaryByLanguage = new Dictionary<string, List<string>>();
            foreach (LanguageData data in manager.Languages)
            {
                // Keys are asset names, so two LanguageData assets with the same name make Add
                // throw.
                styleDictionaryByLanguage.Add(data.name, new List<string>());
                foreach (var style in data.StyleSheet.StyleDictionary)
                {
                    styleDictionaryByLanguage[data.name].Add(style.Value.name);
                }
            }

            var tmpStyleList = new List<string>();
            foreach (var style in TMP_StyleSheet.instance.StyleDictionary)
            {
                tmpStyleList.Add(style.Value.name);
            }

            foreach (var style in tmpStyleList)
            {
                Debug.Log(style);
            }
            
            foreach (var dict in styleDictionaryByLanguage)
            {
                Debug.Log(dict.Key);
                foreach (var style in dict.Value)
                {
                    Debug.Log($"{dict.Key} - {style}");
                    // Styles are compared by name only, with exact case.
                    if (!tmpStyleList.Contains(style))
                    {
                        Debug.LogError($"Style mismatch: {style} ({dict.Key}) style not found in default stylesheet");
                    }
                }
            }
        }

        [Button("Populate Languages")]
        private void PopulateLanguageData()
        {
        }
    }
}
