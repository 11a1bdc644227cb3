/*
 * Opens a store page through the Steam overlay when the client is valid and logged on, and falls
 * back to a browser URL otherwise. Leave advances to the next scene.
 */
using Core.Control.Directors;
using Steamworks;
using UnityEngine;

namespace Core.Control.Controllers
{
	public class DemoController : MonoBehaviour
	{
        private const uint StoreAppId = 0;

        public void OpenOverTheAlps()
        {
            if (SteamClient.IsValid && SteamClient.IsLoggedOn)
                SteamFriends.OpenStoreOverlay((AppId) StoreAppId);
            else
                Application.OpenURL("https://store.example/demo");
        }

		public void Leave()
        {
            SceneDirector.Instance.Next();
        }
	}
}
