using System.Globalization;

namespace JalneVik.Desktop.Services;

/// <summary>Helpers for text the user sees or types: localised lookups and numbers typed with
/// Arabic-Indic or Eastern Arabic digits.</summary>
internal static class LocalText
{
    private const string StrippedMarkOne = "STRIPPED_MARK_1";
    private const string StrippedMarkTwo = "STRIPPED_MARK_2";
    private const string StrippedMarkThree = "STRIPPED_MARK_3";

    /// <summary>The localised text for <paramref name="key"/>, or the key itself when no localisation is available.</summary>
    public static string Resolve(string key)
        => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    /// <summary>Replaces Arabic-Indic and Eastern Arabic digits with their ASCII counterparts.</summary>
    public static string NormalizeDigits(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;

        var chars = text.ToCharArray();
        for (var i = 0; i < chars.Length; i++)
        {
            var c = chars[i];
            // Both digit runs are contiguous, so the offset is the value: U+0663 becomes '3',
            // U+06F7 becomes '7'.
            if (c >= '\u0660' && c <= '\u0669')
                chars[i] = (char)('0' + (c - '\u0660'));
            else if (c >= '\u06F0' && c <= '\u06F9')
                chars[i] = (char)('0' + (c - '\u06F0'));
        }
        // All other characters pass through untouched, so the length never changes.
        return new string(chars);
    }

    /// <summary>Parses a typed number; blank or unparseable text gives null.</summary>
    public static decimal? ParseNumber(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;

        // A comma, U+060C and U+066B all become '.', so a comma is always a decimal point and
        // never a thousands separator: "1,234" parses as 1.234.
        var normalized = NormalizeDigits(text.Trim())
            .Replace(',', '.')
            .Replace('\u060C', '.')
            .Replace('\u066B', '.')
            .Replace(StrippedMarkOne, string.Empty)
            .Replace(StrippedMarkTwo, string.Empty)
            .Replace(StrippedMarkThree, string.Empty);

        // Invariant culture makes '.' the only decimal point; text such as "1.2.3" fails and gives
        // null.
        return decimal.TryParse(normalized, NumberStyles.Number, CultureInfo.InvariantCulture, out var value)
            ? value
            : null;
    }
}
