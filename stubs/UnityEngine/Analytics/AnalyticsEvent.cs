// Stand-in for UnityEngine.Analytics (each event is written to the log via Debug.Log; nothing is sent).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Only Ok exists here; Unity's AnalyticsResult also has failure values such as NotInitialized
    /// and AnalyticsDisabled, and this stub never reports a failure.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok = 0,
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult AchievementUnlocked(string achievementId, IDictionary<string, object> eventData = null) =>
            Send("AchievementUnlocked", eventData, achievementId);

        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null) =>
            Send("Custom", eventData, eventName);

        public static AnalyticsResult CutsceneSkip(string cutsceneName, IDictionary<string, object> eventData = null) =>
            Send("CutsceneSkip", eventData, cutsceneName);

        public static AnalyticsResult CutsceneStart(string cutsceneName, IDictionary<string, object> eventData = null) =>
            Send("CutsceneStart", eventData, cutsceneName);

        public static AnalyticsResult FirstInteraction(string actionId = null, IDictionary<string, object> eventData = null) =>
            Send("FirstInteraction", eventData, actionId);

        public static AnalyticsResult GameOver(object currentLevel = null, IDictionary<string, object> eventData = null) =>
            Send("GameOver", eventData, currentLevel);

        public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null) =>
            Send("GameStart", eventData);

        public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> eventData = null) =>
            Send("LevelComplete", eventData, levelName);

        public static AnalyticsResult LevelQuit(string levelName, IDictionary<string, object> eventData = null) =>
            Send("LevelQuit", eventData, levelName);

        public static AnalyticsResult LevelStart(string levelName, IDictionary<string, object> eventData = null) =>
            Send("LevelStart", eventData, levelName);

        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null) =>
            Send("ScreenVisit", eventData, screenName);

        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("TutorialComplete", eventData, tutorialId);

        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("TutorialStart", eventData, tutorialId);

        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("TutorialStep", eventData, stepIndex, tutorialId);

        private static AnalyticsResult Send(string eventName, IDictionary<string, object> eventData, params object[] args)
        {
            string argText = string.Join(", ", args.Select(a => a?.ToString() ?? "null"));
            string dataText = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
            Debug.Log("Analytics: " + eventName + "(" + argText + ")" + dataText);
            return AnalyticsResult.Ok;
        }
    }
}
