/*
 * Maps stored unit names, including English and Arabic spellings and aliases, onto localized unit
 * text. LocalizeUnitName does the matching. LocalizeDisplayName and both Convert overloads split
 * or gather their inputs, then call it, and they resolve the localization service from
 * App.Services on each call.
 */
using Avalonia.Data.Converters;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JalneVik.Desktop.Converters
{
    public class SmartUnitConverter : IValueConverter, IMultiValueConverter
    {
        public static readonly SmartUnitConverter Instance = new();

        public static string LocalizeUnitName(string? unitName, ILocalizationService loc, string? lang = null)
        {
            // Without a localization service the raw name passes through, with null becoming an
            // empty string. A blank name becomes the default unit's text.
            if (loc == null) return unitName ?? "";
            if (string.IsNullOrWhiteSpace(unitName)) return loc.Get(Constants.SystemDefaultUnit, lang);

            // Matching uses a trimmed, lower-cased copy, while the product-unit lookup and the
            // final fallback use the name as given.
            var unit = unitName.Trim().ToLowerInvariant();

            // Each alias is the English text of a unit key, lower-cased, so a name saved as that
            // text still matches. The literal after ?? is used only when the lookup returns null.
            var pc = loc.Get(Constants.SystemDefaultUnit, Constants.LangEn)?.ToLowerInvariant() ?? "piece";
            var pcAr = loc.Get(Constants.SystemMeasurePiece, Constants.LangEn)?.ToLowerInvariant() ?? "قطعة";

            var pk = loc.Get(Constants.SystemDefaultUnit2, Constants.LangEn)?.ToLowerInvariant() ?? "pack";
            var pkg = loc.Get(Constants.SystemDefaultUnit2Singular, Constants.LangEn)?.ToLowerInvariant() ?? "pack";
            var pkAr = loc.Get(Constants.SystemMeasurePack, Constants.LangEn)?.ToLowerInvariant() ?? "عبوة";
            var pkgAr = loc.Get(Constants.SystemMeasurePackage, Constants.LangEn)?.ToLowerInvariant() ?? "عبوه";

            var bx = loc.Get(Constants.SystemDefaultUnit3, Constants.LangEn)?.ToLowerInvariant() ?? "box";
            var boxAr = loc.Get(Constants.SystemMeasureBox, Constants.LangEn)?.ToLowerInvariant() ?? "كرتون";

            // Groups are tested in order, with piece first, and the first match wins. A name that
            // merely contains the piece spelling also counts as a piece.
            if (unit == Constants.UnitPiece || unit == Constants.UnitPC1 || unit == Constants.UnitPC2 || unit == Constants.UnitPC3 || unit == Constants.UnitPC4 ||
                unit == "قطعة" || unit == "pc" || unit == Constants.UnitPC5 || unit == Constants.UnitPC6 ||
                unit == pc || unit == pc.Replace(" ", "") || unit == pcAr || unit == pcAr.Replace(" ", "").Replace("\u0640", "").Replace("\u0640", "") || unit.Contains("\u0642\u0637\u0639\u0629") ||
                unit.Contains("\u0642\u0637\u0639\u0629")) return loc.Get(Constants.SystemDefaultUnit, lang);

            if (unit == pk || unit == Constants.UnitPack || unit == Constants.UnitPack1 || unit == Constants.UnitPack2 || unit == Constants.UnitPack3 || unit == Constants.UnitPack4) return loc.Get(Constants.SystemDefaultUnit2, lang);
            if (unit == pkg || unit == Constants.UnitPackage || unit == Constants.UnitPack5 || unit == Constants.UnitPackage1) return loc.Get(Constants.SystemDefaultUnit2Singular, lang);

            if (unit == pkAr || unit == Constants.UnitPack || unit == "عبوة" || unit == Constants.UnitPack1 || unit == Constants.UnitPack2 || unit == "عبوه" || unit == pkgAr) return loc.Get(Constants.SystemPackUnit, lang);
            if (unit == boxAr || unit == "كرتون" || unit == Constants.UnitBox || unit == "كرتونة" || unit == "box" || unit == bx) return loc.Get(Constants.SystemBoxUnit, lang);

            // A miss returns the key itself, so a result equal to the key means there is no
            // translation and the name is returned unchanged.
            var result = loc.Get(Constants.SystemProductUnit + unitName, lang);
            if (result != Constants.SystemProductUnit + unitName) return result;

            return unitName;
        }

        public static string LocalizeDisplayName(string? displayName, ILocalizationService loc, string? lang = null)
        {
            if (loc == null) return displayName ?? string.Empty;
            if (string.IsNullOrWhiteSpace(displayName)) return string.Empty;

            // Example: "pack x6" splits at its last 'x' into "pack " and "6" and yields the
            // localized pack text plus "x6". In "box" the 'x' is the last character, so the name
            // is not split.
            var idx = displayName.LastIndexOf('x');
            if (idx > 0 && idx < displayName.Length - 1)
            {
                var basePart = displayName.Substring(0, idx);
                var factorPart = displayName.Substring(idx + 1);
                // A non-numeric tail leaves the whole name to be localized as one unit.
                if (decimal.TryParse(factorPart, NumberStyles.Any, CultureInfo.InvariantCulture, out _) ||
                    decimal.TryParse(factorPart, NumberStyles.Any, CultureInfo.CurrentCulture, out _))
                    return LocalizeUnitName(basePart, loc, lang) + "x" + factorPart;
            }
            return LocalizeUnitName(displayName, loc, lang);
        }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var loc = App.Services?.GetService<ILocalizationService>();
            return LocalizeUnitName(value?.ToString(), loc);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// values[0] is the unit and values[1] is an optional factor. A missing or unset unit
        /// yields the default unit text.
        /// </summary>
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            var loc = App.Services?.GetService<ILocalizationService>();

            if (values.Count < 1) return loc?.Get(Constants.SystemDefaultUnit) ?? Constants.Default;

            var unitVal = values[0];
            if (unitVal == null || unitVal == Avalonia.AvaloniaProperty.UnsetValue) return loc?.Get(Constants.SystemDefaultUnit) ?? Constants.Default;

            var unit = unitVal.ToString() ?? Constants.Default;

            decimal factor = 1m;
            if (values.Count > 1)
            {
                if (values[1] is decimal fd)
                {
                    factor = fd;
                }
                else if (values[1] != null && values[1] != Avalonia.AvaloniaProperty.UnsetValue)
                {
                    var raw = values[1]?.ToString() ?? "1";
                    // A factor that is not a decimal is parsed from its text in the current
                    // culture. If parsing fails, the factor stays at 1.
                    if (decimal.TryParse(raw, out var f)) factor = f;
                }
            }

            var localizedUnit = LocalizeUnitName(unit, loc);

            // Example: "pack" with 12.5 gives the localized pack text followed by " x12.5". A
            // factor of 1 or less shows the unit alone.
            if (factor > 1)
            {
                return $"{localizedUnit} x{factor:0.##}";
            }

            return localizedUnit;
        }
    }
}
