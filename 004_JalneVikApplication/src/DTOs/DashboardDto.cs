/*
 * Carries today's revenue, profit and invoice count, the low-stock and best-selling products,
 * hourly sales and a comparison with yesterday for the dashboard.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.DTOs;

public class TopSellingProductDto
{
    /// <summary>
    /// The null! initializer only silences the nullable warning; the property stays null until
    /// something assigns it.
    /// </summary>
    public Product Product { get; set; } = null!;
    public decimal TotalSold { get; set; }
}

public class DashboardDto
{
    public decimal TodayRevenue { get; set; }
    public decimal TodayProfit { get; set; }
    public int TodayInvoiceCount { get; set; }
    public int LowStockCount { get; set; }
    public List<TopSellingProductDto> TopSellingProducts { get; set; } = new();
    public List<Product> LowStockProducts { get; set; } = new();
    public List<PeakHourDto> TodayHourlySales { get; set; } = new();
    public ComparisonStatsDto ComparisonWithYesterday { get; set; } = new();
}
