/*
 * Keeps the saved divider width between 6 and 100, and parses the stored text in the invariant
 * culture so it reads the same under every locale.
 */
using System.Globalization;

namespace JalneVik.Desktop.Services;

/// <summary>Bounds for the Items/People divider width (saved in preferences).</summary>
public static class PosDividerSettings
{
    public const string PreferenceKey = "Pos_Divider_Width";
    public const int DefaultWidth = 6;
    public const int MinWidth = 6;
    public const int MaxWidth = 100;
    public const int Step = 2;

    public static int Clamp(int width) =>
        Math.Clamp(width, MinWidth, MaxWidth);

    public static int ParseOrDefault(string? raw)
    {
        // Null, empty or non-numeric text falls back to 6, while "150" parses and is clamped to
        // 100.
        if (!int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed))
            return DefaultWidth;
        return Clamp(parsed);
    }
}
