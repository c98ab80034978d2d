/*
 * Translates a host error message into the client's current language, delegating the matching to
 * the localizer and falling back to a line-by-line pass for multi-line text.
 */
using JalneVik.Core.Interfaces;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Normalizes a host error body for display on the client: translates any host localized text that
/// exists in the client's own resources into the client's current language. The client's resource set
/// is the carrier, because it is the one that ships with the build.
/// The substring matching lives in <see cref="IStringLocalizer.TranslateLogDetails"/>.
/// </summary>
public static class HostMessage
{
    public static string InClientLanguage(string message, string? hostLanguage, IStringLocalizer localizer)
    {
        // When there is no host language, or it equals the client's, no translation is needed, so
        // the message comes back untouched.
        if (string.IsNullOrEmpty(hostLanguage) || hostLanguage == localizer.CurrentLanguage)
            return message;
        // The whole message is tried first; lines are trimmed of a trailing carriage return only
        // in the fallback.
        var translated = localizer.TranslateLogDetails(message, hostLanguage, localizer.CurrentLanguage);
        // A multi line message that did not translate as a whole is translated line by line.
        return translated != message || !message.Contains('\n') ? translated
            : string.Join('\n', message.Split('\n').Select(line =>
                string.IsNullOrWhiteSpace(line) ? line : localizer.TranslateLogDetails(line.TrimEnd('\r'), hostLanguage, localizer.CurrentLanguage)));
    }
}
