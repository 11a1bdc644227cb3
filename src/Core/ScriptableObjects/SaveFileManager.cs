/*
 * Copies save data between PlayerPrefs and storage outside them. After the Steamworks manager
 * raises its initialised event, stored save files are loaded into PlayerPrefs as base64 strings.
 * Each time the director's save manager raises OnSavedData, those strings are written back out.
 * Both directions first pass the work to a platform save manager, and they use files under
 * Application.persistentDataPath only when that call returns false. One game-save file and four
 * ink-save files, one for each story type A to D, are handled, and the static helpers build their
 * names.
 */
using System;
using System.IO;
using Core.Arch;
using Core.Arch.Enums;
using Core.Control.Directors;
using UnityEngine;

namespace Core.ScriptableObjects
{
    public class SaveFileManager : MonoBehaviour
	{
		/// <summary>
		/// Must be assigned in the inspector, because OnEnable subscribes to its event without a
		/// null check.
		/// </summary>
		[SerializeField]
		private Objects.Scripts.SteamworksManager _steamworksManager = null;

		private const string _gameSaveFileName = "OtaGameSaveData";
		private const string _inkSaveFileName = "OtaInkSaveData";
		private const string _fileExtension = ".dat";
		/// <summary>
		/// Platform save backend, created in Awake. Unity runs Awake before OnEnable, so the
		/// backend exists before either event handler can fire.
		/// </summary>
		Objects.Scripts.ISaveFileManager _manager;

		private void Awake()
		{
			_manager = new Objects.Scripts.SteamworksSaveFileManager();
		}

		private void OnEnable()
		{
			// Keeps this object alive across scene loads, so the subscriptions made here stay
			// active.
			DontDestroyOnLoad(this);
			_steamworksManager.SteamworksInitialised += Initialise;
			Singleton<MainDirector>.Instance.SaveManager.OnSavedData += WriteSaveFiles;
		}

		private void OnDisable()
		{
			// The null checks let unsubscribing skip a missing reference instead of throwing
			// during teardown.
			if (_steamworksManager != null)
			{
				_steamworksManager.SteamworksInitialised -= Initialise;
			}
			if (Singleton<MainDirector>.Instance.SaveManager != null)
			{
				Singleton<MainDirector>.Instance.SaveManager.OnSavedData -= WriteSaveFiles;
			}
		}
		private void Initialise()
		{
			ReadExistingSaveFile();
		}

		private void ReadExistingSaveFile()
		{
			// A true result ends the method, so local files are read only when the platform
			// manager returns false.
			if (_manager.ReadExistingSaveFile(GetUserGameSaveFileName(),
				GetUserInkSaveFileName(GameStoryType.A),
				GetUserInkSaveFileName(GameStoryType.B),
				GetUserInkSaveFileName(GameStoryType.C),
				GetUserInkSaveFileName(GameStoryType.D))) return;

			// An existing file's raw bytes are stored as base64 under the PlayerPrefs key
			// SaveManager uses for that slot. A missing file leaves its key unchanged.
			if (File.Exists(GetUserGameSaveFilePath()))
			{
				byte[] bytes = File.ReadAllBytes(GetUserGameSaveFilePath());
				PlayerPrefs.SetString(SaveManager.GetUserGameSaveKey(), Convert.ToBase64String(bytes));
			}

			if (File.Exists(GetUserInkSaveFilePath(GameStoryType.A)))
			{
				byte[] bytes = File.ReadAllBytes(GetUserInkSaveFilePath(GameStoryType.A));
				PlayerPrefs.SetString(SaveManager.GetUserInkSaveKey(GameStoryType.A), Convert.ToBase64String(bytes));
			}

			if (File.Exists(GetUserInkSaveFilePath(GameStoryType.B)))
			{
				byte[] bytes = File.ReadAllBytes(GetUserInkSaveFilePath(GameStoryType.B));
				PlayerPrefs.SetString(SaveManager.GetUserInkSaveKey(GameStoryType.B), Convert.ToBase64String(bytes));
			}

			if (File.Exists(GetUserInkSaveFilePath(GameStoryType.C)))
			{
				byte[] bytes = File.ReadAllBytes(GetUserInkSaveFilePath(GameStoryType.C));
				PlayerPrefs.SetString(SaveManager.GetUserInkSaveKey(GameStoryType.C), Convert.ToBase64String(bytes));
			}

			if (File.Exists(GetUserInkSaveFilePath(GameStoryType.D)))
			{
				byte[] bytes = File.ReadAllBytes(GetUserInkSaveFilePath(GameStoryType.D));
				PlayerPrefs.SetString(SaveManager.GetUserInkSaveKey(GameStoryType.D), Convert.ToBase64String(bytes));
			}
		}

