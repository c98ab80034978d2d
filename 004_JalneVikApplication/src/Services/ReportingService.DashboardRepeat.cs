/*
 * Builds today's dashboard figures from one database context, using local calendar days as
 * half-open ranges. It loads today's and yesterday's non-deleted invoices with status 0, together
 * with their items, and sums sales and item-cost profit for each day. Today's returns and refund
 * or legacy cash transactions are merged by hour and attached to hourly sales. Active products at
 * or below their minimum stock level are listed, and the five products with the most units sold
 * over thirty days are ranked. Yesterday's totals feed the growth percentages.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    public async Task<DashboardDto> GetDashboardStatsAsync()
    {
        // Every query below shares this context, which is disposed when the method returns.
        using var db = await _contextFactory.CreateDbContextAsync();
        // Dates are compared as stored, with no UTC conversion. For example, today covers the
        // range from today's midnight up to, but not including, tomorrow's midnight.
        var today = DateTime.Now.Date;
        var tomorrow = today.AddDays(1);
        var yesterday = today.AddDays(-1);
        var thirtyDaysAgo = today.AddDays(-30);

        // 1. Aggregation by Invoice
        var todayInvoices = await db.Invoices
            .AsNoTracking()
            .Where(i => i.Date >= today && i.Date < tomorrow && i.Status == 0 && !i.IsDeleted)
            .Include(i => i.Items)
            .ToListAsync();

        decimal sales = todayInvoices.Sum(i => i.Total);
        // Profit is each invoice's total less cost price times quantity for each of its items.
        // This relies on the Include above to load Items.
        decimal profit = todayInvoices.Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));
        int count = todayInvoices.Count;

        // 2. Comparison with Yesterday (Growth)
        var yesterdayInvoices = await db.Invoices
            .AsNoTracking()
            .Where(i => i.Date >= yesterday && i.Date < today && i.Status == 0 && !i.IsDeleted)
            .Include(i => i.Items)
            .ToListAsync();

        decimal prevSales = yesterdayInvoices.Sum(i => i.Total);
        decimal prevProfit = yesterdayInvoices.Sum(i => i.Total - i.Items.Sum(ii => ii.CostPrice * ii.Quantity));

        // 3. Return Deductions (from InvoiceReturns)
        var todayReturns = await db.InvoiceReturns
            .AsNoTracking()
            .Where(r => r.ReturnDate >= today && r.ReturnDate < tomorrow)
            .ToListAsync();

        // 4. Cash Refunds from CashDrawerTransactions
        var todayTransactions = await db.CashDrawerTransactions
            .AsNoTracking()
            .Where(t => t.Date >= today && t.Date < tomorrow && (t.Type == CashDrawerTransactionType.Refund || t.Type == CashDrawerTransactionType.Legacy))
            .ToListAsync();

        // Final Hourly Adjustment: Merge all return sources
        var hourlyReturns = todayReturns
            .GroupBy(r => r.ReturnDate.Hour)
            .Select(g => new { Hour = g.Key, Amount = g.Sum(r => r.Amount) })
            .Concat(todayTransactions
                .GroupBy(t => t.Date.Hour)
                .Select(g => new { Hour = g.Key, Amount = g.Sum(t => Math.Abs(t.Amount)) }))
            .GroupBy(x => x.Hour)
            .Select(g => new { Hour = g.Key, Amount = g.Sum(x => x.Amount) })
            .ToList();

        // 5. Hourly Sales Aggregation (Properly deducting returns)
        var hourlySales = todayInvoices
            .GroupBy(i => i.Date.Hour)
            .Select(g => new PeakHourDto
            {
                Hour = g.Key,
                Sales = g.Sum(i => i.Total),
                ReturnSales = hourlyReturns.Where(r => r.Hour == g.Key).Sum(r => r.Amount)
            })
            .OrderBy(x => x.Hour)
            .ToList();

        // hourlyReturns adds invoice returns to the absolute value of each cash transaction, so a
        // return of 20 and a refund of −5, both in hour 14, give 25. Hours with returns but no
        // sales are appended here with only ReturnSales set.
        foreach (var ret in hourlyReturns.Where(r => !hourlySales.Any(h => h.Hour == r.Hour)))
        {
            hourlySales.Add(new PeakHourDto { Hour = ret.Hour, ReturnSales = ret.Amount });
        }

        // Final sort to ensure correct hour alignment
        hourlySales = hourlySales.OrderBy(x => x.Hour).ToList();

        // 6. Stock Alert
        int lowStockCount = await db.Products.AsNoTracking().CountAsync(p => p.IsActive && p.Quantity <= p.MinStockLevel);
        // Fewest units come first, and Id breaks ties so the order stays stable.
        var lowStockProducts = await db.Products
            .AsNoTracking()
            .Where(p => p.IsActive && p.Quantity <= p.MinStockLevel)
            .OrderBy(p => p.Quantity)
            .ThenBy(p => p.Id)
            .ToListAsync();

        // 7. Fast Movers (Top 5 in last 30 days)
        var topItems = await db.InvoiceItems
            .AsNoTracking()
            .Where(ii => ii.Invoice!.Date >= thirtyDaysAgo && ii.Invoice.Status == 0 && !ii.Invoice.IsDeleted && ii.ProductId > 0 && ii.Product!.Reference != "+OTHER")
            .GroupBy(ii => ii.ProductId)
            .Select(g => new { ProductId = g.Key, TotalSold = g.Sum(x => x.Quantity * x.ConversionFactor) })
            .OrderByDescending(x => x.TotalSold)
            .Take(5)
            .ToListAsync();

        var topProducts = new List<TopSellingProductDto>();
        // Each ranked product is loaded by its own query, so there are at most five lookups.
        foreach (var item in topItems)
        {
            var p = await db.Products.AsNoTracking().FirstOrDefaultAsync(x => x.Id == item.ProductId);
            // Ids with no matching product are dropped, so fewer than five entries may be
            // returned.
            if (p != null) topProducts.Add(new TopSellingProductDto { Product = p, TotalSold = item.TotalSold });
        }

        // Growth is zero unless the previous value is positive. Yesterday 200 and today 250 give
        // (250 − 200) / 200 × 100 = 25.
        return new DashboardDto
        {
            TodayRevenue = sales,
            TodayProfit = profit,
            TodayInvoiceCount = count,
            LowStockCount = lowStockCount,
            LowStockProducts = lowStockProducts,
            TopSellingProducts = topProducts,
            TodayHourlySales = hourlySales,
            ComparisonWithYesterday = new ComparisonStatsDto
            {
                PreviousPeriodSales = prevSales,
                SalesGrowthPct = prevSales > 0 ? (double)((sales - prevSales) / prevSales * 100) : 0,
                PreviousPeriodProfit = prevProfit,
                ProfitGrowthPct = prevProfit > 0 ? (double)((profit - prevProfit) / prevProfit * 100) : 0
            }
        };
    }
}
