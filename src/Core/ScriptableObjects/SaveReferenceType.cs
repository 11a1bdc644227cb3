/*
 * Names keys for saved values, grouped by prefix; implicit integers follow declaration order, so
 * appending keeps earlier numbers while inserting shifts them.
 */
namespace Core.ScriptableObjects
{
    public enum SaveReferenceType
    {
        Journal_ContentHash,
        Journal_LastAdded,
        DM_CurrentFieldReportData,
        DM_FieldReportData,
        DM_PoliceDistance,
        DM_CurrentAct,
        DM_DisableTutorials,
        DM_TapticButtonVibrationDisabled,
        Achievement_AchievementSaveData,
        Audio_MixerVolumeFoley,
        Audio_MixerVolumeMusic,
        DM_VisitedRoutes,
        DM_CompletedStories
    }
}
