/*
 * Picks a theme resource by a boolean. The parameter holds two resource keys separated by '|', the
 * first for true and the second for false.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters;

public class BoolToBrushConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is bool isAvailable)
        {
            string? keys = parameter as string;
            if (keys != null)
            {
                var parts = keys.Split('|');
                if (parts.Length == 2)
                {
                    var resourceKey = isAvailable ? parts[0] : parts[1];
                    // The lookup uses the current theme variant, and the resource is returned as
                    // found, whatever its type.
                    if (Avalonia.Application.Current?.TryGetResource(resourceKey, Avalonia.Application.Current.ActualThemeVariant, out var res) == true)
                    {
                        return res;
                    }
                }
            }
        }
        // Gray is the fallback for a non-bool value, a missing parameter, a parameter without
        // exactly two parts, or a missing resource.
        return Brushes.Gray;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return BindingOperations.DoNothing;
    }
}
