/*
 * Holds one save snapshot as a Unity asset that FullSerializer can convert. Fields marked
 * fsProperty are serialized, and the InkJson fields marked fsIgnore are left out. Apart from the
 * shared identity fields, the data is split into an unsuffixed group and groups suffixed B, C and
 * D. Each group has its own location, timestamp, journal and data model entries.
 */
using System;
using System.Collections.Generic;
using Core.Objects.Classes;
using FullSerializer;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Core.ScriptableObjects
{
	/// <summary>
	/// Adds a Save/Save Game entry to Unity's asset creation menu.
	/// </summary>
	[CreateAssetMenu(menuName = "Save/Save Game")]
	public class SaveGame : SerializedScriptableObject
	{
		/// <summary>
		/// These identity fields are shared by the whole snapshot and are not repeated for each
		/// suffix.
		/// </summary>
		[fsProperty] public string TeamPlayerID;
		[fsProperty] public string Device;
		[fsProperty] public string UniqueIdentifier;
		[fsIgnore] public string InkJson;
		[fsProperty] public string Location;
		[fsProperty] public DateTime DateTime;
		/// <summary>
		/// Audio and achievement data exist only in the unsuffixed group. The dictionaries start
		/// empty, so a new instance can be filled without null checks.
		/// </summary>
		[fsProperty] public Dictionary<SaveReferenceType, string> AudioManagerData = new Dictionary<SaveReferenceType, string>();
		[fsProperty] public Dictionary<JournalData.JournalDataTypes, string> JournalContentBlockData = new Dictionary<JournalData.JournalDataTypes, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> JournalData = new Dictionary<SaveReferenceType, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> DataModelData = new Dictionary<SaveReferenceType, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> AchievementManagerData = new Dictionary<SaveReferenceType, string>();

		/// <summary>
		/// The B group repeats the location, timestamp, journal and data model fields, and its ink
		/// text is again excluded from FullSerializer.
		/// </summary>
		[fsIgnore] public string InkJsonB;
		[fsProperty] public string LocationB;
		[fsProperty] public DateTime DateTimeB;
		[fsProperty] public Dictionary<JournalData.JournalDataTypes, string> JournalContentBlockDataB = new Dictionary<JournalData.JournalDataTypes, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> JournalDataB = new Dictionary<SaveReferenceType, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> DataModelDataB = new Dictionary<SaveReferenceType, string>();

		/// <summary>
		/// Same layout as the B group, for C.
		/// </summary>
		[fsIgnore] public string InkJsonC;
		[fsProperty] public string LocationC;
		[fsProperty] public DateTime DateTimeC;
		[fsProperty] public Dictionary<JournalData.JournalDataTypes, string> JournalContentBlockDataC = new Dictionary<JournalData.JournalDataTypes, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> JournalDataC = new Dictionary<SaveReferenceType, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> DataModelDataC = new Dictionary<SaveReferenceType, string>();

		/// <summary>
		/// Same layout again, for D.
		/// </summary>
		[fsIgnore] public string InkJsonD;
		[fsProperty] public string LocationD;
		[fsProperty] public DateTime DateTimeD;
		[fsProperty] public Dictionary<JournalData.JournalDataTypes, string> JournalContentBlockDataD = new Dictionary<JournalData.JournalDataTypes, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> JournalDataD = new Dictionary<SaveReferenceType, string>();
		[fsProperty] public Dictionary<SaveReferenceType, string> DataModelDataD = new Dictionary<SaveReferenceType, string>();
	}
}
