/*
 * Keeps a local array of per-achievement flags indexed by AchievementNames.AchievementEum and
 * mirrors unlocks to Steam. Initialise must build the array first. When Steam reports it is
 * initialised, achievements it already marks as unlocked are copied into the array. Gameplay calls
 * SetAchievementComplete to unlock new ones on Steam and locally. The whole array round-trips
 * through the save system as one compressed JSON string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Arch;
using Core.Control.Directors;
using Core.Objects.Classes;
using Core.ScriptableObjects;
using FullSerializer;
using Steamworks;
using Steamworks.Data;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class AchievementManager : Singleton<AchievementManager>
    {
        [SerializeField] private SteamworksManager _steamworksManager;

        [HideInInspector]
        public AchievementSaveItem[] achievementSaveData;
        public const bool CHEAT_SHOW_ALL_COMPLETED = false;

        private void OnEnable()
        {
            _steamworksManager.SteamworksInitialised += ProcessSteamAchievements;
        }
        
        private void OnDisable()
        {
            _steamworksManager.SteamworksInitialised -= ProcessSteamAchievements;
        }
        
        public void Initialise()
        {
            ResetSaveData();
        }

        private void ResetSaveData()
        {
            // One slot per enum value below Count, so casting an achievement enum to int indexes
            // the array directly.
            achievementSaveData = new AchievementSaveItem[(int)AchievementNames.AchievementEum.Count];
            for (int i = 0; i < achievementSaveData.Length; i++)
            {
                achievementSaveData[i] = new AchievementSaveItem();
            }
        }
        
        private void StartNewGame()
        {
            for (int i = 0; i < achievementSaveData.Length; ++i)
            {
                // Only the per-run flag is cleared; achieved and revealed carry over into the new
                // game.
                achievementSaveData[i].fromThisPlaythrough = false;
            }
        }
        
        #region Gamecenter

        private void ProcessAuthenticationSuccess()
        {
            Debug.Log("Authenticated, checking achievements");
        }

        private void ProcessAuthenticationFail(string result)
        {
            Debug.Log("Failed to authenticate: " + result);
        }
        
        private void ProcessSteamAchievements()
        {
            // Only achievements Steam already reports as unlocked are copied in; locked ones leave
            // the local flags unchanged.
            foreach (var achievement in SteamUserStats.Achievements)
            {
                if (achievement.State)
                {
                    SetSaveDataCompleteByID(achievement.Identifier, true);
                }
            }
        }
        
        // GC_Achievements no longer exist. Remap them
        private void SetSaveDataCompleteByID(string id, bool complete)
        {
            // This is a reverse lookup: SteamworksMapping maps enum names to Steam ids, so the
            // entry whose value is this id gives the enum name. An unknown id yields a default
            // pair with a null key, TryParse fails and the id is ignored.
            if (!Enum.TryParse(
                    AchievementNames.SteamworksMapping.FirstOrDefault(x => x.Value == id).Key,
                    out AchievementNames.AchievementEum achievement))
                return;

            // If the save data has not been built or loaded yet, the Steam state is dropped, not
            // queued.
            if (achievementSaveData == null)
                return;

            var item = achievementSaveData[(int) achievement];
            // An achievement first learned from Steam is marked as neither revealed nor earned
            // this playthrough.
            if (!item.achieved && complete)
            {
                item.revealed = false;
                item.fromThisPlaythrough = false;
            }

            item.achieved = complete;
            
            // Because achieved is already true here, the call below re-triggers the Steam
            // achievement but skips its local first-unlock block. So no analytics event fires and
            // fromThisPlaythrough stays false.
            if(item.achieved)
                SetAchievementComplete(achievement.ToString());
        }

        /// <summary>
        /// Takes the enum name, which is also the key into SteamworksMapping; names missing from
        /// the mapping are logged and change nothing.
        /// </summary>
        public void SetAchievementComplete(string achievementId)
        {
            if (!AchievementNames.SteamworksMapping.ContainsKey(achievementId))
            {
                Debug.LogError($"{nameof(AchievementManager)}::{nameof(SetAchievementComplete)} " +
                               $"could not find the key {achievementId} in GameCenterMapping");
                return;
            }

            // Steam
            if (SteamClient.IsValid && SteamApps.IsSubscribed)
            {
                // Steam is written to only when the client is running and subscribed to the app;
                // the local mirror below is updated either way.
                Achievement steamAchievement = new Achievement(AchievementNames.SteamworksMapping[achievementId]);
                steamAchievement.Trigger(true);
            }
            
            // Update local achievement mirror
            if (Enum.TryParse(achievementId, out AchievementNames.AchievementEum achievement))
            {
                if (achievementSaveData == null)
                    return;
                
                var item = achievementSaveData[(int) achievement];
                // Only the first unlock counts: it flags the achievement as earned this
                // playthrough and not yet revealed, and sends one analytics event. Repeat calls
                // change nothing locally.
                if (!item.achieved)
                {
                    item.revealed = false;
                    item.fromThisPlaythrough = true;
                    item.achieved = true;
                    UnityEngine.Analytics.AnalyticsEvent.AchievementUnlocked(achievement.ToString());
                }
            }
        }

        private void ProcessReportAchievementFinishedSuccess(string obj)
        {
            Debug.Log("Successfully reported achievement progress: " + obj);
        }

        private void ProcessReportAchievementFinishedFail(string obj)
        {
            Debug.Log("Failed to report achievement progress: " + obj);
        }

        public void ViewAchievements()
        {
        }


        #endregion
        
        internal void SetAchievementSaveRevealed(AchievementNames.AchievementEum myStampEnum)
        {
            // Needs the save array to exist, so call it after Initialise or a load.
            achievementSaveData[(int)myStampEnum].revealed = true;
        }
        
        #region Persistence
        
        public Dictionary<SaveReferenceType, string> GetAchievementManagerData()
        {
            Dictionary<SaveReferenceType, string> achievementData = new Dictionary<SaveReferenceType, string>();
            fsData serialisedData;
            // The assert call throws if FullSerializer reports failure or warnings, so no
            // dictionary is returned from a failed serialisation.
            MainDirector.Instance.SaveManager._serializer.TrySerialize(typeof(AchievementSaveItem[]), achievementSaveData,out serialisedData).AssertSuccessWithoutWarnings();           
            achievementData.Add(SaveReferenceType.Achievement_AchievementSaveData,fsJsonPrinter.CompressedJson(serialisedData));
            return achievementData;
        }
        
        public void SetAchievementManagerData(Dictionary<SaveReferenceType, string> achievementDataDict)
        {       
            // Expects the key written by GetAchievementManagerData; the deserialised array
            // replaces the current one.
            fsData parsedData = fsJsonParser.Parse(achievementDataDict[SaveReferenceType.Achievement_AchievementSaveData]);
            MainDirector.Instance.SaveManager._serializer.TryDeserialize(parsedData,ref achievementSaveData).AssertSuccessWithoutWarnings();
        }
        
        #endregion        
    }
}
