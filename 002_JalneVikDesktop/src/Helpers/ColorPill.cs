/*
 * Converts hex colour text, such as "#2563EB", into an Avalonia Color.
 */
using Avalonia.Media;

namespace JalneVik.Desktop.Helpers;

public static class ColorPill
{
    public static Color ParseHex(string hex) => Color.Parse(hex);
}
