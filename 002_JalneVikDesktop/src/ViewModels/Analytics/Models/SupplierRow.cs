/*
 * Holds supplier totals and shows them as currency text, with brushes for debt level and delivery
 * rate. Debt, purchases, paid amount and DeliveryRatePercent are all set independently, and
 * nothing here derives one from another or from the order counts.
 */
using Avalonia.Media;
using JalneVik.Desktop.Utilities;
using Material.Icons;

namespace JalneVik.Desktop.ViewModels.Analytics.Models;

public class SupplierRow
{
    public string Name { get; set; } = "";
    public decimal TotalDebt { get; set; }
    public decimal TotalPurchases { get; set; }
    public decimal PaidAmount { get; set; }
    public int OrderCount { get; set; }
    public int ReceivedOrderCount { get; set; }
    public int DeliveryRatePercent { get; set; }
    public string DebtDisplay => TotalDebt.ToString("N0") + LocalizationService.Get("Analytics.CurrencyEga");
    public string PurchasesDisplay => TotalPurchases.ToString("N0") + LocalizationService.Get("Analytics.CurrencyEga");
    public string PaidDisplay => PaidAmount.ToString("N0") + LocalizationService.Get("Analytics.CurrencyEga");
    /// <summary>
    /// The comparisons are strict, so a debt of exactly 50000 is warning and exactly 20000 is
    /// success.
    /// </summary>
    public IBrush DebtBrush => TotalDebt > 50000 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.DangerColor) :
                               TotalDebt > 20000 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.WarningColor) :
                                                    AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.SuccessColor);
    /// <summary>
    /// The bounds are inclusive lower limits: 90 and up is success, 70 to 89 is warning, and below
    /// 70 is danger.
    /// </summary>
    public IBrush DeliveryBrush => DeliveryRatePercent >= 90 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.SuccessColor) :
                                   DeliveryRatePercent >= 70 ? AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.WarningColor) :
                                                               AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.DangerColor);
}

/// <summary>
/// Plain data with no display logic. Reliability here is a double, unlike the integer percent on
/// SupplierRow.
/// </summary>
public class SupplierPerformanceModel
{
    public string Name { get; set; } = "";
    public double AvgLeadTimeDays { get; set; }
    public double DeliveryReliabilityPct { get; set; }
}
