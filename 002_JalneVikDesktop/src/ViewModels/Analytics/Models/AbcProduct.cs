/*
 * Holds one product's ABC class and maps that class to a status brush for display.
 */
using Avalonia.Media;
using JalneVik.Desktop.Utilities;
using Material.Icons;

namespace JalneVik.Desktop.ViewModels.Analytics.Models;

public class AbcProduct
{
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    public double ProfitContribution { get; set; }
    public string Class { get; set; } = "A";

    /// <summary>
    /// Only exact "A" and "B" match; any other value, including lowercase or empty, shows as
    /// danger.
    /// </summary>
    public IBrush ClassBrush => Class switch
    {
        "A" => AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.SuccessColor),
        "B" => AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.PrimaryColor),
        _ => AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.DangerColor)
    };
}
