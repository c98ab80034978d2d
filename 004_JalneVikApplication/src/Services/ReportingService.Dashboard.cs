/*
 * Gathers today's dashboard figures from the database in one pass, using a single context for
 * every query. It sums revenue and cost of goods for today's and yesterday's posted invoices, then
 * adds profit adjustments from sold-item rows and period rows. It merges returns with expense and
 * refund cash movements into hourly figures, lists low-stock products, and ranks the five
 * best-selling items over a trailing window. Yesterday's totals feed the growth percentages in the
 * result.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Core.Enums;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    public async Task<DashboardDto> GetDashboardStatsAsync()
    {
        // Day boundaries come from the local date, and every query uses a half-open range from one
        // day's start up to the next day's start.
        var today = DateTime.Today;
        var tomorrow = today.AddDays(1);
        var yesterday = today.AddDays(-1);
        var dateUtcStart = ReportDays.StartUtc(today);
        var tomorrowUtcStart = ReportDays.StartUtc(tomorrow);
        var yesterdayUtcStart = ReportDays.StartUtc(yesterday);
        var ninetyDaysUtcStart = ReportDays.StartUtc(today.AddDays(-30));

        // All queries share this context, which is disposed when the method returns; AsNoTracking
        // keeps the loaded entities read-only.
        using var context = await contextFactory.CreateDbContextAsync();
        var todayInvoices = await context.Invoices.AsNoTracking()
            .Where(x => x.Date >= dateUtcStart && x.Date < tomorrowUtcStart && x.Status == InvoiceStatus.Completed
                        && !x.IsDeleted)
            .Include(x => x.Items)
            .ToListAsync();

        var todayRevenue = todayInvoices.Sum(x => x.Total);
        // This is only gross profit at this point (Invoice.Profit: a charge counts only its kept
        // part); the row-based adjustments below are added to it.
        var todayProfit = todayInvoices.Sum(x => x.Profit);

        var todayInvoiceCount = todayInvoices.Count;

        var yesterdayInvoices = await context.Invoices.AsNoTracking()
            .Where(x => x.Date >= yesterdayUtcStart && x.Date < dateUtcStart
                        && x.Status == InvoiceStatus.Completed
                        && !x.IsDeleted)
            .Include(x => x.Items)
            .ToListAsync();

        var yesterdayRevenue = yesterdayInvoices.Sum(x => x.Total);
        var yesterdayProfit = yesterdayInvoices.Sum(x => x.Profit);

        // One fetch covers both days; the end is one tick before tomorrow's start, and the rows
        // are split at today's start below.
        var soldItemRows = await GetSoldItemRowsAsync(context, yesterdayUtcStart, tomorrowUtcStart.AddTicks(-1));
        todayProfit += soldItemRows.Where(x => x.Date >= dateUtcStart).Sum(x => x.ProfitEffect);
        yesterdayProfit += soldItemRows.Where(x => x.Date < dateUtcStart).Sum(x => x.ProfitEffect);

        var periodRows = await GetPeriodRowsAsync(context, yesterdayUtcStart, tomorrowUtcStart.AddTicks(-1));
        todayProfit += periodRows.Where(x => x.Date >= dateUtcStart).Sum(x => x.Profit);
        yesterdayProfit += periodRows.Where(x => x.Date < dateUtcStart).Sum(x => x.Profit);

        var todayReturns = await context.InvoiceReturns.AsNoTracking()
            .Where(x => x.ReturnDate >= dateUtcStart && x.ReturnDate < tomorrowUtcStart
                        && x.Invoice.Status != InvoiceStatus.Suspended
                        && !x.Invoice.IsDeleted && !x.IsVoided)
            .ToListAsync();

        // Expenses and refunds tied to an invoice or a return are excluded: a return's refund is
        // already counted through its return row above.
        var transactions = await context.CashDrawerTransactions.AsNoTracking()
            .Where(x => x.Date >= dateUtcStart && x.Date < tomorrowUtcStart &&
                        (x.Type == CashDrawerTransactionType.Expense || x.Type == CashDrawerTransactionType.Return) &&
                        !(x.InvoiceId != null || x.InvoiceReturnId != null))
            .ToListAsync();

        // Returns and qualifying cash movements are concatenated and grouped again by hour, so a
        // return of 20 and a refund of 5, both in hour 14, become one entry of 25.
        var returnsByHour = todayReturns
            .GroupBy(x => ReportDays.LocalHour(x.ReturnDate))
            .Select(x => new { Hour = x.Key, Amount = x.Sum(r => r.Amount) })
            .Concat(transactions
                .GroupBy(x => ReportDays.LocalHour(x.Date))
                .Select(x => new { Hour = x.Key, Amount = x.Sum(t => t.Amount) }))
            .GroupBy(x => x.Hour)
            .Select(x => new { Hour = x.Key, Amount = x.Sum(r => r.Amount) })
            .ToList();

        var hourlySales = todayInvoices
            .GroupBy(x => ReportDays.LocalHour(x.Date))
            .Select(x => new PeakHourDto
            {
                Hour = x.Key,
                TotalSales = x.Sum(i => i.Total),
                CashSales = x.Where(i => i.PaymentType == PaymentType.Cash).Sum(i => i.Total),
                DebtSales = x.Where(i => i.PaymentType == PaymentType.Debt).Sum(i => i.Total),
                ReturnSales = returnsByHour.Where(r => r.Hour == x.Key).Sum(r => r.Amount)
            })
            .OrderBy(x => x.Hour)
            .ToList();

        // Hours that have returns but no sales still get an entry, with Sales left at its default.
        foreach (var rHour in returnsByHour.Where(x => !hourlySales.Any(h => h.Hour == x.Hour)))
        {
            hourlySales.Add(new PeakHourDto { Hour = rHour.Hour, ReturnSales = rHour.Amount });
        }
        // Re-sorted because the entries appended above land after the already ordered sales hours.
        hourlySales = hourlySales.OrderBy(a => a.Hour).ToList();

        var lowStockCount = await context.Products.AsNoTracking()
            .CountAsync(x => x.IsActive && x.TrackStock && x.Quantity <= x.MinStockLevel);

        // Ordered by fewest units first, with Id breaking ties so the order stays stable.
        var lowStockProducts = await context.Products.AsNoTracking()
            .Where(x => x.IsActive && x.TrackStock && x.Quantity <= x.MinStockLevel)
            .OrderBy(x => x.Quantity)
            .ThenBy(x => x.Id)
            .ToListAsync();

        // The group key prefers the source product, then a negated service item id, then the
        // product id, so service item 7 becomes key -7.
        var topSellingQuery = FilterValidInvoiceItems(context.InvoiceItems.AsNoTracking())
            .Where(x => x.Invoice.Date >= ninetyDaysUtcStart && x.ProductId > 0 && x.Invoice.Status == InvoiceStatus.Completed && !x.Invoice.IsDeleted)
            .GroupBy(x => x.SourceProductId ?? (x.SourceServiceItemId != null ? -x.SourceServiceItemId.Value : x.ProductId))
            .Select(x => new
            {
                ProductId = x.Key,
                TotalSold = x.Sum(i => i.Quantity * i.ConversionFactor)
            })
            .OrderByDescending(x => x.TotalSold)
            .Take(5);

        var topSellingData = await topSellingQuery.ToListAsync();

        var topSellingProducts = new List<TopSellingProductDto>();
        foreach (var item in topSellingData)
        {
            Product? product;
            // A positive key is a product id, and a negative key is turned back into a service
            // item id by negation.
            if (item.ProductId > 0)
            {
                product = await context.Products.AsNoTracking()
                    .FirstOrDefaultAsync(p => p.Id == item.ProductId);
            }
            else
            {
                // Service items are projected into a Product carrying only a name and a fixed unit
                // name, so both kinds fit the same DTO.
                var serviceItem = await context.ServiceItems.AsNoTracking()
                    .Where(s => s.Id == -item.ProductId)
                    .Select(s => new Product { Name = s.Name, BaseUnitName = "خدمة" })
                    .FirstOrDefaultAsync();
                product = serviceItem;
            }

            // Keys with no matching product or service item are dropped, so fewer than five
            // entries may be returned.
            if (product != null)
            {
                topSellingProducts.Add(new TopSellingProductDto
                {
                    Product = product,
                    TotalSold = item.TotalSold
                });
            }
        }

        // Growth is zero unless yesterday's value is positive; yesterday 200 and today 250 gives
        // (250 − 200) / 200 × 100 = 25.
        return new DashboardDto
        {
            TodayRevenue = todayRevenue,
            TodayProfit = todayProfit,
            TodayInvoiceCount = todayInvoiceCount,
            LowStockCount = lowStockCount,
            LowStockProducts = lowStockProducts,
            TopSellingProducts = topSellingProducts,
            TodayHourlySales = hourlySales,
            ComparisonWithYesterday = new ComparisonStatsDto
            {
                PreviousPeriodSales = yesterdayRevenue,
                SalesGrowthPct = yesterdayRevenue > 0 ? (double)((todayRevenue - yesterdayRevenue) / yesterdayRevenue * 100) : 0,
                PreviousPeriodProfit = yesterdayProfit,
                ProfitGrowthPct = yesterdayProfit > 0 ? (double)((todayProfit - yesterdayProfit) / yesterdayProfit * 100) : 0
            }
        };
    }
}
