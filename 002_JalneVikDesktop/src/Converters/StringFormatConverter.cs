/*
 * Formats a bound value. The parameter is either a resource key naming a format string or the
 * format string itself.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class StringFormatConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value == null) return null;

            var uiFormat = parameter as string;
            if (uiFormat != null)
            {
                var format = uiFormat;
                // If no string resource is found under that key, the parameter itself is used as
                // the format, for example "{0:N2}".
                if (Avalonia.Application.Current != null && Avalonia.Application.Current.TryFindResource(uiFormat, out var res) && res is string s) format = s;

                try
                {
                    // A malformed format throws a FormatException, which falls back to the value's
                    // plain text instead of breaking the binding.
                    return string.Format(culture, format, value);
                }
                catch
                {
                    return value.ToString();
                }
            }

            return value.ToString();
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
