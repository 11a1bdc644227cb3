/*
 * An asset created from the inspector menu that holds a list of MusicSting entries, serialised
 * through Odin.
 */
using System.Collections.Generic;
using Core.Objects.Scripts;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Core.ScriptableObjects.MusicStringMapping
{
    [CreateAssetMenu(fileName = "New Music Stings Mapping", menuName = "MusicStingMapping/MusicStingMapping")]
    public class MusicStingMapping : SerializedScriptableObject
    {
        public List<MusicSting> MusicStings;
    }
}
