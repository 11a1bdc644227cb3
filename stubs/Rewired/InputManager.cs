// Stand-in for Rewired's InputManager component (Guavaman Rewired): the scene's action list.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>Defines the actions; an action's id is its index in actionNames.</summary>
    public class InputManager : MonoBehaviour
    {
        public List<string> actionNames = new List<string>();

        private void Awake()
        {
            if (ReInput.manager == null)
            {
                ReInput.manager = this;
            }
        }

        private void OnDestroy()
        {
            if (ReInput.manager == this)
            {
                ReInput.manager = null;
            }
        }
    }
}
