/*
 * Computes a cashier's return rate from sales and returns, then drives the rate text, grade and
 * both brushes from that one figure. The grade and brush cutoffs share the bounds 3 and 8, so a
 * rate change moves them together.
 */
using Avalonia.Media;
using JalneVik.Desktop.Utilities;
using Material.Icons;

namespace JalneVik.Desktop.ViewModels.Analytics.Models;

public class CashierPerformanceRow
{
    public string Name { get; set; } = "";
    public int TotalSales { get; set; }
    public decimal TotalRevenue { get; set; }
    public int TotalReturns { get; set; }
    /// <summary>
    /// This is a percentage rounded to one decimal, and zero sales gives 0 instead of a division by
    /// zero. For example, 7 returns over 90 sales is 7.777..., which rounds to 7.8. Decimal
    /// Math.Round sends exact midpoints to the even digit.
    /// </summary>
    public decimal ReturnRate => TotalSales > 0 ? Math.Round((decimal)TotalReturns / TotalSales * 100, 1) : 0;

    public string ReturnRateDisplay => $"{ReturnRate}%";
    /// <summary>
    /// B-range rates use warning here, whereas GradeBrush uses primary for the same range.
    /// </summary>
    public IBrush ReturnRateBrush => ReturnRate <= 3 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.SuccessColor) :
                                     ReturnRate <= 8 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.WarningColor) :
                                                       AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.DangerColor);

    public string RevenueDisplay => TotalRevenue.ToString("N0") + LocalizationService.Get("Analytics.CurrencyEga");
    /// <summary>
    /// Each bound is an inclusive upper limit, so 3.0 is A, 3.1 is B, 15.0 is C, and anything above
    /// 15 is D.
    /// </summary>
    public string Grade => ReturnRate <= 3 ? LocalizationService.Get("Analytics.GradeA") : ReturnRate <= 8 ? LocalizationService.Get("Analytics.GradeB") :
                           ReturnRate <= 15 ? LocalizationService.Get("Analytics.GradeC") : LocalizationService.Get("Analytics.GradeD");

    public IBrush GradeBrush => ReturnRate <= 3 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.SuccessColor) :
                                ReturnRate <= 8 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.PrimaryColor) :
                                ReturnRate <= 15 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.WarningColor) :
                                                   AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.DangerColor);
}
