/*
 * Reads spacing sizes from the running Avalonia application's resources, so theme values override
 * the built-in fallbacks.
 */
using Avalonia;
using Avalonia.Controls;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Theme-driven spacing scale values.
/// Use these in code instead of hardcoded numbers.
/// </summary>
public static class SpacingTokens
{
    /// <summary>The base spacing unit — use this instead of literal 8.</summary>
    public static double Base => Get("Spacing.Base", 8.0);
    public static double Tiny => Get("Spacing.Tiny", 4.0);

    /// <summary>
    /// The fallback is returned when there is no application, the key is not found, or the resource
    /// is not a double, so even an integer resource falls back.
    /// </summary>
    private static double Get(string key, double fallback)
    {
        if (Avalonia.Application.Current != null &&
            Avalonia.Application.Current.TryFindResource(key, out var value) &&
            value is double d)
            return d;
        return fallback;
    }
}
