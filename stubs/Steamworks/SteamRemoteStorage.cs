// Stand-in for Facepunch.Steamworks' SteamRemoteStorage: cloud files in a folder under persistentDataPath, off with GAME_STEAM_CLOUD=0.
using System;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        /// <summary>The folder standing in for the user's Steam Cloud: persistentDataPath/steam-cloud.</summary>
        internal static string Folder => Path.Combine(Application.persistentDataPath, "steam-cloud");

        /// <summary>Whether the user has Steam Cloud on: yes, unless GAME_STEAM_CLOUD is 0.</summary>
        public static bool IsCloudEnabledForAccount => Environment.GetEnvironmentVariable("GAME_STEAM_CLOUD") != "0";

        public static bool FileExists(string filename)
        {
            return File.Exists(Path.Combine(Folder, filename));
        }

        /// <summary>The file's bytes, or null when it cannot be read.</summary>
        public static byte[] FileRead(string filename)
        {
            string path = Path.Combine(Folder, filename);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static bool FileWrite(string filename, byte[] data)
        {
            try
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(Path.Combine(Folder, filename), data);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
