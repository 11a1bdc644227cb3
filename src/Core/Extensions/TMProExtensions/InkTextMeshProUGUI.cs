using Core.Arch.Extensions;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using Core.Arch;
using Core.Arch.Models;
using UnityEngine.Assertions;
using Sirenix.OdinInspector;

namespace Core.Extensions.TMProExtensions {
	/// <summary>
	/// TextMeshProUGUI that shows ink text with an optional style and Arabic shaping
	/// </summary>
	[DisallowMultipleComponent, RequireComponent(typeof(RectTransform), typeof(CanvasRenderer)), AddComponentMenu("UI/TextMeshPro - Ink (UI)", 11), ExecuteAlways]
	public class InkTextMeshProUGUI : TextMeshProUGUI {
		public int StyleHashCode;
		/// <summary>
		/// Holds the shaped text, not the raw input, when Arabic support is on.
		/// </summary>
		[InfoBox("Don't edit this", InfoMessageType.Warning)]
		public string _text;

		/// <summary>
		/// Shaping happens once here, so a language change restyles the stored text but does not
		/// reshape it.
		/// </summary>
		public void SetInkText(string textVal) {
			if (Singleton<DataModel>.Instance.Language.ArabicSupport) {
				_text = ArabicSupport.ArabicFixer.Fix(textVal);
			}
			else {
				_text = textVal;
			}
			UpdateInkText();
		}

		public string GetInkText() {
			return _text;
		}

		protected override void OnEnable() {
			base.OnEnable();
			// Removed first so a re-enable does not add it twice; it stays while disabled, so a
			// hidden text still follows a language change, and goes at OnDestroy.
			if (Application.isPlaying) {
				Singleton<DataModel>.Instance.OnLanguageChange.RemoveListener(UpdateInkText);
				Singleton<DataModel>.Instance.OnLanguageChange.AddListener(UpdateInkText);
			}
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			if (Application.isPlaying) { Singleton<DataModel>.Instance.OnLanguageChange.RemoveListener(UpdateInkText); }
		}

		protected override void Awake() {
			base.Awake();
		}

		void UpdateInkText() {
			// A StyleHashCode of 0 means no style; any other value must be a key in the default
			// style sheet or the lookup throws.
			base.text = string.Format("{0}{1}{2}",
				StyleHashCode == 0 ? "" : TMP_StyleSheet.instance.StyleDictionary[StyleHashCode].styleOpeningDefinition,
				_text,
				StyleHashCode == 0 ? "" : TMP_StyleSheet.instance.StyleDictionary[StyleHashCode].styleClosingDefinition);
		}
	}
}
