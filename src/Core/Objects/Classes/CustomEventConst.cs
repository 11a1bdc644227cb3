/*
 * String constants for a custom language event and its parameter names, and for headline,
 * location, postcard text and onboarding values. LanguageFromMenuSelect holds "LanguageFromSet".
 */
namespace Core.Objects.Classes
{
  public static class CustomEventConst
  {
    public const string LanguageEvent = "LanguageEvent";
    public const string  Language = "Language";
    public const string  LanguageFromMenuSelect = "LanguageFromSet";
    public const string  LanguageFromDetect = "LanguageFromDetect";   
    public const string  NewspaperHeadline = "NewspaperHeadline";
    public const string  LocationName = "LocationName";
    public const string  PostcardText = "PostcardText";
    public const string OnboardingComplete = "OnboardingComplete";
   }
}
