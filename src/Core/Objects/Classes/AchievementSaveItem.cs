namespace Core.Objects.Classes {
	/// <summary>
	/// class used to store an achievement's saved state
	/// </summary>
	[System.Serializable]
	public class AchievementSaveItem {
		public bool achieved;
		public bool revealed;
		/// <summary>
		/// New items count as earned in the current playthrough until set otherwise.
		/// </summary>
		public bool fromThisPlaythrough = true;
	}
}
