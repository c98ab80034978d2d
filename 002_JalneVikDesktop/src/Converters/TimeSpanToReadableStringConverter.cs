/*
 * Renders elapsed time between two timestamps as hours and minutes, using localized unit suffixes
 * with constant fallbacks.
 */
using Avalonia.Data.Converters;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class TimeSpanToReadableStringConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            var loc = App.Services?.GetService<ILocalizationService>();

            if (values.Count >= 2 && values[1] is DateTime start)
            {
                // values[0] is the end and values[1] is the start. Without an end, UtcNow is used,
                // so the start is expected in UTC.
                var end = values[0] is DateTime e ? e : values[0] == null ? DateTime.UtcNow : DateTime.UtcNow;
                var diff = end - start;

                // Under one minute, including negative spans, shows the just-now text.
                if (diff.TotalMinutes < 1) return loc?.Get(Constants.keyJustNow) ?? Constants.DefaultValue;

                var result = Constants.Empty;
                // Whole hours come from TotalHours, truncated, and minutes from the minute
                // component. Example: 2h05m gives "2" plus the hour unit, a space, then "5" plus
                // the minute unit. For 3h00m the trailing space is trimmed.
                if (diff.TotalHours >= 1)
                {
                    result += $"{(int)diff.TotalHours}{(loc?.Get(Constants.SystemHourUnit) ?? Constants.HourUnit)} ";
                }

                if (diff.Minutes > 0)
                {
                    result += $"{diff.Minutes}{(loc?.Get(Constants.SystemMinuteUnit) ?? Constants.MinuteUnit)}";
                }

                return result.Trim();
            }
            return string.Empty;
        }
    }
}
