/*
 * Serializable holder for a scene path string that converts implicitly to that string; its
 * serialization callbacks do nothing.
 */
using UnityEngine;

namespace Core.Objects.Classes {
	[System.Serializable]
	public class SceneReference : ISerializationCallbackReceiver {
		[SerializeField] private string scenePath = string.Empty;

		public string ScenePath {
			get { return scenePath; }
			set { scenePath = value; }
		}

		public static implicit operator string(SceneReference sceneReference) {
			return sceneReference.ScenePath;
		}

		public void OnBeforeSerialize() { }

		public void OnAfterDeserialize() { }
	}
}
