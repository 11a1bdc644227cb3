// Stand-in for Facepunch.Steamworks' SteamClient: a signed-in user, no Steam client needed.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Steamworks
{
    public static class SteamClient
    {
        /// <summary>The signed-in user's fixed 64-bit id (an individual-account id).</summary>
        private const ulong UserSteamId = 76561197960287930UL;

        public static bool IsValid { get; private set; }

        public static bool IsLoggedOn => IsValid;

        public static SteamId SteamId => new SteamId { Value = IsValid ? UserSteamId : 0UL };

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            IsValid = true;
        }

        /// <summary>Already running under Steam here, so no relaunch is needed.</summary>
        public static bool RestartAppIfNecessary(uint appid)
        {
            return false;
        }

        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
            IsValid = false;
        }

#pragma warning disable CA2255 // the stand-in hooks itself into the engine stand-in when loaded
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void HookIntoHost()
        {
            PlayerLoop.Reset += Clear;
        }

        /// <summary>The host's reset: no session, not subscribed, no achievements named.</summary>
        internal static void Clear()
        {
            IsValid = false;
            SteamApps.Subscribed = false;
            SteamUserStats.Clear();
        }
    }
}
