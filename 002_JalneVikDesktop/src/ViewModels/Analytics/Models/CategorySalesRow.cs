/*
 * Carries category sales totals and derives display strings and a profit-sign brush from them.
 * Every derived value is recomputed on each read, so changing a total changes its text and colour.
 */
using Avalonia.Media;
using JalneVik.Desktop.Utilities;
using Material.Icons;

namespace JalneVik.Desktop.ViewModels.Analytics.Models;

public class CategorySalesRow
{
    public string Name { get; set; } = "";
    public decimal TotalRevenue { get; set; }
    public decimal TotalQuantity { get; set; }
    public decimal TotalProfit { get; set; }

    /// <summary>
    /// N0 rounds to whole units with group separators under the current culture, then appends the
    /// localized currency suffix; 1234.6 shows as 1,235 in an en-US culture.
    /// </summary>
    public string RevenueDisplay => TotalRevenue.ToString("N0") + LocalizationService.Get("Analytics.CurrencyEga");
    public string ProfitDisplay => TotalProfit.ToString("N0") + LocalizationService.Get("Analytics.CurrencyEga");
    public string QuantityDisplay => TotalQuantity.ToString("N0");

    /// <summary>
    /// A positive profit is success, exactly zero is primary, and a loss is danger.
    /// </summary>
    public IBrush ProfitBrush => TotalProfit > 0 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.SuccessColor) :
                                 TotalProfit == 0 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.PrimaryColor) :
                                                    AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.DangerColor);
}
