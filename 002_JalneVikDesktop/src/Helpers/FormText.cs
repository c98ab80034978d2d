using System.Globalization;

namespace JalneVik.Desktop.Helpers;

/// <summary>
/// Text helpers of the catalog forms: a key's translation and a typed amount read back.
/// </summary>
public static class FormText
{
    public static string Tr(string key) => Localizer.Get(key);

    /// <summary>Reads "12.5" or "12,5"; null when the text is empty or not a number.</summary>
    public static decimal? ParseMoney(string? text)
        => decimal.TryParse((text ?? string.Empty).Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var value)
            ? value : null;
}
