/*
 * ScriptableObject asset that holds a tappable's settings: state, audio clips, content prefab
 * path, delay options, ink choice, anchor, layer, position, size, scale, highlight offset and
 * flags. It has no behaviour of its own.
 */
using System.Xml.Serialization;
using Core.Arch.Enums;
using Ink.Runtime;
using UnityEngine;
using UnityEngine.Serialization;

namespace Core.Objects.Classes {
	[System.Serializable]
	[CreateAssetMenu(fileName = "New Tappable", menuName = "Location/Tappable")]
	public class Tappable : ScriptableObject {
		public string Name = "";
		public TappableStateType state = TappableStateType.Ready;

		public string AudioClipName;

		public string[] OrderedAudioClipsNames;
		/// <summary>
		/// Keeps values that were saved under the field name AnimationPrefab.
		/// </summary>
		[FormerlySerializedAs("AnimationPrefab")]
		public string ContentPrefabPath;
		public float TimeDelay;
		public bool UseAudioLengthToDelay;
		public bool UseAnimationTrigger;
		public Choice RelatedInkChoice;

		public Anchors anchor = Anchors.MC;

		public ScenarioLayer Layer;

		/// <summary>
		/// XmlElement only names the elements for System.Xml serialization; Unity's serializer
		/// ignores it.
		/// </summary>
		[XmlElement("PositionX")]
		public float PositionX;
		[XmlElement("PositionY")]
		public float PositionY;

		[XmlElement("Width")]
		public float Width = -1;

		[XmlElement("Height")]
		public float Height = -1;
		public bool ShouldScale;

		public Vector3 Scale;

		public float HighlighLocalPositionX;
		public float HighlighLocalPositionY;

		public bool canTap = true;

		public bool setNotAvailableOnMyPostcardClosing;
		public bool ifOnlyTappableReadySetNotAvailableOnMyPostcardClosing;
	}
}
