/*
 * Keeps only selected sides of a Thickness. The parameter lists side letters L, T, R and B,
 * separated by commas and case-insensitive.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class ThicknessFilterConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is Thickness thickness && parameter is string filter)
            {
                // Sides that are not named stay zero. Example: Thickness(4,8,4,8) with "T,B" gives
                // (0,8,0,8), and an empty filter gives all zeros.
                double left = 0, top = 0, right = 0, bottom = 0;
                var parts = filter.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                foreach (var part in parts)
                {
                    // Unrecognized tokens are ignored.
                    if (part.Equals("L", StringComparison.OrdinalIgnoreCase)) left = thickness.Left;
                    else if (part.Equals("T", StringComparison.OrdinalIgnoreCase)) top = thickness.Top;
                    else if (part.Equals("R", StringComparison.OrdinalIgnoreCase)) right = thickness.Right;
                    else if (part.Equals("B", StringComparison.OrdinalIgnoreCase)) bottom = thickness.Bottom;
                }
                return new Thickness(left, top, right, bottom);
            }
            // A non-Thickness value or a missing string parameter passes through unchanged.
            return value;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
