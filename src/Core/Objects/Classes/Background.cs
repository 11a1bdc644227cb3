/*
 * Holds inspector-editable settings for a background: X and Y speeds, hue, saturation and value as
 * separate floats, minimum and maximum anchor offsets, and a rotation. All fields sit in an Odin
 * Inspector "Advanced" foldout, with headers splitting them into sections.
 */
using UnityEngine;

namespace Core.Objects.Classes
{
    [System.Serializable]
    public class Background
    {
        [Sirenix.OdinInspector.FoldoutGroup("Advanced")]
        [Header("Speeds")]
        public float XSpeed;
        [Sirenix.OdinInspector.FoldoutGroup("Advanced")]
        public float YSpeed;

        [Sirenix.OdinInspector.FoldoutGroup("Advanced")]
        [Header("Colour Values")]
        public float ColourHue;
        [Sirenix.OdinInspector.FoldoutGroup("Advanced")]
        public float ColourSaturation;
        [Sirenix.OdinInspector.FoldoutGroup("Advanced")]
        public float ColourValue;

        [Sirenix.OdinInspector.FoldoutGroup("Advanced")]
        [Header("Offsets")]
        public Vector2 MinAnchorsOffset;
        [Sirenix.OdinInspector.FoldoutGroup("Advanced")]
        public Vector2 MaxAnchorsOffset;
        [Sirenix.OdinInspector.FoldoutGroup("Advanced")]
        public float rotation;
    }
}
