/*
 * Implements the save file interface with mount-style paths built in the constructor. Reading and
 * writing return false for any input, and Shutdown does nothing.
 */
using Core.Arch.Enums;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public class SwitchSaveFileManager : ISaveFileManager
    {
        private const string _mountName = "OtaSave";
        private const string _gameSaveFileName = "OtaGameSaveData";
        private const string _inkSaveFileName = "OtaInkSaveData";

        private readonly string _gameSaveFilePath;
        private readonly string _inkSaveFilePathA;
        private readonly string _inkSaveFilePathB;
        private readonly string _inkSaveFilePathC;
        private readonly string _inkSaveFilePathD;

        public SwitchSaveFileManager()
        {
            // Paths take the form mount:/file, for example OtaSave:/OtaGameSaveData. The ink paths
            // append the enum member's name, giving OtaSave:/OtaInkSaveDataA through
            // OtaSave:/OtaInkSaveDataD.
            _gameSaveFilePath = $"{_mountName}:/{_gameSaveFileName}";
            _inkSaveFilePathA = $"{_mountName}:/{_inkSaveFileName}{GameStoryType.A}";
            _inkSaveFilePathB = $"{_mountName}:/{_inkSaveFileName}{GameStoryType.B}";
            _inkSaveFilePathC = $"{_mountName}:/{_inkSaveFileName}{GameStoryType.C}";
            _inkSaveFilePathD = $"{_mountName}:/{_inkSaveFileName}{GameStoryType.D}";
        }

        public bool ReadExistingSaveFile(
            string gameSaveFileName,
            string inkSaveFileNameA, string inkSaveFileNameB,
            string inkSaveFileNameC, string inkSaveFileNameD)
        {
            // The passed file names are not used, and returning false reports that no save was
            // read.
            return false;
        }

        public bool WriteSaveFile(
            string gameSaveFileName, string gameData,
            string inkSaveFileNameA, string inkDataA,
            string inkSaveFileNameB, string inkDataB,
            string inkSaveFileNameC, string inkDataC,
            string inkSaveFileNameD, string inkDataD)
        {
            // Reports the write as not done for any input.
            return false;
        }

        public void Shutdown()
        {
        }
    }
}
