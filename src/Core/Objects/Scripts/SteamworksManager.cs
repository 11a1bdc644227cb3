/*
 * Keeps one Steam client alive across scenes. Awake initialises it with the fixed app id and only
 * logs a failure. Start raises SteamworksInitialised for listeners, Update pumps callbacks each
 * frame, and OnDisable shuts the client down.
 */
using Steamworks;
using System;
using UnityEngine;

namespace Core.Objects.Scripts
{

    public class SteamworksManager : MonoBehaviour
    {
        const int _appid = 480;

        public event Action SteamworksInitialised;

        private void Awake()
        {
            DontDestroyOnLoad(this);
            if (SteamClient.RestartAppIfNecessary((uint)_appid))
            {
                Application.Quit();
            }

            try
            {
                SteamClient.Init((uint)_appid, asyncCallbacks: true);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        private void Start()
        {
            SteamworksInitialised?.Invoke();
        }

        private void OnDisable()
        {
            SteamClient.Shutdown();
        }

        void Update()
        {
            SteamClient.RunCallbacks();
        }
    }
}
