/*
 * Shows stored timestamps in local time, treating every DateTime as UTC.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class UtcToLocalConverter : IValueConverter
    {
        public static readonly UtcToLocalConverter Instance = new();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is DateTime dt)
            {
                if (dt.Kind == DateTimeKind.Utc)
                {
                    return dt.ToLocalTime();
                }
                // Unspecified and Local values are both relabeled as UTC before converting.
                // Example: an unspecified 10:00 shows as 13:00 at UTC+3. A value already marked
                // Local is shifted as well.
                return DateTime.SpecifyKind(dt, DateTimeKind.Utc).ToLocalTime();
            }
            // Values that are not DateTime, including null, pass through.
            return value;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
