/*
 * Turns a stored icon name into a Material icon kind. Parsing is case-sensitive, and a non-string
 * or unknown name shows AlertCircle.
 */
using Avalonia.Data.Converters;
using Material.Icons;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class StringToIconKindConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => 
            value is string s && Enum.TryParse<MaterialIconKind>(s, out var result) ? result : MaterialIconKind.AlertCircle;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => 
            throw new NotSupportedException();
    }
}
