/*
 * Names the global events for blur, menus, map, postcard, newspaper, stamps, tappables and routes.
 * Values are implicit from zero, so inserting a member renumbers every later one.
 */
namespace Core.Arch
{
    public enum GlobalEvent
    {
        LocationBlurOn,
        LocationBlurOff,
        ClosePauseMenu,
        CloseJournal,
        CloseMap,
        OnOptionFinishedClosing,
        OnOptionFinishedOpening,
        PauseResumePressed,
        OnMapOpenAuto,
        MapReady,
        OnMapCloseAuto,
        OnPostcardOpen,
        OnPostcardClose,
        LanguageChanged,
        SettingsClosed,
        CreditsClosed,
        OpenNewspaper,
        CloseNewspaper,
        ConfirmStamp,
        SelectStamp,
        SelectTappable,
     	SelectRoute,
        ChangeRoute,
        ConfirmRoute,
        EndOfPostcard,
        TappableAvailable,
        LuganoPoliceRoute,
    }
}
