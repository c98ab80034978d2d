using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Helpers;

/// <summary>
/// وصول مختصر للترجمة.
/// يعيد المفتاح نفسه إن لم تكن الخدمة متاحة (تصميم/اختبار).
/// </summary>
internal static class Localizer
{
    /// <summary>
    /// Also returns the key when the service returns null for it.
    /// </summary>
    internal static string Get(string key) =>
        (JalneVik.Desktop.App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;
}
