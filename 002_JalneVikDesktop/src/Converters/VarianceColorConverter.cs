/*
 * Colors a cash variance. Zero and positive amounts get green, negative amounts get red.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class VarianceColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is decimal decimalValue)
            {
                if (decimalValue > 0) return Brushes.Green; // زيادة
                if (decimalValue < 0) return Brushes.Red;   // نقص
                return Brushes.Green;                 // مطابق
            }
            // Only decimal values are colored. Other numeric types or null fall back to black.
            return Brushes.Black;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
