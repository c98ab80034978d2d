/*
 * Builds the cart's column string from the width and the enabled features, and falls back to a
 * compact layout when too little room is left for the product column.
 */
using System.Linq;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Views.POS;

public static class CartLayout
{
    public readonly record struct Layout(string Columns, bool Compact);

    public const double MinProductWidth = 140;

    /// <summary>
    /// Eight entries: a star product column, then seven fixed widths. Columns rewrites indexes 1, 2
    /// and 7.
    /// </summary>
    private static readonly string[] Regular = "*,100,60,120,100,120,32,0".Split(',');
    private static readonly string[] Compact = "*,95,100,110,42,110,32,0".Split(',');
    private static readonly string[] Cramped = "*,90,95,100,40,100,32,0".Split(',');

    public static Layout For(double width)
    {
        var table = width >= 640 ? Regular
            : width >= 520 ? Compact
            : Cramped;

        var columns = Columns(
            string.Join(',', table),
            compact: false);

        // All features off at width 800: "*,0,0,120,100,120,32,80" weighs 452, leaving 348, so the
        // regular layout stays. The fallback is returned without a second check.
        return width - Weight(columns) >= MinProductWidth
            ? new Layout(columns, false)
            : new Layout(
                Columns(string.Join(',', Cramped), compact: true),
                true);
    }

    public static string Columns(string definitions, bool compact)
    {
        var features = BusinessFeatures.Instance;

        var columns = definitions.Split(',')
            .Select(part => part.Trim())
            .ToArray();

        // Shorter strings come back unchanged and untrimmed.
        if (columns.Length < 8)
        {
            return definitions;
        }

        if (features.UsesOrderDetails)
        {
            columns[1] = "120";
        }
        else if (!features.UsesPackaging)
        {
            columns[1] = "0";
        }

        if (!features.UsesWholesale)
        {
            columns[2] = "0";
        }

        // Compact runs last, so it clears indexes 1 and 2 even when the feature rules set them.
        if (compact)
        {
            columns[1] = "0";
            columns[2] = "0";
        }

        columns[7] = features.UsesOrderDetails ? "92" : "80";

        return string.Join(',', columns);
    }

    /// <summary>
    /// Adds every width except the star entry, parsed in the invariant culture.
    /// </summary>
    private static double Weight(string definitions) => definitions
        .Split(',')
        .Where(part => part.Trim() != "*")
        .Sum(part => double.Parse(
            part,
            System.Globalization.CultureInfo.InvariantCulture));
}
