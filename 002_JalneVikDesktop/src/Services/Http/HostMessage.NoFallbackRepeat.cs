/*
 * Passes a message from the host through unchanged, or translates it from the host's language into
 * the client's current language.
 */
using JalneVik.Core.Interfaces;

namespace JalneVik.Desktop.Services.Http;

public static class HostMessage
{
    public static string InClientLanguage(string message, string hostLanguage, IStringLocalizer localizer)
    {
        // An empty host language, or one equal to the client's, skips translation.
        if (string.IsNullOrEmpty(hostLanguage) || hostLanguage == localizer.CurrentLanguage) return message;
        return localizer.TranslateLogDetails(message, hostLanguage, localizer.CurrentLanguage);
    }
}
