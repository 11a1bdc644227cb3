/// <summary>
/// Has no members; Highlighter imports it with using static.
/// </summary>
public static class LocalizationManager
{
}
