namespace JalneVik.Application.Services;

/// <summary>
/// The theme choices a user may store for themselves; stored lower-cased.
/// </summary>
public static class ThemeModes
{
    public const string Light = "light";
    public const string Dark = "dark";
    public const string System = "system";
}

/// <summary>
/// Keys of the per-user preferences JSON.
/// </summary>
public static class PreferenceKeys
{
    public const string ThemeMode = "ThemeMode";
}

/// <summary>
/// Messages of the refusals the user preferences service throws.
/// </summary>
public static class AuthStrings
{
    public const string UserNotInSession = "No user is signed in.";
    public const string OnlyThemeSettableHere = "Only the theme can be set for another user.";
    public const string InvalidThemeMode = "Unknown theme mode.";
}
