using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Which language a given print is drawn in (<see cref="PrintTarget" />): each print can have its own
/// setting, else the general one applies, else the app's current language.
/// A print window that already resolved its language can hand it on (<c>own</c>) so it doesn't go back
/// to the settings service.
/// </summary>
public static class PrintLanguages
{
    /// <summary>The general print language setting.</summary>
    public const string GeneralKey = "Print_Language";

    public const string UseGeneral = "Default";

    public const string UseSystem = "System";

    /// <summary>A print's own setting name.</summary>
    public static string SettingKey(PrintTarget target) => eaa.fkk.ara() + target;

    /// <summary>
    /// The language this print runs in. <paramref name="own" /> is the window's already-resolved language
    /// (pass <see langword="null" /> to have it read from the settings). Order: the window's own, else the
    /// print's own setting; a blank or fall-through value reads the general setting; a blank or default
    /// value there means the app's current language.
    /// </summary>
    public static async Task<string> ResolveAsync(
        ISettingsService settings, ILocalizationService loc, PrintTarget target, string? own = null)
    {
        // A non-blank window language wins outright. A blank one is treated the same as null and
        // read from the print's own setting.
        var language = own;
        if (string.IsNullOrWhiteSpace(language))
            language = await settings.GetSettingAsync(SettingKey(target));

        // A blank value, or this marker, falls through to the general setting.
        if (string.IsNullOrWhiteSpace(language) || language == eaa.fkk.amt())
            language = await settings.GetSettingAsync(eaa.fkk.dRv());

        // Any other value is returned as stored, without checking that it names a known language.
        return string.IsNullOrWhiteSpace(language) || language == eaa.fkk.dQz()
            ? loc.CurrentLanguage
            : language;
    }
}
