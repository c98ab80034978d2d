using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Shared;

/// <summary>
/// Ordered list of report-language choices shared by the Performance/Trend export
/// windows. Index 0 is always "General" (code = "") — exports follow the
/// general UI language. Every other entry is one of the available translations.
/// </summary>
public sealed class PrintLanguageChoice
{
    /// <summary>
    /// Defaults to "" so a choice built without Code counts as General.
    /// </summary>
    private readonly string _code = "";
    private readonly string _name = string.Empty;
    /// <summary>Empty string when <see cref="IsGeneral"/> is true.</summary>
    public string Code {
        get => _code;
        init => _code = value;
    }
    public string Name {
        get => _name;
        init => _name = value;
    }
    public bool IsGeneral => Code == "";
    /// <summary>
    /// Available report languages, "General" first. Names read from the
    /// language catalog so a new language appears without a code change here.
    /// </summary>
    public static IReadOnlyList<PrintLanguageChoice> All()
    {
        // When App.Services is unset or has no localization service, the list holds only
        // "General", with an empty name.
        ILocalizationService? localization = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
        List<PrintLanguageChoice> list =
        [
            new PrintLanguageChoice { Code = "", Name = localization?.Get("Report.General") ?? "" }
        ];
        // Translations are appended after "General", which keeps it at index 0. Find returns that
        // entry for unknown codes.
        if (localization != null)
        {
            list.AddRange(localization.AvailableLanguages.Select(l => new PrintLanguageChoice { Code = l.Code, Name = l.Name }));
        }
        return list;
    }
    /// <summary>The choice for <paramref name="code"/>, or the first entry of <paramref name="list"/> when not found.</summary>
    public static PrintLanguageChoice Find(IReadOnlyList<PrintLanguageChoice> list, string? code)
        => list.FirstOrDefault(c => c.Code == (string.IsNullOrWhiteSpace(code) ? "" : code))
           ?? list[0];
}