		/// <summary>
		/// Each PlayerPrefs string is read first, then handed to the platform manager or written to
		/// disk as a fallback.
		/// </summary>
		private void WriteSaveFiles()
		{
			// An unset key reads as an empty string, and the blank checks below then skip that
			// write.
			string userGameSaveString = PlayerPrefs.GetString(SaveManager.GetUserGameSaveKey());
			string userInkSaveStringA = PlayerPrefs.GetString(SaveManager.GetUserInkSaveKey(GameStoryType.A));
			string userInkSaveStringB = PlayerPrefs.GetString(SaveManager.GetUserInkSaveKey(GameStoryType.B));
			string userInkSaveStringC = PlayerPrefs.GetString(SaveManager.GetUserInkSaveKey(GameStoryType.C));
			string userInkSaveStringD = PlayerPrefs.GetString(SaveManager.GetUserInkSaveKey(GameStoryType.D));

			if (_manager.WriteSaveFile(GetUserGameSaveFileName(), userGameSaveString,
				GetUserInkSaveFileName(GameStoryType.A), userInkSaveStringA,
				GetUserInkSaveFileName(GameStoryType.B), userInkSaveStringB,
				GetUserInkSaveFileName(GameStoryType.C), userInkSaveStringC,
				GetUserInkSaveFileName(GameStoryType.D), userInkSaveStringD)) return;

			// Each string is decoded from base64 back to the original bytes. A value that is not
			// valid base64 makes Convert.FromBase64String throw, which stops the remaining writes.
			if (!string.IsNullOrWhiteSpace(userGameSaveString))
			{
				File.WriteAllBytes(GetUserGameSaveFilePath(), Convert.FromBase64String(userGameSaveString));
			}

			if (!string.IsNullOrWhiteSpace(userInkSaveStringA))
			{
				File.WriteAllBytes(GetUserInkSaveFilePath(GameStoryType.A), Convert.FromBase64String(userInkSaveStringA));
			}

			if (!string.IsNullOrWhiteSpace(userInkSaveStringB))
			{
				File.WriteAllBytes(GetUserInkSaveFilePath(GameStoryType.B), Convert.FromBase64String(userInkSaveStringB));
			}

			if (!string.IsNullOrWhiteSpace(userInkSaveStringC))
			{
				File.WriteAllBytes(GetUserInkSaveFilePath(GameStoryType.C), Convert.FromBase64String(userInkSaveStringC));
			}

			if (!string.IsNullOrWhiteSpace(userInkSaveStringD))
			{
				File.WriteAllBytes(GetUserInkSaveFilePath(GameStoryType.D), Convert.FromBase64String(userInkSaveStringD));
			}
		}

		private static string GetUserGameSaveFileName()
		{
			return $"{_gameSaveFileName}{_fileExtension}";
		}

		private static string GetUserGameSaveFilePath()
		{
			// Joins the persistent data folder and the file name with the platform's directory
			// separator.
			return $"{Application.persistentDataPath}{Path.DirectorySeparatorChar}{GetUserGameSaveFileName()}";
		}

		private static string GetUserInkSaveFileName(GameStoryType gameStoryType)
		{
			// Appends the enum name before the extension; for example, GameStoryType.B gives
			// OtaInkSaveDataB.dat.
			return $"{_inkSaveFileName}{gameStoryType}{_fileExtension}";
		}

		private static string GetUserInkSaveFilePath(GameStoryType gameStoryType)
		{
			return $"{Application.persistentDataPath}{Path.DirectorySeparatorChar}{GetUserInkSaveFileName(gameStoryType)}";
		}

		private void OnDestroy()
		{
			// Shuts down the platform backend when this object is destroyed.
			if (_manager != null) _manager.Shutdown();
		}
	}

}
