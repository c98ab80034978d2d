/*
 * Builds display text for a sold product's quantity and its per-unit breakdown. Numbers are
 * written in invariant culture, and unit names are localized through SmartUnitConverter with the
 * given service and optional language.
 */
using System.Globalization;
using System.Linq;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Converters;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Utilities;

public static class SoldProductText
{
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    private const string JoinSeparator = ", ";
    private const string LeftPar = "(";
    private const string RightPar = ")";

    /// <summary>
    /// Invariant formatting keeps "." as the decimal separator whatever the UI culture, e.g. 1.5.
    /// </summary>
    private static string Num(decimal value) => value.ToString(Invariant);

    public static string Quantity(SoldProductDto item, ILocalizationService loc, string? lang = null)
        => $"{Num(item.Quantity)} {SmartUnitConverter.LocalizeUnitName(item.BaseUnitName, loc, lang)}".Trim();

    public static string Breakdown(SoldProductDto item, ILocalizationService loc, string? lang = null)
    {
        // No breakdown is shown for zero units, or for a single unit whose factor is 1 or less.
        if (item.Units.Count == 0 || (item.Units.Count == 1 && item.Units[0].ConversionFactor <= 1m))
            return string.Empty;

        return string.Join(JoinSeparator,
            item.Units.Select(u =>
            {
                var localizedName = SmartUnitConverter.LocalizeUnitName(u.UnitName, loc, lang);
                // The factor is appended only when it is above 1, e.g. "2 Box (12)".
                var factor = u.ConversionFactor > 1m ? $" {LeftPar}{Num(u.ConversionFactor)}{RightPar}" : string.Empty;
                return $"{Num(u.Quantity)} {localizedName}{factor}";
            }));
    }
}
