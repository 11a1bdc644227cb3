/*
 * Shows the value of the ink variable named by InkVariable, wrapped in the TMP style sheet's
 * opening and closing tags when StyleHashCode is nonzero, and shaped for Arabic when the language
 * needs it. The text is rebuilt at Start, on each language change while in play mode, and when
 * SetInkVariableName is called. With ObserveVariable set, it is also rebuilt on every
 * DataModel.VariableChanged event.
 */
using Core.Arch.Extensions;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.Assertions;
using Sirenix.OdinInspector;
using System.Collections;
using Core.Arch;
using Core.Arch.Models;

namespace Core.Extensions.TMProExtensions {
	/// <summary>
	/// TextMeshProUGUI that shows the value of an ink variable with an optional style and Arabic shaping
	/// </summary>
	[DisallowMultipleComponent, RequireComponent(typeof(RectTransform), typeof(CanvasRenderer)), AddComponentMenu("UI/TextMeshPro - Ink Variable (UI)", 11), ExecuteAlways]
	public class InkVarTextMeshProUGUI : TextMeshProUGUI {
		public string InkVariable;
		public int StyleHashCode;
		public bool ObserveVariable;

		protected override void OnEnable() {
			base.OnEnable();
			// Removed first so a re-enable does not add it twice; it stays while disabled, so a
			// hidden text still follows a language change, and goes at OnDestroy.
			if (Application.isPlaying) {
				Singleton<DataModel>.Instance.OnLanguageChange.RemoveListener(UpdateInkVarText);
				Singleton<DataModel>.Instance.OnLanguageChange.AddListener(UpdateInkVarText);
			}
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			// This runs even outside play mode; removing a handler that was never added does
			// nothing in C#.
			DataModel.VariableChanged -= UpdateInkVarTextFromDataModel;
			if (Application.isPlaying) { Singleton<DataModel>.Instance.OnLanguageChange.RemoveListener(UpdateInkVarText); }
		}

		protected override void Awake() {
			base.Awake();
		}

		protected override void Start() {
			base.Start();

			// ObserveVariable is read only here, so changing it after Start neither starts nor
			// stops observing.
			if (Application.isPlaying && ObserveVariable) {
				StartCoroutine(ObserveVariableCR());
			}

			UpdateInkVarText();
		}

		IEnumerator ObserveVariableCR() {
			// Waits one frame at a time until the DataModel singleton exists before subscribing to
			// its static event.
			while (Singleton<DataModel>.Instance == null) { yield return null; }
			//Unsubscribe first to avoid adding the callback twice
			DataModel.VariableChanged -= UpdateInkVarTextFromDataModel;
			DataModel.VariableChanged += UpdateInkVarTextFromDataModel;
		}

		public void SetInkVariableName(string _inkVariable) {
			InkVariable = _inkVariable;
			UpdateInkVarText();
		}

		void UpdateInkVarText() {
			// With no story loaded, the variable name is shown in braces, so InkVariable "gold"
			// renders as "{gold}" inside any style tags.
			if (Singleton<DataModel>.Instance.InkStory == null) {
				base.text = string.Format("{0}{{{1}}}{2}",
				StyleHashCode == 0 ? "" : TMP_StyleSheet.instance.StyleDictionary[StyleHashCode].styleOpeningDefinition,
				InkVariable,
				StyleHashCode == 0 ? "" : TMP_StyleSheet.instance.StyleDictionary[StyleHashCode].styleClosingDefinition);
				return;
			}

			string storedString = Singleton<DataModel>.Instance.GetInkVar<string>(InkVariable);
			base.text = string.Format("{0}{1}{2}",
				StyleHashCode == 0 ? "" : TMP_StyleSheet.instance.StyleDictionary[StyleHashCode].styleOpeningDefinition,
				Singleton<DataModel>.Instance.Language.ArabicSupport ? ArabicSupport.ArabicFixer.Fix(storedString) : storedString,
				StyleHashCode == 0 ? "" : TMP_StyleSheet.instance.StyleDictionary[StyleHashCode].styleClosingDefinition);
		}

		/// <summary>
		/// The changed variable's name is ignored, so any variable change re-reads this component's
		/// variable.
		/// </summary>
		void UpdateInkVarTextFromDataModel(string variableName, object newValue) {
			UpdateInkVarText();
		}

		void OnInkVariableChanged(string variableName, object newValue) {
			UpdateInkVarText();
		}
	}
}
