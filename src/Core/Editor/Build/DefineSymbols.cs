/*
 * Keeps three shared symbol-name strings in one place for build code.
 */
namespace Core.Editor.Build
{
    public static class DefineSymbols
    {
        public static string Steamworks = "STEAMWORKS";
        public static string Arcade = "ARCADE";
        public static string ArcadeFairPlay = "ARCADEFAIRPLAY";
    }
}
