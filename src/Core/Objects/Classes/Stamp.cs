/*
 * A stamp whose RelevantChoice setter splits the ink choice text into a stamp type name and
 * display text.
 */
using System;
using Core.Arch;
using Core.Arch.Enums;
using Core.Arch.Extensions;
using Core.Arch.Models;
using Ink.Runtime;
using UnityEngine;

namespace Core.Objects.Classes {
	public class Stamp : BaseObject {
		private Choice _relevantChoice;
		public Choice RelevantChoice
		{
			get => _relevantChoice;
			set
			{
				_relevantChoice = value;
				string[] parsedChoiceText = _relevantChoice.text.SplitParsedTextFromString();
				// Malformed text puts the "Error" ink variable plus the raw text in FullText, sets
				// StampTypes.Count, and clears the choice, so the getter returns null.
				if (parsedChoiceText == null || parsedChoiceText.Length < 2) {
					FullText = Singleton<DataModel>.Instance.GetInkVar<string>("Error", false) + " - " + _relevantChoice.text;
					stampType = StampTypes.Count;
					Debug.LogError("Setting Stamp's RelevantChoice but it isn't formatted correctly : " + _relevantChoice.text);
					_relevantChoice = null;
					return;
				}
				FullText = parsedChoiceText[1];

				// The match is case-insensitive; on failure stampType takes the enum's default
				// value, FullText is kept, and only an error is logged.
				if (!Enum.TryParse(parsedChoiceText[0], true, out stampType)) {
					Debug.LogError("stamp name not found when setting Stamp's RelevantChoice " + parsedChoiceText[0]);
				}
			}
		}

		public string FullText;
		public StampTypes stampType;
	}
}
