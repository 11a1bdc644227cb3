/*
 * An asset that holds one KeyCode per input action, each assigned in the Inspector. It has no
 * logic of its own.
 */
using UnityEngine;

namespace Core.ScriptableObjects {

    [CreateAssetMenu(menuName = "Keybindings/Keybindings")]
    public class Keybindings : ScriptableObject {
        public KeyCode Map;
        public KeyCode Notes;
        public KeyCode Continue;
        public KeyCode Return;
        public KeyCode Pause;
        public KeyCode StampRight;
        public KeyCode StampLeft;
        public KeyCode SelectStamp;        
    }

}
