/*
 * Contract for reading and writing one game save file plus four ink save files, one per story A to
 * D. Read and write report success as a bool.
 */
using System;
using Core.Arch;
using UnityEngine;

namespace Core.Objects.Scripts
{
    public interface ISaveFileManager
    {
        bool ReadExistingSaveFile(string gameSaveFileName, string inkSaveFileNameA, string inkSaveFileNameB, string inkSaveFileNameC, string inkSaveFileNameD);
        bool WriteSaveFile(string gameSaveFileName, string gameData, string inkSaveFileNameA, string inkDataA, string inkSaveFileNameB, string inkDataB, string inkSaveFileNameC, string inkDataC, string inkSaveFileNameD, string inkDataD);
        void Shutdown();
    }
}
