/*
 * Saves and restores game state in Unity PlayerPrefs for four story variants, A to D. A save is a
 * SaveGame object serialized to JSON with FullSerializer, gzip-compressed and base64-encoded under
 * a game key made of a prefix plus the static player id, while each variant's Ink story state is
 * stored separately under the Ink prefix plus the id plus the variant name. SaveGame fills slot 0
 * from DataModel and the achievement and audio managers and writes it, and LoadGame reads slot 0
 * back, picks a variant from the non-blank Ink strings and rebuilds DataModel before restarting
 * the Ink loop. At boot, ShouldAskUser compares the cached local and cloud saves by date and
 * unique identifier, and either copies one under the current id through ChooseSaveGame or reports
 * a conflict. Version 1 keys hold plain JSON; they are converted when read and refreshed when
 * written so that they stay in step with the version 2 keys.
 */
using System;
using System.Collections.Generic;
using Core.Arch;
using Core.Arch.Utilities;
using Core.Control.Directors;
using Core.Objects.Scripts;
using FullSerializer;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using Steamworks;
using UnityEngine;
using Core.Arch.Enums;
using Core.Arch.Managers;
using Core.Arch.Models;

namespace Core.ScriptableObjects
{
    /// <summary>
    /// As a ScriptableObject created from the Save/Save Manager menu, the slot array and the test
    /// saves below are asset references assigned in the editor rather than built in code.
    /// </summary>
    [CreateAssetMenu(menuName = "Save/Save Manager")]
    public class SaveManager : ScriptableObject
    {
		/// <summary>
		/// Version 1 keys hold uncompressed JSON under the prefix plus the player id, with no
		/// variant suffix; the Ink key only ever carries variant A's story.
		/// </summary>
		private const string _keySaveInkDataV1 = "OTAInkJson";
		private const string _keySaveGameDataV1 = "OTAGameJson";
        /// <summary>
        /// Version 2 prefixes hold gzip plus base64 text. The Ink prefix is followed by the id and
        /// the enum name, so with id "default" and variant B the key is "OTAInkJsonGzipdefaultB".
        /// </summary>
        public const string KeySaveInkDataV2 = "OTAInkJsonGzip";
        public const string KeySaveGameDataV2 = "OTAGameJsonGzip";
        /// <summary>
        /// Id under which a save written before a platform id existed is found; GetLocalSave falls
        /// back to it and ShouldAskUser rewrites such a save under the current id.
        /// </summary>
        private const string _teamPlayerIdDefault = "default";
		/// <summary>
		/// Set from the chosen variant's saved location whenever a save or test save is loaded.
		/// </summary>
		public string currentLocation;

		/// <summary>
		/// One serializer instance is shared by every save, load and conflict write in this class.
		/// </summary>
		public fsSerializer _serializer = new fsSerializer();

		public SaveGame writeTo;
		/// <summary>
		/// Scratch save filled only by SaveToPlayerPrefs, and only with variant A fields plus
		/// achievement and audio data.
		/// </summary>
		public SaveGame tempSavePrefsOnly;

		private bool _isPlaying = false;

		/// <summary>
		/// Every read and write here goes through index 0; SaveGame dereferences that element
		/// directly, so it must hold an object, and ClearSave reports an error when it is null.
		/// </summary>
		public SaveGame[] SaveGameSlots = new SaveGame[3];

        // used to check conflict between cloud and local saves on boot
        private SaveGame _cachedLocalSave;
        /// <summary>
        /// Returned as-is by GetCloudSave; ShouldAskUser clears both caches before it compares
        /// them.
        /// </summary>
        private SaveGame _cachedCloudSave;

        /// <summary>
        /// Static, so every SaveManager instance and the static key helpers build keys from the
        /// same id; it stays null until SetTeamPlayerId runs.
        /// </summary>
        private static string _teamPlayerId;

        /// <summary>
        /// Raised at the end of SaveGame, after every key for that save has been written.
        /// </summary>
        public event Action OnSavedData;
        /// <summary>
        /// Raised with the new id so listeners can rebuild keys that depend on it.
        /// </summary>
        public event Action<string> OnTeamPlayerIdSet;

