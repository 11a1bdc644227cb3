/*
 * Routes parameterless notifications by GlobalEvent key through one scene-wide instance, keeping
 * one multicast Action per key. AddListener creates a key's delegate or chains onto it, Invoke
 * calls the handlers chained on that key, and RemoveListener drops the whole key at once. Invoking
 * a key that has no entry only logs a message.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Arch
{
    public class GlobalEvents : Singleton<GlobalEvents>
    {
        /// <summary>
        /// Because += chains handlers in the order they were added, Invoke calls them in that same
        /// order.
        /// </summary>
        private Dictionary<GlobalEvent, Action> _events = new Dictionary<GlobalEvent, Action>();

        public void Invoke(GlobalEvent globalEventName)
        {
            if (_events.TryGetValue(globalEventName, out Action thisEvent))
            {
                thisEvent.Invoke();
            }
            else
            {
                Debug.Log("Event not found: " + globalEventName);
            }
        }

        private bool HasListener(GlobalEvent globalEventName)
        {
           return _events.ContainsKey(globalEventName) && _events[globalEventName] != null;
        }
        
        public void AddListener(GlobalEvent globalEventName, Action action)
        {
            if (HasListener(globalEventName) == false)
            {
                _events.Add(globalEventName, action);
            }
            else
            {
                _events[globalEventName] += action;
            }
        }

        public void RemoveListener(GlobalEvent globalEventName)
        {
            if (HasListener(globalEventName))
            {
                // Removing the key discards every handler registered for this event, not just one
                // of them.
                _events.Remove(globalEventName);
            }
            else
            {
                Debug.Log("Event not found, not removed: " + globalEventName);
            }
        }

        private void OnDestroy()
        {
            _events.Clear();
        }
    }
}
