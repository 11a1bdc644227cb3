// Stand-in for Facepunch.Steamworks' SteamFriends: the overlay is only logged.
using UnityEngine;

namespace Steamworks
{
    public static class SteamFriends
    {
        public static void OpenStoreOverlay(AppId id, OverlayToStoreFlag overlay = OverlayToStoreFlag.None)
        {
            Debug.Log("Steam overlay: store page of app " + id);
        }
    }
}