        /// <summary>
        /// Each inline button below passes its paired asset to TestLoad, which restores only the
        /// variant A Ink state and location from it.
        /// </summary>
        [InfoBox("Click button on the right to load a save at each corresponding location", InfoMessageType.Info)]
        [Title("Load Test Saves")]
        [InlineButton("chiasso", "1.1 chiasso")]
        public SaveGame _chiasso;
        public void chiasso()
        {
            TestLoad(_chiasso);
        }
        [InlineButton("rivasanvitale", "1.2 riva san vitale")]
        public SaveGame _rivasanvitale;
        public void rivasanvitale()
        {
            TestLoad(_rivasanvitale);
        }
        [InlineButton("melidecrossing", "1.3 melide crossing")]
        public SaveGame _melidecrossing;
        public void melidecrossing()
        {
            TestLoad(_melidecrossing);
        }
        [InlineButton("lugano", "1.4 lugano")]
        public SaveGame _lugano;
        public void lugano()
        {
            TestLoad(_lugano);
        }
        [InlineButton("rivera", "1.5 rivera")]
        public SaveGame _rivera;
        public void rivera()
        {
            TestLoad(_rivera);
        }
        [InlineButton("monteceneri", "1.6 monte ceneri")]
        public SaveGame _monteceneri;
        public void monteceneri()
        {
            TestLoad(_monteceneri);
        }
        [InlineButton("cadenazzo", "1.7 cadenazzo")]
        public SaveGame _cadenazzo;
        public void cadenazzo()
        {
            TestLoad(_cadenazzo);
        }
        [InlineButton("bellinzona", "1.8 bellinzona")]
        public SaveGame _bellinzona;
        public void bellinzona()
        {
            TestLoad(_bellinzona);
        }
        [InlineButton("biasco", "2.9 biasco")]
        public SaveGame _biasco;
        public void biasco()
        {
            TestLoad(_biasco);
        }
        [InlineButton("lavorgo", "2.10 larvorgo")]
        public SaveGame _lavorgo;
        public void lavorgo()
        {
            TestLoad(_lavorgo);
        }
        [InlineButton("ambri", "2.11 ambri")]
        public SaveGame _ambri;
        public void ambri()
        {
            TestLoad(_ambri);
        }
        [InlineButton("oratario", "2.12 oratario santa barbara")]
        public SaveGame _oratario;
        public void oratario()
        {
            TestLoad(_oratario);
        }
        [InlineButton("airolo", "2.13 airolo")]
        public SaveGame _airolo;
        public void airolo()
        {
            TestLoad(_airolo);
        }
        [InlineButton("gotthardtunnel", "2.14 gotthard tunnel")]
        public SaveGame _gotthardtunnel;
        public void gotthardtunnel()
        {
            TestLoad(_gotthardtunnel);
        }
        [InlineButton("goschenen", "2.15 goschenen")]
        public SaveGame _goschenen;
        public void goschenen()
        {
            TestLoad(_goschenen);
        }
        [InlineButton("furkapass", "3.16 furka pass")]
        public SaveGame _furkapass;
        public void furkapass()
        {
            TestLoad(_furkapass);
        }
        [InlineButton("meiringen", "3.17 meiringen")]
        public SaveGame _meiringen;
        public void meiringen()
        {
            TestLoad(_meiringen);
        }
        [InlineButton("interlaken", "3.18 interlaken")]
        public SaveGame _interlaken;
        public void interlaken()
        {
            TestLoad(_interlaken);
        }
        [InlineButton("lauterbrunnen", "3.19 lauterbrunnen")]
        public SaveGame _lauterbrunnen;
        public void lauterbrunnen()
        {
            TestLoad(_lauterbrunnen);
        }
        [InlineButton("jungfraujoch", "3.20 jungfraujoch")]
        public SaveGame _jungfraujoch;
        public void jungfraujoch()
        {
            TestLoad(_jungfraujoch);
        }
        [InlineButton("fieschergabelhorn", "4.21 fiescher gabelhorn")]
        public SaveGame _fieschergabelhorn;
        public void fieschergabelhorn()
        {
            TestLoad(_fieschergabelhorn);
        }
        [InlineButton("aletschglacier", "4.22 aletsch glacier")]
        public SaveGame _aletschglacier;
        public void aletschglacier()
        {
            TestLoad(_aletschglacier);
        }
        [InlineButton("eggishornstation", "4.23 eggishorn station")]
        public SaveGame _eggishornstation;
        public void eggishornstation()
        {
            TestLoad(_eggishornstation);
        }
        [InlineButton("fiesch", "4.24 fiesch")]
        public SaveGame _fiesch;
        public void fiesch()
        {
            TestLoad(_fiesch);
        }
        [InlineButton("overthealps", "4.25 over the alps")]
        public SaveGame _overthealps;
        public void overthealps()
        {
            TestLoad(_overthealps);
        }
        [InlineButton("aupeninsula", "4.26 au peninsula")]
        public SaveGame _aupeninsula;
        public void aupeninsula()
        {
            TestLoad(_aupeninsula);
        }
        [InlineButton("zurich", "4.26 zurich")]
        public SaveGame _zurich;
        public void zurich()
        {
            TestLoad(_zurich);
        }
        [InlineButton("rheinfall", "4.27 rheinfall")]
        public SaveGame _rheinfall;
        public void rheinfall()
        {
            TestLoad(_rheinfall);
        }
        [InlineButton("zurichepilogue", "4.28 zurich epilogue")]
        public SaveGame _zurichepilogue;
        public void zurichepilogue()
        {
            TestLoad(_zurichepilogue);
        }

		/// <summary>
		/// Only input that parses as JSON is compressed and base64-encoded; input that fails to
		/// parse is returned unchanged. The load paths rely on this when they pass stored text
		/// through it.
		/// </summary>
		[Button("Convert json to gzip + base64")]
		public string ConvertJsonToGzipBase64(string jsonString)
		{
			fsData fsdata;
			// Keeps the original text as the result if parsing fails.
			string jsonStringGzip64 = jsonString; // default gets overridden
			fsResult r = fsJsonParser.Parse(jsonString, out fsdata);

			if(!r.Failed) // no error occured, it is json
			{
				jsonStringGzip64 = Convert.ToBase64String (StringZipExtensions.Compress (jsonString));
			}

			return jsonStringGzip64;
		}

        /// <summary>
        /// Writes the game JSON and Ink JSON as gzip+base64 under the version 2 keys, the Ink under
        /// story A's. It also stores gzip+base64 copies under two fixed keys so that
        /// LoadFromPlayerPrefs can act as if those were cloud variables.
        /// </summary>
        [InfoBox("Saves json to playerprefs only", InfoMessageType.Warning)]
		[Button("Save to playerprefs")]
		public void SaveToPlayerPrefs()
		{
            tempSavePrefsOnly.Location = DataModel.Instance.AtLocation.InkVarName;
            tempSavePrefsOnly.InkJson = DataModel.Instance.InkStory.state.ToJson();
			tempSavePrefsOnly.DateTime = System.DateTime.Now;
			tempSavePrefsOnly.JournalContentBlockData = DataModel.Instance.journalData.GetJournalData(GameStoryType.A);
			tempSavePrefsOnly.JournalData = DataModel.Instance.journalData.GetJournalExtraData ();
			tempSavePrefsOnly.DataModelData = DataModel.Instance.GetDataModelData ();
            tempSavePrefsOnly.AchievementManagerData = AchievementManager.Instance.GetAchievementManagerData();
            tempSavePrefsOnly.AudioManagerData = AudioManager.Instance.GetAudioManagerData();

            fsData serializedData;
            // The assertion raises an exception on failure or warnings, so no key is written for a
            // save that did not serialize cleanly.
            _serializer.TrySerialize(typeof(SaveGame), this.tempSavePrefsOnly, out serializedData).AssertSuccessWithoutWarnings();
            SetPlayerPref (SaveManager.KeySaveGameDataV2 + _teamPlayerId, Convert.ToBase64String (fsJsonPrinter.CompressedJson (serializedData).Compress ()));
            SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.A, Convert.ToBase64String (tempSavePrefsOnly.InkJson.Compress ()));

