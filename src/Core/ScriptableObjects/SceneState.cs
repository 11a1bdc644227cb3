/*
 * An asset describing one node in a graph of scene states. It holds the scenes listed for the
 * node, the memory zone it belongs to, and links to the next state, the back state and up to five
 * option states. Links left unset are null.
 */
using System.Collections.Generic;
using Core.Arch.Enums;
using Core.Objects.Classes;
using UnityEngine;

namespace Core.ScriptableObjects
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "SceneState")]
    public class SceneState : ScriptableObject
    {
        [Header("Is this the starting state? (Only one state should be set)")]
        public bool StartState;

        [Header("Scenes for this state")]
        public List<SceneReference> Scenes;
        
        [Header("Memory Zone that this state belongs to")]
        public MemoryZone MemoryZone;
        
        [Header("Connections")] 
        public SceneState NextState;
        public SceneState BackState;
        
        public SceneState Option1State;
        public SceneState Option2State;
        public SceneState Option3State;
        public SceneState Option4State;
        public SceneState Option5State;
    }
}
