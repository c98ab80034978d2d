using JalneVik.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Also an IStringLocalizer, so usable wherever that contract is expected.
/// </summary>
public interface ILocalizationService : IStringLocalizer
{
    string CurrentLanguage { get; }
    string Get(string key);
    string Get(string key, string languageCode); // For Preview
    void SetLanguage(string languageCode, bool force = false);
    
    event EventHandler LanguageChanged;

    IReadOnlyList<LanguageModel> AvailableLanguages { get; }
    string TranslateSystemNotes(string notes);
    /// <summary>
    /// global:: resolves JalneVik from the root namespace, avoiding nested-namespace clashes.
    /// </summary>
    void SetBusinessType(global::JalneVik.Core.Enums.BusinessType type);
}
