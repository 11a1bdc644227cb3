/*
 * A single constant whose value is "Settings".
 */
using System;
using Core.Arch;
using UnityEngine;
using Core.Objects.Classes;


namespace Core.Objects.Scripts
{
    public static class SettingsInkStrings
    {
        public const string SettingsTitle = "Settings";
    }
}
