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
    /// The marker's per-frame lerp factor while this control is selected; -1 keeps the default.
    /// </summary>
    public float highlighterSpeed = -1;
    public Vector3 offset = Vector3.zero;
}
