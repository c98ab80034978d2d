/*
 * Holds one cashier's sales and return totals for display, and derives the average invoice value
 * from them.
 */
using LiveChartsCore.SkiaSharpView;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Utilities;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

public class CashierPerformanceRow
{
    public string Name { get; set; } = string.Empty;
    public int TotalSales { get; set; }
    public decimal TotalRevenue { get; set; }
    /// <summary>
    /// Yields 0 when TotalSales is zero or negative, so there is no division by zero.
    /// </summary>
    public decimal AvgInvoice => TotalSales > 0 ? TotalRevenue / TotalSales : 0;
    public int TotalReturns { get; set; }
    public decimal ReturnAmount { get; set; }
}
