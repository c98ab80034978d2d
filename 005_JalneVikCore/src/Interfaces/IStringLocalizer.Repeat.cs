/*
 * Contract for key-based text lookup in the current or a given language, and log-detail
 * translation.
 */
namespace JalneVik.Core.Interfaces;

public interface IStringLocalizer
{
    string CurrentLanguage { get; }
    string Get(string key);
    string Get(string key, string languageCode);
    string TranslateLogDetails(string details, string fromLang, string toLang);
}
