/*
 * Selects one of three rendering targets for the blur: screen, UI or UI only.
 */
using UnityEngine;

namespace SuperBlur
{
    public enum RenderMode
    {
        Screen,
        UI,
        OnlyUI
    }
}
