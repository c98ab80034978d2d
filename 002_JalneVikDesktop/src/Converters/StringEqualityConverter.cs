/*
 * Drives radio-style bindings. Convert reports whether the value's text equals the parameter's
 * text, and two nulls count as equal.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class StringEqualityConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value?.ToString() == parameter?.ToString();
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Only a checked control writes its parameter back. Unchecking does nothing, so the
            // sibling's write stands.
            if (value is bool isChecked && isChecked)
                return parameter?.ToString();
            return BindingOperations.DoNothing;
        }
    }
}
