/*
 * Contract for looking up text by key in the current or a named language, and for translating log
 * details.
 */
namespace JalneVik.Core.Interfaces;

public interface IStringLocalizer
{
    string Get(string key);
    string Get(string key, string languageCode);
    string CurrentLanguage { get; }
    string TranslateLogDetails(string details, string fromLang, string toLang);
}
