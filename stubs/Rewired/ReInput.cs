// Stand-in for Rewired's ReInput, PlayerHelper and Player (Guavaman Rewired): host-delivered actions.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        private static readonly PlayerHelper Players = new PlayerHelper();
        private static readonly HashSet<string> PressedButtons = new HashSet<string>();
        private static readonly Dictionary<string, float> PressedAxes = new Dictionary<string, float>();

        /// <summary>Unity's own input axis (not a Rewired action); the host's press of it goes to Input.</summary>
        private const string ScrollWheel = "Mouse ScrollWheel";

        internal static InputManager manager;

        /// <summary>The scene's input manager (registered on Awake, else looked up).</summary>
        private static InputManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = UnityEngine.Object.FindObjectOfType<InputManager>();
                }
                return manager;
            }
        }

        public static PlayerHelper players => Players;

#pragma warning disable CA2255 // the stand-in hooks itself into the engine stand-in when loaded
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void HookIntoHost()
        {
            Host.PressHandler = HostPress;
            PlayerLoop.EndOfFrame += ClearFrame;
            PlayerLoop.Reset += Clear;
        }

        /// <summary>
        /// The host's press of an action for the coming frame: "UISubmit" is a button press,
        /// "UIHorizontal+" / "UIHorizontal-" an axis at +1 / -1. False if the action is unknown.
        /// "Mouse ScrollWheel+" / "-" sets Unity's Input axis of that name for the frame.
        /// </summary>
        internal static bool HostPress(string action)
        {
            if (string.IsNullOrEmpty(action))
            {
                return false;
            }
            char last = action[action.Length - 1];
            if ((last == '+' || last == '-') && action.Length > 1)
            {
                string axis = action.Substring(0, action.Length - 1);
                if (axis == ScrollWheel)
                {
                    Input.SetAxis(ScrollWheel, last == '+' ? 1f : -1f);
                    return true;
                }
                if (!IsKnown(axis))
                {
                    return false;
                }
                PressedAxes[axis] = last == '+' ? 1f : -1f;
                return true;
            }
            if (!IsKnown(action))
            {
                return false;
            }
            PressedButtons.Add(action);
            return true;
        }

        internal static void ClearFrame()
        {
            PressedButtons.Clear();
            PressedAxes.Clear();
        }

        /// <summary>Forgets presses and the input manager (the host's reset).</summary>
        internal static void Clear()
        {
            ClearFrame();
            manager = null;
        }

        internal static string ActionName(int actionId)
        {
            InputManager current = Manager;
            if (current == null || current.actionNames == null || actionId < 0 || actionId >= current.actionNames.Count)
            {
                return null;
            }
            return current.actionNames[actionId];
        }

        internal static bool IsButtonDown(string action)
        {
            return action != null && (PressedButtons.Contains(action) || GetAxis(action) != 0f);
        }

        internal static float GetAxis(string action)
        {
            return action != null && PressedAxes.TryGetValue(action, out float value) ? value : 0f;
        }

        internal static bool AnyPressed => PressedButtons.Count > 0 || PressedAxes.Count > 0;

        private static bool IsKnown(string action)
        {
            InputManager current = Manager;
            return current != null && current.actionNames != null && current.actionNames.Contains(action);
        }
    }

    public sealed class PlayerHelper
    {
        private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

        internal PlayerHelper()
        {
        }

        public Player GetPlayer(int playerId)
        {
            if (!_players.TryGetValue(playerId, out Player player))
            {
                player = new Player();
                _players[playerId] = player;
            }
            return player;
        }
    }

    /// <summary>One player's view of the actions; every player sees the host's presses.</summary>
    public class Player
    {
        internal Player()
        {
        }

        public bool GetButtonDown(string actionName)
        {
            return ReInput.IsButtonDown(actionName);
        }

        public bool GetButtonDown(int actionId)
        {
            return ReInput.IsButtonDown(ReInput.ActionName(actionId));
        }

        public float GetAxisRaw(string actionName)
        {
            return ReInput.GetAxis(actionName);
        }

        public float GetAxisRaw(int actionId)
        {
            return ReInput.GetAxis(ReInput.ActionName(actionId));
        }

        public bool GetAnyButton()
        {
            return ReInput.AnyPressed;
        }

        /// <summary>
        /// Here this returns the same as GetAnyButton, because a host press lasts only one frame.
        /// In Rewired, GetAnyButtonDown is true only on the frame a button goes down, not while it
        /// is held.
        /// </summary>
        public bool GetAnyButtonDown()
        {
            return ReInput.AnyPressed;
        }
    }
}
