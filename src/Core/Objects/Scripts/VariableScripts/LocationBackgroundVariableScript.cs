/*
 * Scriptable asset that chooses one of two layer names for a location from an Ink variable.
 * ResolveScript reads the integer Ink variable named by InkVariableName, picks IfTrue or IfFalse,
 * and writes the choice to the location layer selected by Type.
 */
using Core.Arch;
using Core.Arch.Models;
using Core.Objects.Classes;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Core.Objects.Scripts.VariableScripts
{
    [CreateAssetMenu(fileName = "LBVS", menuName = "Location/Location Background Variable Script")]
    public class LocationBackgroundVariableScript : SerializedScriptableObject
    {
        [VerticalGroup("Variables")]
        public string InkVariableName;
        [VerticalGroup("Variables")]
        public BackgroundType Type;

        [VerticalGroup("Background Setting")]
        public string  IfTrue;
        [VerticalGroup("Background Setting")]
        public string IfFalse;
        
        public void ResolveScript(Location location)
        {
            // Only the value 1 selects IfTrue; 0, 2 or -1 all select IfFalse.
            var newValue = Singleton<DataModel>.Instance.GetInkVar<int>(InkVariableName) == 1 ? IfTrue : IfFalse;
            // Any Type value without a case here leaves the location unchanged.
            switch (Type)
            {
                case BackgroundType.Background:
                    location.BackgroundName = newValue;
                    break;
                case BackgroundType.Midground:
                    location.MidgroundName = newValue;
                    break;
                case BackgroundType.PlayerImage:
                    location.PlayerImageName = newValue;
                    break;
                case BackgroundType.Foreground:
                    location.ForegroundName = newValue;
                    break;
            }
        }
    }
}