            SetPlayerPref ("OTA_Game_Gzip", Convert.ToBase64String (fsJsonPrinter.CompressedJson(serializedData).Compress ()));
            SetPlayerPref ("OTA_Ink_Gzip", Convert.ToBase64String (tempSavePrefsOnly.InkJson.Compress ()));
		}
		
		/// <summary>
		/// Decompresses the two fixed-key copies and stores the resulting JSON as gzip+base64 under
		/// the version 2 keys, the Ink under story A's, then runs the normal load. If a fixed key
		/// is missing, GetString returns an empty string and decoding yields an empty array.
		/// </summary>
		[Button("Load from playerprefs")]
		public void LoadFromPlayerPrefs()
		{
            // simulate load from two cloud variables
            byte[] dataGame = Convert.FromBase64String(PlayerPrefs.GetString ("OTA_Game_Gzip"));
            byte[] dataInk = Convert.FromBase64String(PlayerPrefs.GetString ("OTA_Ink_Gzip"));
          
            // The decompressed text goes through ConvertJsonToGzipBase64, so it is re-encoded only
            // if it parses as JSON and is otherwise stored as the raw text.
            SetPlayerPref (SaveManager.KeySaveGameDataV2 + _teamPlayerId, ConvertJsonToGzipBase64 (dataGame.DecompressToString ()));
            SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.A, ConvertJsonToGzipBase64 (dataInk.DecompressToString ()));

