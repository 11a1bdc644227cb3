/*
 * Three location stages, from Unloaded (0) to AtMainScreen (2).
 */
namespace Core.Control.Controllers
{
    public enum LocationState
    {
        Unloaded,
        AfterTitleBeforeTransition,
        AtMainScreen,
    }
}
