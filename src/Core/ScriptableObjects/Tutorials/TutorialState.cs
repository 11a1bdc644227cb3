/*
 * Enumerates six states a tutorial can be in, from Disabled to Animating.
 */
namespace Core.ScriptableObjects.Tutorials
{
    public enum TutorialState
    {
        Disabled,
        Satisfied,
        Waiting,
        Backlog,
        Listening,
        Animating
    }
}
