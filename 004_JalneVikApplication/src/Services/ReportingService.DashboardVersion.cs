/*
 * Builds the dashboard snapshot in one call. It gathers today's revenue, profit and count of
 * completed invoices, the same totals for yesterday, today's sales by hour with returns merged in,
 * low-stock products, and the five best sellers of the last 30 days. Profit for both days is
 * invoice profit plus adjustments and extra profit entries, loaded once over the two-day window
 * and split at the start of today. Every query runs on the single context created at the top,
 * which is disposed when the method returns.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Provides all read-only reporting and dashboard data queries.
/// </summary>
/// <remarks>
/// The DbContext instance is created fresh for each public method call
/// via <see cref="IDbContextFactory{TContext}"/>.
/// </remarks>
public partial class ReportingService : IReportingService
{
    /// <inheritdoc />
    public async Task<DashboardDto> GetDashboardDataAsync()
    {
        // The one context serves every query below and is disposed at method exit, so no entity
        // from it is used afterwards.
        using var context = await _contextFactory.CreateDbContextAsync();

        DateTime today = DateTime.Today;
        // Each day is the half-open range from its start to the next day's start. The 30-day start
        // feeds only the top-seller query, and the previous period is just yesterday.
        DateTime startToday = ReportDays.StartUtc(today);
        DateTime tomorrowStart = ReportDays.StartUtc(today.AddDays(1));
        DateTime startYesterday = ReportDays.StartUtc(today.AddDays(-1));
        DateTime startComparisonPeriod = ReportDays.StartUtc(today.AddDays(-30));

        var todayInvoices = await context.Invoices.AsNoTracking()
            .Where(t => t.Date >= startToday && t.Date < tomorrowStart
                        && t.Status == InvoiceStatus.Completed && !t.IsDeleted)
            .Include(t => t.Items)
            .ToListAsync();

        decimal todayRevenue = todayInvoices.Sum(t => t.TotalAmount);
        decimal todayProfit = todayInvoices.Sum(t => t.TotalProfit);
        int todayInvoiceCount = todayInvoices.Count;

        // Yesterday's upper bound is startToday, so an invoice stamped exactly at that instant
        // counts only for today.
        var previousInvoices = await context.Invoices.AsNoTracking()
            .Where(t => t.Date >= startYesterday && t.Date < startToday
                        && t.Status == InvoiceStatus.Completed && !t.IsDeleted)
            .Include(t => t.Items)
            .ToListAsync();

        decimal previousPeriodSales = previousInvoices.Sum(t => t.TotalAmount);
        decimal previousPeriodProfit = previousInvoices.Sum(t => t.TotalProfit);

        // The end is passed as one tick before tomorrowStart, the last instant of today. Rows
        // before startToday count toward yesterday's profit and all later rows toward today's.
        var profitAdjustments = await LoadProfitAdjustmentsAsync(context, startYesterday, tomorrowStart.AddTicks(-1));
        todayProfit += profitAdjustments.Where(x => x.Date >= startToday).Sum(x => x.Profit);
        previousPeriodProfit += profitAdjustments.Where(x => x.Date < startToday).Sum(x => x.Profit);

        var extraProfitEntries = await LoadExtraProfitEntriesAsync(context, startYesterday, tomorrowStart.AddTicks(-1));
        todayProfit += extraProfitEntries.Where(x => x.Date >= startToday).Sum(x => x.Profit);
        previousPeriodProfit += extraProfitEntries.Where(x => x.Date < startToday).Sum(x => x.Profit);

        // Today's returns: invoice returns plus refund cash movements not tied to an invoice
        var todayReturns = await context.InvoiceReturns.AsNoTracking()
            .Where(r => r.ReturnDate >= startToday && r.ReturnDate < tomorrowStart
                        && r.Invoice.Status != InvoiceStatus.Held
                        && !r.Invoice.IsDeleted)
            .ToListAsync();

        // Keeps today's cash refunds and sales-return movements. Refunds linked to an invoice or
        // an invoice return are dropped, since the InvoiceReturns query above already counts them.
        // SalesReturn rows are kept whatever they link to.
        var returnCashTransactions = await context.CashDrawerTransactions.AsNoTracking()
            .Where(c => c.Date >= startToday && c.Date < tomorrowStart
                        && (c.Type == CashTransactionType.Refund || c.Type == CashTransactionType.SalesReturn)
                        && !(c.Type == CashTransactionType.Refund
                             && (c.InvoiceId != null || c.InvoiceReturnId != null)))
            .ToListAsync();

        // Merges both return sources into one amount per hour. For example, an invoice return of
        // 20 at 14:10 and an unlinked refund of 5 at 14:40 give hour 14 an amount of 25.
        var returnHourlyMap = todayReturns
            .GroupBy(r => r.ReturnDate.Hour)
            .Select(g => new { Hour = g.Key, Amount = g.Sum(r => r.TotalRefundAmount) })
            .Concat(returnCashTransactions
                .GroupBy(c => c.Date.Hour)
                .Select(g => new { Hour = g.Key, Amount = g.Sum(c => c.Amount) }))
            .GroupBy(h => h.Hour)
            .Select(g => new { Hour = g.Key, Amount = g.Sum(x => x.Amount) })
            .ToList();

        // Gives one row per hour that had completed sales. ReturnSales sums the matching hour in
        // returnHourlyMap, which is 0 when that hour had no returns.
        var todayHourlySales = todayInvoices.GroupBy(t => t.Date.Hour)
            .Select(g => new PeakHourDto
            {
                Hour = g.Key,
                TotalRevenue = g.Sum(i => i.TotalAmount),
                TotalProfit = g.Sum(i => i.TotalProfit),
                InvoiceCount = g.Count(),
                ReturnSales = returnHourlyMap.Where(r => r.Hour == g.Key).Sum(r => r.Amount)
            }).OrderBy(h => h.Hour).ToList();

        // Hours with returns but no sales get a row holding only ReturnSales, so those returns
        // still show in the hourly breakdown.
        foreach (var returnHour in returnHourlyMap.Where(r => !todayHourlySales.Any(s => s.Hour == r.Hour)))
        {
            todayHourlySales.Add(new PeakHourDto
            {
                Hour = returnHour.Hour,
                ReturnSales = returnHour.Amount
            });
        }

        // Sorts again because the return-only rows were appended after the sorted sales rows.
        todayHourlySales = todayHourlySales
            .OrderBy(h => h.Hour)
            .ToList();

        // The count and the list use the same predicate. The list is ordered by quantity, with Id
        // breaking ties so the order is stable.
        int lowStockCount = await context.Products.AsNoTracking()
            .CountAsync(p => p.IsActive && p.TrackStock && p.Quantity <= p.MinStockLevel);

        var lowStockProducts = await context.Products.AsNoTracking()
            .Where(p => p.IsActive && p.TrackStock && p.Quantity <= p.MinStockLevel)
            .OrderBy(p => p.Quantity)
            .ThenBy(p => p.Id)
            .ToListAsync();

        // The group key is SourceProductId when set, otherwise the negated service item id,
        // otherwise ProductId, so negative keys mark service items (service item 7 becomes key
        // -7). TotalSold is in base units: 3 items with a ConversionFactor of 12 count as 36.
        var topSellingRaw = await ApplySaleItemFilter(context.InvoiceItems.AsNoTracking())
            .Where(t => t.Invoice.Date >= startComparisonPeriod
                        && t.ProductId > 0
                        && t.Invoice.Status == InvoiceStatus.Completed
                        && !t.Invoice.IsDeleted)
            .GroupBy(t => t.SourceProductId ?? (t.SourceServiceItemId != null ? -t.SourceServiceItemId.Value : t.ProductId))
            .Select(g => new
            {
                ProductId = g.Key,
                TotalSold = g.Sum(t => t.Quantity * t.ConversionFactor)
            })
            .OrderByDescending(x => x.TotalSold)
            .Take(5)
            .ToListAsync();

        var topSellingProducts = new List<TopSellingProductDto>();
        foreach (var item in topSellingRaw)
        {
            // Positive keys are looked up one by one as products, which costs up to five extra
            // queries.
            if (item.ProductId > 0)
            {
                var product = await context.Products.AsNoTracking()
                    .FirstOrDefaultAsync(p => p.Id == item.ProductId);

                // Keys whose product is not found are skipped, so the list can hold fewer than
                // five entries.
                if (product is not null)
                {
                    topSellingProducts.Add(new TopSellingProductDto
                    {
                        Product = product,
                        TotalSold = item.TotalSold
                    });
                }
            }
            else
            {
                // Undoes the negation, so key -7 becomes 7. The service item is projected into a
                // Product that carries only its name and a fixed unit label, so it fits the same
                // DTO.
                int serviceItemId = -item.ProductId;
                var serviceItem = await context.ServiceItems.AsNoTracking()
                    .Where(p => p.Id == serviceItemId)
                    .Select(p => new Product { Name = p.Name, BaseUnitName = "خدمة" })
                    .FirstOrDefaultAsync();

                if (serviceItem is not null)
                {
                    topSellingProducts.Add(new TopSellingProductDto
                    {
                        Product = serviceItem,
                        TotalSold = item.TotalSold
                    });
                }
            }
        }

        // Growth is (today - yesterday) / yesterday * 100, so 150 against 100 gives 50. When
        // yesterday's value is zero or negative, the growth is reported as 0.
        return new DashboardDto
        {
            TodayRevenue = todayRevenue,
            TodayProfit = todayProfit,
            TodayInvoiceCount = todayInvoiceCount,
            LowStockCount = lowStockCount,
            LowStockProducts = lowStockProducts,
            TopSellingProducts = topSellingProducts,
            TodayHourlySales = todayHourlySales,
            ComparisonWithYesterday = new ComparisonStatsDto
            {
                PreviousPeriodSales = previousPeriodSales,
                SalesGrowthPct = previousPeriodSales > 0
                    ? (double)((todayRevenue - previousPeriodSales) / previousPeriodSales * 100)
                    : 0,
                PreviousPeriodProfit = previousPeriodProfit,
                ProfitGrowthPct = previousPeriodProfit > 0
                    ? (double)((todayProfit - previousPeriodProfit) / previousPeriodProfit * 100)
                    : 0
            }
        };
    }
}
