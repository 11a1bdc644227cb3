/*
 * A ScriptableObject asset holds Ink variable names and TextMeshPro style names with their hash
 * codes, and is reached through a lazily loaded static instance. RefreshComponentData copies the
 * Ink name cache into an array and rebuilds the style name and hash arrays from the default
 * TextMeshPro style sheet.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core;
using Sirenix.OdinInspector;
using TMPro;

namespace Core.ScriptableObjects
{

    [CreateAssetMenu(menuName = "Data Dump")]
    public class DataDump : ScriptableObject
    {

        private static DataDump _Instance;

        //Static instance of DataDump which allows it to be accessed by any other script.
        public static DataDump Instance
        {
            get
            {
                if (!_Instance)
                {
                    // Loads the asset named "Data Dump" from a Resources folder. If none is found,
                    // the field stays null, so the load is tried again on the next access.
                    _Instance = Resources.Load<DataDump>("Data Dump");
                }
                return _Instance;
            }
        }

        public List<string> InkVariableCache = new List<string>();
        public string[] InkVariables;
        public string[] TMP_Styles;
        public int[] TMP_StyleHashCodes;

        [Button("Refresh Ink Variable Data")]
        public void RefreshInkVarData()
        {
        }

        [Button("Copy Cache to Component Data")]
        public void RefreshComponentData()
        {
            InkVariables = InkVariableCache.ToArray();

            List<string> styleNames = new List<string>();
            List<int> styleHashCodes = new List<int>();

            // Index 0 is a "None" entry with hash 0. Each style at TMP_Styles[i] keeps its hash at
            // TMP_StyleHashCodes[i], with the no-style choice first.
            styleNames.Add("None");
            styleHashCodes.Add(0);
            foreach (KeyValuePair<int, TMP_Style> kvp in TMP_StyleSheet.instance.StyleDictionary)
            {
                styleNames.Add(kvp.Value.name);
                styleHashCodes.Add(kvp.Key);
            }

            TMP_Styles = styleNames.ToArray();
            TMP_StyleHashCodes = styleHashCodes.ToArray();

        }

    }
}
