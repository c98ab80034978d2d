using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services;

/// <summary>
/// The program's text lookup. No translated text ships with the program, so every key shows its
/// own text in every language, and log details and system notes are shown as they were stored.
/// </summary>
public class LocalizationService : ILocalizationService
{
    private string _currentLanguage = StartupLanguage.Default;
    private BusinessType _businessType;

    public event EventHandler? LanguageChanged;

    public string CurrentLanguage => _currentLanguage;

    public IReadOnlyList<LanguageModel> AvailableLanguages { get; } =
    [
        new LanguageModel { Code = "ar", Name = "العربية" },
        new LanguageModel { Code = "en", Name = "English" },
        new LanguageModel { Code = "tr", Name = "Türkçe" }
    ];

    public string Get(string key) => Get(key, _currentLanguage);

    public string Get(string key, string languageCode) => key;

    /// <summary>
    /// Unsupported codes are ignored. LanguageChanged is raised when the language moves, or always
    /// with force.
    /// </summary>
    public void SetLanguage(string languageCode, bool force = false)
    {
        if (!StartupLanguage.IsSupported(languageCode)) return;
        if (languageCode == _currentLanguage && !force) return;

        _currentLanguage = languageCode;
        LanguageChanged?.Invoke(this, EventArgs.Empty);
    }

    public string TranslateLogDetails(string details, string fromLang, string toLang) => details;

    public string TranslateSystemNotes(string notes) => notes;

    public void SetBusinessType(BusinessType type) => _businessType = type;
}
