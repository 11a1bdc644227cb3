using UnityEngine;

public class HighlighterConfig : MonoBehaviour
{
    /// <summary>
    /// Optional per-control settings read by Highlighter while this object is the current
    /// selection.
    /// </summary>
    public GameObject PositionOverrideObject;
    public bool isShowHighlighter = true;
    /// <summary>
    /// Only compared with -1: any other value switches the marker to a fixed lerp factor of 0.25,
    /// the value itself is not used.
    /// </summary>
    public float highlighterSpeed = -1;
    public Vector3 offset = Vector3.zero;
}
