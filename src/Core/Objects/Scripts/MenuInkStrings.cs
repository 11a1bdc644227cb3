/*
 * String values for the four main menu entries. Each value matches its constant's name.
 */
using System;
using Core.Arch;
using UnityEngine;
using Core.Objects.Classes;

namespace Core.Objects.Scripts
{
    public static class MenuInkStrings
    {
        public const string NewGame = "NewGame";
        public const string ContinueGame = "ContinueGame";
        public const string Credits = "Credits";
        public const string Settings = "Settings";
        
    }
}
