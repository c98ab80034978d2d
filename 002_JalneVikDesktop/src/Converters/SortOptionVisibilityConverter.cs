using Avalonia.Data.Converters;
using JalneVik.Desktop.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JalneVik.Desktop.Converters
{
    public class SortOptionVisibilityConverter : IMultiValueConverter
    {
        public static readonly SortOptionVisibilityConverter Instance = new();

        /// <summary>
        /// Hides a sort button once its key is among the active sorts. With missing or wrongly
        /// typed inputs the button stays visible.
        /// </summary>
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // values[0]: SortOption (الزر الحالي)
            // values[1]: ActiveSorts (قائمة الفلاتر النشطة)

            if (values.Count < 2 || values[0] is not SortOption option || values[1] is not IEnumerable<ActiveSort> activeSorts)
                return true;

            // نعرض الزر فقط إذا لم يكن موجوداً بالفعل في القائمة النشطة
            return !activeSorts.Any(a => a.SortOption != null && a.SortOption.Key == option.Key);
        }
    }
}
