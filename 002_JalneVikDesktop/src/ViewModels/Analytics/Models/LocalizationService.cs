/*
 * Returns the localized text for a key, or the key itself when unresolved.
 */
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Analytics.Models;

internal static class LocalizationService
{
    public static string Get(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;
}
