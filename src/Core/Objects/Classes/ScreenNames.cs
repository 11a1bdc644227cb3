/*
 * Names of the game's twelve screens, from splash screens and intro video through menus, location,
 * postcard, journal, map and pause to credits. Each value is identical to its constant's name.
 */
namespace Core.Objects.Classes
{
    public static class ScreenNames
    {
        public const string SplashScreens = "SplashScreens";
        public const string IntroVideo = "IntroVideo";
        public const string KnollingMenu = "KnollingMenu";
        public const string SettingsMenu = "SettingsMenu";
        public const string LanguageMenu = "LanguageMenu";
        public const string Newspaper = "Newspaper";
        public const string Location = "Location";
        public const string Postcard = "Postcard";
        public const string Journal = "Journal";
        public const string Map = "Map";
        public const string Pause = "Pause";
        public const string Credits = "Credits";
    }
}
