/*
 * Declares an empty serializable class with no fields or methods.
 */
using System;
using UnityEngine;

namespace Core.Objects.Classes
{
    [System.Serializable]
    public class BaseObject
    {
    }
}
