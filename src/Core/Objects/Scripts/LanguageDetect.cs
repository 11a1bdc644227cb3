/*
 * Picks the game language once per install: a value already saved under SetLanguage in PlayerPrefs
 * wins, and otherwise the device's system language is mapped to a supported Language and stored.
 * Both paths end in SetCurrentLanguageFromDetect, so later runs get the same result even if the
 * system language changes.
 */
using Core.Arch;
using Core.Arch.Models;
using Core.ScriptableObjects;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class LanguageDetect : MonoBehaviour
    {
        /// <summary>
        /// This PlayerPrefs key holds the chosen Language as its int value; it is public and
        /// static, so other code can read or overwrite the same entry.
        /// </summary>
        public static string LanguageDetectKey = "SetLanguage";
        private const string _mountName = "OtaSave";

        public void Detect()
        {
            if (PlayerPrefs.HasKey(LanguageDetectKey))
            {
                // The stored int is cast straight back to Language, so it round-trips only while
                // the enum's numeric values stay the same.
                var value = PlayerPrefs.GetInt(LanguageDetectKey);
                Singleton<DataModel>.Instance.SetCurrentLanguageFromDetect((Language)value);
                
                return;
            }

            Language current;

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Arabic:
                    current = Language.Arabic;
                    break;
                // Generic Chinese falls through to Simplified.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    current = Language.ChineseSimp;
                    break;
                case SystemLanguage.ChineseTraditional:
                    current = Language.ChineseTrad;
                    break;
                case SystemLanguage.Dutch:
                    current = Language.Dutch;
                    break;
                case SystemLanguage.English:
                    current = Language.English;
                    break;
                case SystemLanguage.French:
                    current = Language.French;
                    break;
                case SystemLanguage.German:
                    current = Language.German;
                    break;
                case SystemLanguage.Italian:
                    current = Language.Italian;
                    break;
                case SystemLanguage.Japanese:
                    current = Language.Japanese;
                    break;
                case SystemLanguage.Korean:
                    current = Language.Korean;
                    break;
                case SystemLanguage.Spanish:
                    current = Language.Spanish;
                    break;
                // Portuguese maps to the Brazilian variant.
                case SystemLanguage.Portuguese:
                    current = Language.PortugueseBrazilian;
                    break;
                case SystemLanguage.Russian:
                    current = Language.Russian;
                    break;
                case SystemLanguage.Turkish:
                    current = Language.Turkish;
                    break;
                // Any other system language falls back to English, and that fallback is saved too,
                // so it sticks on later runs.
                default:
                    current = Language.English;
                    break;
            }
            
            // Saved before it is applied, so the next call takes the early PlayerPrefs branch.
            // Example: a device set to Portuguese stores PortugueseBrazilian on its first run, and
            // later runs read that back without checking the system language again.
            PlayerPrefs.SetInt(LanguageDetectKey, (int)current);
            Singleton<DataModel>.Instance.SetCurrentLanguageFromDetect(current);
        }
    }
}
