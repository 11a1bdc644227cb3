/*
 * Ids for three first interactions, each value equal to its constant's name.
 */
namespace Core.Objects.Classes
{
    public static class FirstInteractionId
    {
        public const string MatchboxCredits = "MatchboxCredits";
        public const string GlassesSettings = "GlassesSettings";
        public const string PostcardNewGame = "PostcardNewGame";
    }
}
