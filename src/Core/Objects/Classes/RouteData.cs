using UnityEngine;

namespace Core.Objects.Classes
{
    /// <summary>
    /// What the map shows of a route: its text, how many risks it runs and how great the threat
    /// is, and the footprints and diversions those risks drop.
    /// </summary>
    [System.Serializable]
    public class RouteData
    {
        /// <summary>
        /// NONE (0) means no threat. Values from UNKNOWN on lie outside the drop tables and drop
        /// nothing. COUNT marks a level not yet read from Ink.
        /// </summary>
        public enum ThreatLevels
        {
            NONE,
            SAFE,
            RISKY,
            RECKLESS,
            DANGEROUS,
            UNKNOWN,
            COUNT
        }

        /// <summary>
        /// Share of the risks that drop an item, by threat level.
        /// </summary>
        public static float[] percentageDropChanceByThreatLevels = { 0f, 0.25f, 0.5f, 0.75f, 1f };

        /// <summary>
        /// Share of the dropped items that are footprints rather than diversions, by threat level.
        /// </summary>
        public static float[] percentagePreferenceByThreatLevels = { 0f, 0.25f, 0.5f, 0.75f, 1f };

        public string Text;
        /// <summary>
        /// -1 means not yet read from Ink.
        /// </summary>
        public int risks = -1;
        public ThreatLevels threatLevel = ThreatLevels.COUNT;
        public int footprints;
        public int diversions;

        /// <summary>
        /// Risks are counted between 0 and 10, as the map's risk box shows them. For example 4
        /// risks at RISKY drop 2 items: 1 footprint and 1 diversion.
        /// </summary>
        public void CalculateFromRiskAndThreats()
        {
            int level = (int)threatLevel;
            if (level <= 0 || level >= percentageDropChanceByThreatLevels.Length)
            {
                footprints = diversions = 0;
                return;
            }

            int dropped = Mathf.RoundToInt(Mathf.Clamp(risks, 0, 10) * percentageDropChanceByThreatLevels[level]);
            footprints = Mathf.RoundToInt(dropped * percentagePreferenceByThreatLevels[level]);
            diversions = dropped - footprints;
        }
    }
}
