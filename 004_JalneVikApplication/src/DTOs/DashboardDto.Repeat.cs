/*
 * Carries today's dashboard figures, with top sellers and low-stock items as Product entities,
 * hourly rows reusing PeakHourDto, and a yesterday comparison. All collections start empty.
 */
using JalneVik.Core.Entities;
using System.Collections.Generic;

namespace JalneVik.Application.DTOs;

public class TopSellingProductDto
{
    /// <summary>
    /// null! only silences the nullable warning; the value stays null until assigned.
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
