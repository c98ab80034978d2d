/*
 * Translates stored transaction reasons for display. It first tries the system-text table, then
 * tries to re-translate the text from each other language into the current one.
 */
using Avalonia.Data.Converters;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.Services;
using System;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class TransactionReasonConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is string text && !string.IsNullOrWhiteSpace(text))
            {
                var loc = App.Services?.GetService<ILocalizationService>();
                if (loc != null)
                {
                    var current = loc.CurrentLanguage;

                    var translated = ServiceSystemText.Translate(text, loc);
                    // A changed string means a translation was found. Equal text means there was
                    // no match, so the next strategy is tried.
                    if (translated != text) return translated;

                    // Languages are tried in the order English, Arabic, Turkish, skipping the
                    // current one. The first translation that changes the text wins.
                    var allLangs = new[] { Constants.LangEn, Constants.LangAr, Constants.LangTr };
                    foreach (var lang in allLangs)
                    {
                        if (lang == current) continue;
                        
                        var result = loc.TranslateLogDetails(text, lang, current);
                        if (result != text) return result;
                    }
                }
            }

            // Non-string or blank values, a missing service, or text that matches no translation
            // are returned as given.
            return value;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
