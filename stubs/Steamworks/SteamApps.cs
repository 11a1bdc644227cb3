// Stand-in for Facepunch.Steamworks' SteamApps: ownership answers false (unpaid).
namespace Steamworks
{
    public static class SteamApps
    {
        /// <summary>
        /// Whether the user owns the app. False (unpaid); only a test's own code may set it,
        /// through this internal property (InternalsVisibleTo Game.Tests). The host's reset clears it.
        /// </summary>
        internal static bool Subscribed { get; set; }

        public static bool IsSubscribed => Subscribed;

        public static bool IsSubscribedToApp(AppId appid)
        {
            return Subscribed;
        }
    }
}