            LoadGame();
		}

		/// <summary>
		/// Refreshes only the given variant's fields on slot 0 and keeps the other variants' fields
		/// as they were, so the single game key carries metadata for all four variants while the
		/// Ink text also goes to that variant's own key. Achievement and audio data are captured on
		/// every save.
		/// </summary>
		[InfoBox("Don't worry about these", InfoMessageType.Warning)]
		[Button("Test Save")]
        public void SaveGame(GameStoryType gameStoryType)
        {
            SaveGame saveGame = SaveGameSlots[0];
            saveGame.TeamPlayerID = _teamPlayerId;

            string guid;
            // The identifier is created on the first save and reused afterwards;
            // UniqueIdentifiersAreSame compares it to tell whether two saves came from the same
            // PlayerPrefs store.
            if (PlayerPrefs.HasKey("Guid"))
            {
                guid = PlayerPrefs.GetString("Guid");
            }
            else
            {
                guid = Guid.NewGuid().ToString();
                PlayerPrefs.SetString("Guid", guid);

            }

            saveGame.UniqueIdentifier = guid;

            saveGame.AchievementManagerData = AchievementManager.Instance.GetAchievementManagerData();
            saveGame.AudioManagerData = AudioManager.Instance.GetAudioManagerData();

            PlayerPrefs.DeleteKey("UpdatedButNotSavedMusicVolume");

            PlayerPrefs.DeleteKey("UpdatedButNotSavedSFXVolume");

            // An out-of-range variant throws here, after the identifier and the volume keys have
            // been handled but before anything is serialized or written.
            switch (gameStoryType)
            {
                case GameStoryType.A:

                    UpdateSaveGameTypeA(ref saveGame);
                
                    break;
                case GameStoryType.B:

                    UpdateSaveGameTypeB(ref saveGame);
                
                    break;
                
                case GameStoryType.C:

                    UpdateSaveGameTypeC(ref saveGame);
                
                    break;
                case GameStoryType.D:

                    UpdateSaveGameTypeD(ref saveGame);
                
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(gameStoryType), gameStoryType, "Incorrect game story type");
            }

            fsData serializedData;
            // Slot 0 is serialized after the update, so the game key holds all four variants'
            // fields at once.
            _serializer.TrySerialize (typeof(SaveGame), this.SaveGameSlots [0], out serializedData).AssertSuccessWithoutWarnings ();

            SetPlayerPref(KeySaveGameDataV2 + _teamPlayerId, Convert.ToBase64String(
                fsJsonPrinter.CompressedJson(serializedData).Compress()));

           

            // No default case is needed because the first switch has already rejected any other
            // value.
            switch (gameStoryType)
            {
                case GameStoryType.A:
                    SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.A,
                        Convert.ToBase64String(saveGame.InkJson.Compress()));
                    break;
                case GameStoryType.B:
                    SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.B,
                        Convert.ToBase64String(saveGame.InkJsonB.Compress()));

                    break;
                case GameStoryType.C:
                    SetPlayerPref(SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.C,
                        Convert.ToBase64String(saveGame.InkJsonC.Compress()));
                    break;
                case GameStoryType.D:
                    SetPlayerPref(SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.D,
                        Convert.ToBase64String(saveGame.InkJsonD.Compress()));
                    break;
            }

            // LoadGame copies version 1 keys over the version 2 keys whenever they exist, so an
            // existing version 1 copy is refreshed here or the next load would bring back the
            // older save. The version 1 Ink key always receives variant A's Ink, whatever variant
            // was saved.
            if(PlayerPrefs.HasKey(_keySaveGameDataV1 + _teamPlayerId))
            {
            	SetPlayerPref (_keySaveGameDataV1 + _teamPlayerId, fsJsonPrinter.CompressedJson (serializedData));
            	SetPlayerPref (_keySaveInkDataV1 + _teamPlayerId, saveGame.InkJson);
            }
			
			// Writes the edited reference back into the slot before listeners are told that the
			// save finished.
			SaveGameSlots[0] = saveGame;
			OnSavedData?.Invoke ();
		}

        /// <summary>
        /// Copies the current DataModel state into the variant A fields. The B, C and D versions
        /// below read exactly the same sources and differ only in the target fields and the journal
        /// variant they request; the extra journal data call takes no variant.
        /// </summary>
        void UpdateSaveGameTypeA(ref SaveGame saveGame)
        {
            saveGame.Location = DataModel.Instance.AtLocation.InkVarName;
            saveGame.InkJson = DataModel.Instance.InkStory.state.ToJson();
			saveGame.DateTime = System.DateTime.Now;
			saveGame.JournalContentBlockData = DataModel.Instance.journalData.GetJournalData(GameStoryType.A);
            saveGame.JournalData = DataModel.Instance.journalData.GetJournalExtraData ();

			saveGame.DataModelData = DataModel.Instance.GetDataModelData ();
        }

        void UpdateSaveGameTypeB(ref SaveGame saveGame)
        {
            saveGame.LocationB = DataModel.Instance.AtLocation.InkVarName;
            saveGame.InkJsonB = DataModel.Instance.InkStory.state.ToJson();
            saveGame.DateTimeB = System.DateTime.Now;
            saveGame.JournalContentBlockDataB = DataModel.Instance.journalData.GetJournalData(GameStoryType.B);
            saveGame.JournalDataB = DataModel.Instance.journalData.GetJournalExtraData ();
            
            saveGame.DataModelDataB = DataModel.Instance.GetDataModelData ();
        }
        
        void UpdateSaveGameTypeC(ref SaveGame saveGame)
        {
            saveGame.LocationC = DataModel.Instance.AtLocation.InkVarName;
            saveGame.InkJsonC = DataModel.Instance.InkStory.state.ToJson();
            saveGame.DateTimeC = System.DateTime.Now;
            saveGame.JournalContentBlockDataC = DataModel.Instance.journalData.GetJournalData(GameStoryType.C);
            saveGame.JournalDataC = DataModel.Instance.journalData.GetJournalExtraData ();
            
            saveGame.DataModelDataC = DataModel.Instance.GetDataModelData ();
        }

        void UpdateSaveGameTypeD(ref SaveGame saveGame)
        {
            saveGame.LocationD = DataModel.Instance.AtLocation.InkVarName;
            saveGame.InkJsonD = DataModel.Instance.InkStory.state.ToJson();
            saveGame.DateTimeD = System.DateTime.Now;
            saveGame.JournalContentBlockDataD = DataModel.Instance.journalData.GetJournalData(GameStoryType.D);
            saveGame.JournalDataD = DataModel.Instance.journalData.GetJournalExtraData ();
            
            saveGame.DataModelDataD = DataModel.Instance.GetDataModelData ();
        }

        /// <summary>
        /// Logs the key and its full value, then deletes and re-sets it. The int and bool overloads
        /// behave the same way, and the bool overload stores true as 1 and false as 0.
        /// </summary>
        private void SetPlayerPref(string key, string data)
        {
            Debug.Log("Saving: " + key + " with value: " + data);

            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
            PlayerPrefs.SetString(key, data);
        }

        private void SetPlayerPref(string key, int data)
        {
            Debug.Log("Saving: " + key + " with value: " + data);

            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
            PlayerPrefs.SetInt(key, data);
        }

        private void SetPlayerPref(string key, bool data)
        {
            Debug.Log("Saving: " + key + " with value: " + data);

            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
            PlayerPrefs.SetInt(key, data == true ? 1 : 0);
        }

        /// <summary>
        /// True when the version 2 game key or the version 1 Ink key for the current id holds a
        /// non-empty string. The keys checked are the same whichever variant is passed, so a save
        /// of any variant counts.
        /// </summary>
        public bool IsThereASaveGame(GameStoryType gameStoryType)
        {
            bool savedGame;

            if ((PlayerPrefs.HasKey(KeySaveGameDataV2 + _teamPlayerId) && 
                 PlayerPrefs.GetString(KeySaveGameDataV2 + _teamPlayerId)?.Length > 0)
                ||(PlayerPrefs.HasKey(_keySaveInkDataV1 + _teamPlayerId) && 
                 PlayerPrefs.GetString(_keySaveInkDataV1 + _teamPlayerId)?.Length > 0))
            {
                savedGame = true;
            }
            else
            {
                savedGame = false;
            }

            return savedGame;
        }

        /// <summary>
        /// Clears the in-memory variant fields and the stored keys. When slot 0 is null it logs and
        /// returns before deleting anything. DateTime, TeamPlayerID, UniqueIdentifier and the
        /// achievement and audio data on the slot are left as they are.
        /// </summary>
        [Button("Delete Save")]
        public void ClearSave()
        {
            SaveGame saveGame = SaveGameSlots[0];
            if (saveGame == null)
            {
                Debug.LogError("Save Game missing from Save Manager SaveGameSlots. Should never happen, please check that save game reference has not been lost");
                return;
            }
            saveGame.Location = "";
            saveGame.LocationB = "";
            saveGame.LocationC = "";
            saveGame.LocationD = "";
            saveGame.InkJson = "";
            saveGame.JournalData = new Dictionary<SaveReferenceType, string>();
            saveGame.JournalContentBlockData = new Dictionary<JournalData.JournalDataTypes, string>();
            saveGame.InkJsonB = "";
            saveGame.JournalDataB = new Dictionary<SaveReferenceType, string>();
            saveGame.JournalContentBlockDataB = new Dictionary<JournalData.JournalDataTypes, string>();
            saveGame.InkJsonC = "";
            saveGame.JournalDataC = new Dictionary<SaveReferenceType, string>();
            saveGame.JournalContentBlockDataC = new Dictionary<JournalData.JournalDataTypes, string>();
            saveGame.InkJsonD = "";
            saveGame.JournalDataD = new Dictionary<SaveReferenceType, string>();
            saveGame.JournalContentBlockDataD = new Dictionary<JournalData.JournalDataTypes, string>();
            saveGame.DataModelData = new Dictionary<SaveReferenceType, string>();
            saveGame.DataModelDataB = new Dictionary<SaveReferenceType, string>();
            saveGame.DataModelDataC = new Dictionary<SaveReferenceType, string>();
            saveGame.DataModelDataD = new Dictionary<SaveReferenceType, string>();

            // Deletes the version 2 game key, the four per-variant Ink keys and the version 1 keys
            // for the current player id only. Saves under other ids and the fixed test keys
            // remain.
            if(PlayerPrefs.HasKey(KeySaveGameDataV2 + _teamPlayerId))
            {
                PlayerPrefs.DeleteKey(KeySaveGameDataV2 + _teamPlayerId);
            }

            if(PlayerPrefs.HasKey(_keySaveGameDataV1 + _teamPlayerId))
            {
                PlayerPrefs.DeleteKey(_keySaveGameDataV1 + _teamPlayerId);
            }

            if(PlayerPrefs.HasKey(_keySaveInkDataV1 + _teamPlayerId))
            {
                PlayerPrefs.DeleteKey(_keySaveInkDataV1 + _teamPlayerId);
            }

            if(PlayerPrefs.HasKey(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.A))
            {
                PlayerPrefs.DeleteKey(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.A);
            }
            
            if(PlayerPrefs.HasKey(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.B))
            {
                PlayerPrefs.DeleteKey(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.B);
            }
            
            if(PlayerPrefs.HasKey(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.C))
            {
                PlayerPrefs.DeleteKey(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.C);
            }
            
            if(PlayerPrefs.HasKey(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.D))
            {
                PlayerPrefs.DeleteKey(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.D);
            }
        }

        /// <summary>
        /// Resets director state and loads only the asset's Ink JSON and location into a fresh
        /// variant A story; journal and data model state are not restored. The Ink loop starts
        /// last, after the state is in place.
        /// </summary>
        public void TestLoad(SaveGame saveGame)
        {
            MainDirector.Instance.ClearGameStates();
            MainDirector.Instance.CurrentInkMode = MainDirector.InkMode.None;
            MainDirector.Instance.CurrentTagsQueue.Clear();
            
            DataModel.Instance.InitialiseStory(GameStoryType.A);
            DataModel.Instance.InkStory.state.LoadJson(saveGame.InkJson);
            currentLocation = saveGame.Location;
            MainDirector.Instance.InkLoop();
        }

		/// <summary>
		/// Order matters: version 1 keys are converted first, then the game key is deserialized
		/// into slot 0, then the Ink strings are overlaid, a variant is chosen, DataModel is
		/// rebuilt, the managers are restored, and the Ink loop starts last.
		/// </summary>
		[Button("Load Save Game")]
        public void LoadGame()
        {
            // If we have old ver 1 saves, convert from json to gzip + base64
            if (PlayerPrefs.HasKey (_keySaveGameDataV1 + _teamPlayerId))
            {
                PlayerPrefs.SetString(KeySaveGameDataV2 + _teamPlayerId,
                    ConvertJsonToGzipBase64(PlayerPrefs.GetString(_keySaveGameDataV1 + _teamPlayerId)));
            }

            if (PlayerPrefs.HasKey (_keySaveInkDataV1 + _teamPlayerId))
            {
				PlayerPrefs.SetString(KeySaveInkDataV2 + _teamPlayerId + GameStoryType.A,
					ConvertJsonToGzipBase64(PlayerPrefs.GetString (_keySaveInkDataV1 + _teamPlayerId) ));
            }


            // The version 2 game key for the current id is required here; it is decoded,
            // decompressed, parsed and deserialized in place into slot 0.
            var fsData = fsJsonParser.Parse (Convert.FromBase64String(PlayerPrefs.GetString(KeySaveGameDataV2 + _teamPlayerId)).DecompressToString());

			_serializer.TryDeserialize<SaveGame> (fsData, ref this.SaveGameSlots [0]).AssertSuccessWithoutWarnings ();

			// Variant A's Ink key is read without a guard, so a missing or undecodable value stops
			// the load. The B to D reads below are wrapped, and a failure only logs its message
			// and keeps whatever that field held after deserialization.
			string inkJson = Convert.FromBase64String(PlayerPrefs.GetString (KeySaveInkDataV2  + _teamPlayerId + GameStoryType.A)).DecompressToString ();

			this.SaveGameSlots [0].InkJson = inkJson;
			
			
			Debug.Log(this.SaveGameSlots[0].DateTime.ToString("yyyy-MM-dd"));
			
            try
            {
                string inkB = Convert.FromBase64String(PlayerPrefs.GetString(SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.B)).DecompressToString();
                SaveGameSlots[0].InkJsonB = inkB;
                Debug.Log(this.SaveGameSlots[0].DateTimeB.ToString("yyyy-MM-dd"));
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            
            try
            {
                string inkC = Convert.FromBase64String(PlayerPrefs.GetString(SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.C)).DecompressToString();
                SaveGameSlots[0].InkJsonC = inkC;
                Debug.Log(this.SaveGameSlots[0].DateTimeC.ToString("yyyy-MM-dd"));
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            
            try
            {
                string inkD = Convert.FromBase64String(PlayerPrefs.GetString(SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.D)).DecompressToString();
                SaveGameSlots[0].InkJsonD = inkD;
                Debug.Log(this.SaveGameSlots[0].DateTimeD.ToString("yyyy-MM-dd"));
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            // The last variant with non-blank Ink wins, checked in the order A, B, C, D; for
            // example, with A and C set and B and D blank, C is loaded. When all four are blank it
            // stays A.
            var gameStoryType = GameStoryType.A;
            if (!SaveGameSlots[0].InkJson.IsNullOrWhitespace())
            {
                gameStoryType = GameStoryType.A;
            }

            if (!SaveGameSlots[0].InkJsonB.IsNullOrWhitespace())
            {
                gameStoryType = GameStoryType.B;
            }
            
            if (!SaveGameSlots[0].InkJsonC.IsNullOrWhitespace())
            {
                gameStoryType = GameStoryType.C;
            }
            
            if (!SaveGameSlots[0].InkJsonD.IsNullOrWhitespace())
            {
                gameStoryType = GameStoryType.D;
            }
            
            // Game states are cleared before the chosen variant rebuilds the story, the journal
            // and the DataModel.
            MainDirector.Instance.ClearGameStates();

            switch (gameStoryType)
            {
                case GameStoryType.A:
                    LoadGameStoryTypeA();
                    break;
                case GameStoryType.B:
                    LoadGameStoryTypeB();
                    break;
                case GameStoryType.C:
                    LoadGameStoryTypeC();
                    break;
                case GameStoryType.D:
                    LoadGameStoryTypeD();
                    break;
            }

            // Achievement and audio data are shared by all variants and restored whichever variant
            // was chosen.
            AchievementManager.Instance.SetAchievementManagerData(SaveGameSlots[0].AchievementManagerData);
            AudioManager.Instance.SetAudioManagerData(SaveGameSlots[0].AudioManagerData);
            
            DataModel.Instance.loadedGame = true;
            MainDirector.Instance.InkLoop();
        }

        /// <summary>
        /// Uses the Ink key without a variant suffix when one exists; otherwise it appends the
        /// variant name, for example reading the prefix, id and "C" for variant C.
        /// </summary>
        private string GetInkData(GameStoryType gameStoryType)
        {
            string storyTypeSuffix = "";
            if(!PlayerPrefs.HasKey(KeySaveInkDataV2  + _teamPlayerId))
            {
                storyTypeSuffix = gameStoryType.ToString();
            }
            return Convert.FromBase64String(PlayerPrefs.GetString (KeySaveInkDataV2  + _teamPlayerId + storyTypeSuffix)).DecompressToString ();
        }

        /// <summary>
        /// Mirrors UpdateSaveGameTypeA. The story is initialised for the variant before its saved
        /// state is loaded, then the location, journal content, journal extra data and DataModel
        /// data are restored; the B to D methods follow the same order with their own fields.
        /// </summary>
        void LoadGameStoryTypeA()
        {
            DataModel.Instance.InitialiseStory(GameStoryType.A);
            DataModel.Instance.InkStory.state.LoadJson(this.SaveGameSlots[0].InkJson);
            currentLocation = this.SaveGameSlots[0].Location;
            DataModel.Instance.journalData.SetJournalData(this.SaveGameSlots[0].JournalContentBlockData);
            DataModel.Instance.journalData.SetJournalExtraData(this.SaveGameSlots[0].JournalData);
            DataModel.Instance.SetDataModelData (SaveGameSlots [0].DataModelData);
        }
        
        void LoadGameStoryTypeB()
        {
            DataModel.Instance.InitialiseStory(GameStoryType.B);
            DataModel.Instance.InkStory.state.LoadJson(SaveGameSlots[0].InkJsonB);
            currentLocation = SaveGameSlots[0].LocationB;
            DataModel.Instance.journalData.SetJournalData(SaveGameSlots[0].JournalContentBlockDataB);
            DataModel.Instance.journalData.SetJournalExtraData(SaveGameSlots[0].JournalDataB);
            DataModel.Instance.SetDataModelData (SaveGameSlots [0].DataModelDataB);

        }
        
        void LoadGameStoryTypeC()
        {
            DataModel.Instance.InitialiseStory(GameStoryType.C);
            DataModel.Instance.InkStory.state.LoadJson(SaveGameSlots[0].InkJsonC);
            currentLocation = SaveGameSlots[0].LocationC;
            DataModel.Instance.journalData.SetJournalData(SaveGameSlots[0].JournalContentBlockDataC);
            DataModel.Instance.journalData.SetJournalExtraData(SaveGameSlots[0].JournalDataC);
            DataModel.Instance.SetDataModelData (SaveGameSlots [0].DataModelDataC);
        }
        
        void LoadGameStoryTypeD()
        {
            DataModel.Instance.InitialiseStory(GameStoryType.D);
            DataModel.Instance.InkStory.state.LoadJson(SaveGameSlots[0].InkJsonD);
            currentLocation = SaveGameSlots[0].LocationD;
            DataModel.Instance.journalData.SetJournalData(SaveGameSlots[0].JournalContentBlockDataD);
            DataModel.Instance.journalData.SetJournalExtraData(SaveGameSlots[0].JournalDataD);
            DataModel.Instance.SetDataModelData (SaveGameSlots [0].DataModelDataD);
        }

        private void OnEnable()
        {
            _isPlaying = true;
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Logs each changed object and nothing else.
        /// </summary>
        private void HandleKeyValueStoreDidChange(List<object> dataObjects)
        {
            foreach (var x in dataObjects)
            {
                Debug.Log("KeyValueStoreDidChange: " + x);
            }
        }

        /// <summary>
        /// Returns the cached local save when there is one. Otherwise it makes sure version 2 keys
        /// exist for both the default id and the current id, then loads the current id's save,
        /// falls back to the default id's save, and returns null when both are blank.
        /// </summary>
        public SaveGame GetLocalSave()
        {
            if (_cachedLocalSave != null)
            {
                return _cachedLocalSave;
            }
            
            // convert first, if necessary
            if (!PlayerPrefs.HasKey(SaveManager.KeySaveGameDataV2 + SaveManager._teamPlayerIdDefault)) 
            {
                PlayerPrefs.SetString(SaveManager.KeySaveGameDataV2 + SaveManager._teamPlayerIdDefault,
                    this.ConvertJsonToGzipBase64(PlayerPrefs.GetString(SaveManager._keySaveGameDataV1 + SaveManager._teamPlayerIdDefault)));
            }
			
			if (!PlayerPrefs.HasKey(SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerIdDefault + GameStoryType.A)) 
			{
				PlayerPrefs.SetString(SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerIdDefault + GameStoryType.A, this.ConvertJsonToGzipBase64(PlayerPrefs.GetString(SaveManager._keySaveInkDataV1 + SaveManager._teamPlayerIdDefault)));
			}
	
            if (!PlayerPrefs.HasKey(SaveManager.KeySaveGameDataV2 + SaveManager._teamPlayerId))
            {
                PlayerPrefs.SetString(SaveManager.KeySaveGameDataV2 + SaveManager._teamPlayerId,
                    this.ConvertJsonToGzipBase64(PlayerPrefs.GetString(SaveManager._keySaveGameDataV1 + SaveManager._teamPlayerId)));
            }

		if (!PlayerPrefs.HasKey(SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerId + GameStoryType.A))
		{
			PlayerPrefs.SetString(SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerId + GameStoryType.A, this.ConvertJsonToGzipBase64(PlayerPrefs.GetString(SaveManager._keySaveInkDataV1 + SaveManager._teamPlayerId)));
		}
					
			// Tracks which id the game key came from so the four Ink strings are read from the
			// same id; for example, with no save under the current id but one under "default",
			// every Ink key read is the "default" one.
			var loadedFromDefault = false;
			
            var loadString =  PlayerPrefs.GetString(SaveManager.KeySaveGameDataV2 + SaveManager._teamPlayerId);
            if (loadString.IsNullOrWhitespace())
            {
	            loadString = 
		            PlayerPrefs.GetString(SaveManager.KeySaveGameDataV2 + SaveManager._teamPlayerIdDefault);
	            if (loadString.IsNullOrWhitespace()) return null;
	            loadedFromDefault = true;
            }
            
            var fsData = fsJsonParser.Parse (Convert.FromBase64String(loadString).DecompressToString ());
            // The cache refers to the slot 0 object itself, so changes made to slot 0 later are
            // visible through the cache until ShouldAskUser clears it.
            this._serializer.TryDeserialize<SaveGame> (fsData, ref this.SaveGameSlots [0]).AssertSuccessWithoutWarnings ();
            this._cachedLocalSave = this.SaveGameSlots [0];

            this._cachedLocalSave.InkJson = loadedFromDefault ? 
	            Convert.FromBase64String(PlayerPrefs.GetString (SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerIdDefault + GameStoryType.A)).DecompressToString ()
	            : Convert.FromBase64String(PlayerPrefs.GetString (SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerId + GameStoryType.A)).DecompressToString ();

            // The B to D Ink keys are read without a guard, unlike in LoadGame, so each must
            // decode for this method to return.
            this._cachedLocalSave.InkJsonB = loadedFromDefault ? 
	            Convert.FromBase64String(PlayerPrefs.GetString (SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerIdDefault + GameStoryType.B)).DecompressToString ()
	            : Convert.FromBase64String(PlayerPrefs.GetString (SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerId + GameStoryType.B)).DecompressToString ();
            
            this._cachedLocalSave.InkJsonC = loadedFromDefault ? 
	            Convert.FromBase64String(PlayerPrefs.GetString (SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerIdDefault + GameStoryType.C)).DecompressToString ()
	            : Convert.FromBase64String(PlayerPrefs.GetString (SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerId + GameStoryType.C)).DecompressToString ();
            
            this._cachedLocalSave.InkJsonD = loadedFromDefault ? 
	            Convert.FromBase64String(PlayerPrefs.GetString (SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerIdDefault + GameStoryType.D)).DecompressToString ()
	            : Convert.FromBase64String(PlayerPrefs.GetString (SaveManager.KeySaveInkDataV2 + SaveManager._teamPlayerId + GameStoryType.D)).DecompressToString ();
			
            return this._cachedLocalSave;
        }
              
        /// <summary>
        /// Returns the cached cloud save as it stands, which can be null.
        /// </summary>
        public SaveGame GetCloudSave()
        {
            return this._cachedCloudSave;
        }

        /// <summary>
        /// Writes the chosen cached save under the current id: the game key, all four Ink keys and
        /// both version 1 keys, each written unconditionally. The chosen cache must be non-null.
        /// updateTeamPlayerId only affects the local branch, stamping the current id onto the save
        /// before it is serialized.
        /// </summary>
        public void ChooseSaveGame(bool local, bool updateTeamPlayerId = false)
        {
            if(local)
            {
                if (updateTeamPlayerId)
                {
                    this._cachedLocalSave.TeamPlayerID = _teamPlayerId;
                }

                fsData serializedData;
                fsResult r = this._serializer.TrySerialize (typeof(SaveGame), this._cachedLocalSave, out serializedData);
                r.AssertSuccessWithoutWarnings ();

                SetPlayerPref (SaveManager.KeySaveGameDataV2 + _teamPlayerId, Convert.ToBase64String(
                    fsJsonPrinter.CompressedJson(serializedData).Compress()));

                SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.A, Convert.ToBase64String(
                    this._cachedLocalSave.InkJson.Compress()));

                SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.B, Convert.ToBase64String(
                    this._cachedLocalSave.InkJsonB.Compress()));
                
                SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.C, Convert.ToBase64String(
                    this._cachedLocalSave.InkJsonC.Compress()));
                
                SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.D, Convert.ToBase64String(
                    this._cachedLocalSave.InkJsonD.Compress()));

                // Writing version 1 keys here as well means LoadGame's conversion later copies
                // this same content over the version 2 keys rather than older content.
                SetPlayerPref (SaveManager._keySaveGameDataV1 + _teamPlayerId, fsJsonPrinter.CompressedJson(serializedData));
                SetPlayerPref (SaveManager._keySaveInkDataV1 + _teamPlayerId, this._cachedLocalSave.InkJson);
            }
            else
            {
                fsData serializedData;
                fsResult r = this._serializer.TrySerialize (typeof(SaveGame), this._cachedCloudSave, out serializedData);
                r.AssertSuccessWithoutWarnings ();

                SetPlayerPref (SaveManager.KeySaveGameDataV2 + _teamPlayerId, Convert.ToBase64String(
                    fsJsonPrinter.CompressedJson(serializedData).Compress()));

                SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.A, Convert.ToBase64String(
                    this._cachedCloudSave.InkJson.Compress()));
                
                SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.B, Convert.ToBase64String(
                    this._cachedCloudSave.InkJsonB.Compress()));
                
                SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.C, Convert.ToBase64String(
                    this._cachedCloudSave.InkJsonC.Compress()));
                
                SetPlayerPref (SaveManager.KeySaveInkDataV2 + _teamPlayerId + GameStoryType.D, Convert.ToBase64String(
                    this._cachedCloudSave.InkJsonD.Compress()));

                SetPlayerPref (SaveManager._keySaveGameDataV1 + _teamPlayerId, fsJsonPrinter.CompressedJson(serializedData));
                SetPlayerPref (SaveManager._keySaveInkDataV1 + _teamPlayerId, this._cachedCloudSave.InkJson);
            }
        }

        /// <summary>
        /// Compares nullable dates, so two missing saves count as equal and a single missing save
        /// counts as different. GetLocalSave may reload from PlayerPrefs when its cache is empty.
        /// </summary>
        private bool DatesAreSame()
        {
            var timeA = GetLocalSave()?.DateTime;
            var timeB = GetCloudSave()?.DateTime;
            return timeA == timeB;
        }

        /// <summary>
        /// Plain string equality on the identifiers; two nulls compare equal.
        /// </summary>
        private bool UniqueIdentifiersAreSame()
        {
            var guidA = GetLocalSave()?.UniqueIdentifier;
            var guidB = GetCloudSave()?.UniqueIdentifier;
            return guidA == guidB;
        }

        /// <summary>
        /// Clears both caches so the local save is reloaded from PlayerPrefs. A local save under
        /// the default id is first rewritten under the current id. With no usable local id, a cloud
        /// save that has an id is adopted. With no cloud save the result is false. Differing dates
        /// with matching identifiers keep the local save; differing identifiers ask the user. Equal
        /// dates return false and write nothing.
        /// </summary>
        public bool ShouldAskUser()
        {
            this._cachedLocalSave  = null;
            this._cachedCloudSave  = null;

            bool askUser = false;
		
            var localSave = this.GetLocalSave();
            if (localSave != null && localSave.TeamPlayerID == SaveManager._teamPlayerIdDefault)
            {
                // First time playing on a platform. Discard old but whatever this is on steamcloud.
                this.ChooseSaveGame(true, true);
            }
            
            if (localSave == null 
                || localSave.TeamPlayerID.IsNullOrWhitespace())
            {
                var cloudSave = this.GetCloudSave();
                if (cloudSave != null && !cloudSave.TeamPlayerID.IsNullOrWhitespace())
                {
                    this.ChooseSaveGame(false);
                }
                
                return false;
            }
                            
            var cloudSaveAgain  = this.GetCloudSave();
            if (cloudSaveAgain == null)
            {
                return false;
            }
                                            
            if( !this.DatesAreSame())
            {
                if (this.UniqueIdentifiersAreSame())
                {
                    this.ChooseSaveGame(true);
                }
                else
                {
                    askUser = true;
                }
            }
                                                    
            return askUser;
        }

        /// <summary>
        /// Delegates to the parameterless overload; the argument does not affect the id.
        /// </summary>
        private void SetTeamPlayerId(string reason)
        {
            SetTeamPlayerId();
        }

        /// <summary>
        /// Takes the id from the Steam client's SteamId as a string. Until this runs, the id is
        /// null and key concatenation gives just the prefix, so saves made earlier land under
        /// bare-prefix keys.
        /// </summary>
        private void SetTeamPlayerId()
        {
            _teamPlayerId = SteamClient.SteamId.ToString();
            OnTeamPlayerIdSet?.Invoke(_teamPlayerId);
        }
    
        /// <summary>
        /// Static helpers that build the same game and Ink keys as the instance code, for example
        /// the Ink prefix, the current id and "D" for variant D.
        /// </summary>
        public static string GetUserGameSaveKey()
        {
            return KeySaveGameDataV2 + _teamPlayerId;
        }
    
        public static string GetUserInkSaveKey(GameStoryType gameStoryType)
        {
            return KeySaveInkDataV2 + _teamPlayerId + gameStoryType;
        }
    }
}
