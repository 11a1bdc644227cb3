using System;
using UnityEngine;
using Core.Audio.Classes;

namespace Core.Objects.Classes
{
    /// <summary>
    /// Empty serializable base type.
    /// </summary>
    [System.Serializable]
    public class BaseObject
    {
    }
}
