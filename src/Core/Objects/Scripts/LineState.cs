/*
 * Four line states, from Remote (0) to Taken (3).
 */
using System;
using Core.Arch;
using UnityEngine;
using Core.Objects.Classes;

namespace Core.Objects.Scripts
{
    public enum LineState
    {
        Remote,
        Potential,
        Selected,
        Taken
    }
}
