/*
 * Returns the leading characters of a string, for example as an initial or short badge. The length
 * comes from an int or numeric-string parameter and defaults to 1.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class StringSubstringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is string str && !string.IsNullOrEmpty(str))
            {
                int length = 1;
                if (parameter is int intParam)
                {
                    length = intParam;
                }
                else if (parameter is string strParam && int.TryParse(strParam, out int intVal))
                {
                    length = intVal;
                }

                // Example: "Admin" gives "A" with no parameter and "Adm" with "3". A string
                // shorter than the length, such as "Al" with 3, is returned whole.
                if (str.Length >= length)
                {
                    return str.Substring(0, length);
                }
                return str;
            }
            // Null and empty input both give an empty string.
            return string.Empty;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
