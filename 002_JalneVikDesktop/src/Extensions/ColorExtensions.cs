using Avalonia.Media;

namespace JalneVik.Desktop.Extensions;

internal static class ColorExtensions
{
	/// <summary>Parse a hex color string into Avalonia Color, falling back to the palette's primary color.</summary>
	public static Color ToAvaloniaColor(string? hex)
	{
		try
		{
			return Color.Parse(string.IsNullOrWhiteSpace(hex) ? Helpers.DesignTheme.PrimaryHex : hex);
		}
		catch
		{
			// Unparsable text yields black, not the palette's primary colour.
			return Colors.Black;
		}
	}
}
