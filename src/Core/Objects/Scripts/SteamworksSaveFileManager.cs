/*
 * Syncs save data between Steam Cloud and PlayerPrefs, where saves are kept as base64 strings.
 * Reading copies each remote file's bytes into its PlayerPrefs key, and writing decodes the given
 * strings back to bytes for the remote files. One game save and four ink saves, one per story A to
 * D, travel the same way.
 */
using Core.Arch.Enums;
using Rewired;
using Steamworks;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class SteamworksSaveFileManager : ISaveFileManager
    {
        public bool ReadExistingSaveFile(
            string gameSaveFileName,
            string inkSaveFileNameA, string inkSaveFileNameB,
            string inkSaveFileNameC, string inkSaveFileNameD)
        {
            // Returns false without touching PlayerPrefs when the Steam client isn't valid or the
            // account has cloud saves off. Once past these checks the result is true even if no
            // remote file exists.
            if (!SteamClient.IsValid) return false;

            if (!SteamRemoteStorage.IsCloudEnabledForAccount) return false;
            // A missing remote file leaves whatever PlayerPrefs already holds under that key.
            if (SteamRemoteStorage.FileExists(gameSaveFileName))
            {
                var data = SteamRemoteStorage.FileRead(gameSaveFileName);
                PlayerPrefs.SetString(Core.ScriptableObjects.SaveManager.GetUserGameSaveKey(), System.Convert.ToBase64String(data));
            }

            if (SteamRemoteStorage.FileExists(inkSaveFileNameA))
            {
                var data = SteamRemoteStorage.FileRead(inkSaveFileNameA);
                PlayerPrefs.SetString(Core.ScriptableObjects.SaveManager.GetUserInkSaveKey(GameStoryType.A), System.Convert.ToBase64String(data));
            }
            if (SteamRemoteStorage.FileExists(inkSaveFileNameB))
            {
                var data = SteamRemoteStorage.FileRead(inkSaveFileNameB);
                PlayerPrefs.SetString(Core.ScriptableObjects.SaveManager.GetUserInkSaveKey(GameStoryType.B), System.Convert.ToBase64String(data));
            }
            if (SteamRemoteStorage.FileExists(inkSaveFileNameC))
            {
                var data = SteamRemoteStorage.FileRead(inkSaveFileNameC);
                PlayerPrefs.SetString(Core.ScriptableObjects.SaveManager.GetUserInkSaveKey(GameStoryType.C), System.Convert.ToBase64String(data));
            }
            if (SteamRemoteStorage.FileExists(inkSaveFileNameD))
            {
                var data = SteamRemoteStorage.FileRead(inkSaveFileNameD);
                PlayerPrefs.SetString(Core.ScriptableObjects.SaveManager.GetUserInkSaveKey(GameStoryType.D), System.Convert.ToBase64String(data));
            }

            return true;
        }

        public bool WriteSaveFile(
            string gameSaveFileName, string gameData,
            string inkSaveFileNameA, string inkDataA,
            string inkSaveFileNameB, string inkDataB,
            string inkSaveFileNameC, string inkDataC,
            string inkSaveFileNameD, string inkDataD)
        {
            // Same two guards as reading. A result of true only means the guards passed, not that
            // every file was written.
            if (!SteamClient.IsValid) return false;

            if (!SteamRemoteStorage.IsCloudEnabledForAccount) return false;
            // Null, empty or whitespace data skips that file and keeps its previous cloud copy.
            // Any other string must be valid base64, or Convert.FromBase64String throws a
            // FormatException after the earlier files have already been written.
            if (!string.IsNullOrWhiteSpace(gameData))
            {
                SteamRemoteStorage.FileWrite(gameSaveFileName, System.Convert.FromBase64String(gameData));
            }
            if (!string.IsNullOrWhiteSpace(inkDataA))
            {
                SteamRemoteStorage.FileWrite(inkSaveFileNameA, System.Convert.FromBase64String(inkDataA));
            }
            if (!string.IsNullOrWhiteSpace(inkDataB))
            {
                SteamRemoteStorage.FileWrite(inkSaveFileNameB, System.Convert.FromBase64String(inkDataB));
            }
            if (!string.IsNullOrWhiteSpace(inkDataC))
            {
                SteamRemoteStorage.FileWrite(inkSaveFileNameC, System.Convert.FromBase64String(inkDataC));
            }
            if (!string.IsNullOrWhiteSpace(inkDataD))
            {
                SteamRemoteStorage.FileWrite(inkSaveFileNameD, System.Convert.FromBase64String(inkDataD));
            }
            return true;
        }

        public void Shutdown()
        {
        }
    }
}
