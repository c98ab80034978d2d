/*
 * Totals purchase orders for display. It sums the Total of each order only when the value is a
 * PurchaseOrder sequence and the parameter is exactly "Total".
 */
using Avalonia.Data.Converters;
using JalneVik.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class SumConverter : IValueConverter
    {
        public static readonly SumConverter Instance = new();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is IEnumerable<PurchaseOrder> orders && parameter as string == "Total")
            {
                return orders.Sum(p => p.Total);
            }
            // Any other input, like a wrong parameter, yields 0m, and an empty sequence also sums
            // to zero.
            return 0m;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
