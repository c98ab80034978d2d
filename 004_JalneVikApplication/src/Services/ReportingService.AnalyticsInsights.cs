/*
 * Builds dashboard analytics for the half-open range utcFrom <= Date < utcTo, splitting the work
 * into one private builder per section: totals, daily trend, peak hours, payment types, products,
 * categories, salesmen, profit, discounts, food cost, waste, returns, cash drawer, customers,
 * suppliers and price points. Each public call creates one context, and every builder queries it
 * in turn. GetAnalyticsDataAsync runs the builders with no filters. GetAnalyticsBreakdownAsync
 * passes optional customer, user and machine filters to the builders that accept them, then
 * narrows the top customer and supplier lists to the filtered invoices. Most builders report
 * progress through QueryExecutionHelper.SetPhase and EmitStepMetric. GetUserSalesAnalyticsAsync
 * stands apart and reads counters stored on each user.
 */
using System.Diagnostics;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class ReportingService(IDbContextFactory<JalneVikDbContext> dbContextFactory) : IReportingService
{
    /// <summary>
    /// Reads the two credit-accrual settings in one query and wraps them in a CreditProfit.Rule. A
    /// key that is absent yields null through GetValueOrDefault. ToDictionaryAsync throws if the
    /// same key appears twice in Settings, so each key must be stored once.
    /// </summary>
    private static async Task<CreditProfit.Rule> LoadCreditProfitRuleAsync(JalneVikDbContext context)
    {
        var pairs = await context.Settings
            .AsNoTracking()
            .Where(x => x.Key == SettingsKeys.CreditAccrualProfitAccountId || x.Key == SettingsKeys.CreditAccrualProfitPercent)
            .ToDictionaryAsync(x => x.Key, x => x.Value);

        return new CreditProfit.Rule(
            pairs.GetValueOrDefault(SettingsKeys.CreditAccrualProfitAccountId),
            pairs.GetValueOrDefault(SettingsKeys.CreditAccrualProfitPercent));
    }

    /// <summary>
    /// Computes the unfiltered dashboard for the range. Headline totals count only Invoice-type
    /// rows, because includeReturns is false here.
    /// </summary>
    public async Task<AnalyticsDataDto> GetAnalyticsDataAsync(DateTime utcFrom, DateTime utcTo)
    {
        var swGlobal = Stopwatch.StartNew();

        // A DbContext does not allow concurrent operations, so every builder below is awaited
        // before the next one starts on this shared context.
        await using var context = await dbContextFactory.CreateDbContextAsync();
        var invoiceQuery = BuildInvoiceAnalyticsQuery(context, utcFrom, utcTo, includeReturns: false);

        var totalSales = Stopwatch.StartNew();
        QueryExecutionHelper.SetPhase("Totals");
        // GroupBy on a constant folds every matching invoice into one group, so all six sums and
        // both counts come back from a single query. When no invoice matches, FirstOrDefaultAsync
        // returns null and each use below falls back to zero.
        var invoiceAggregates = await invoiceQuery
            .GroupBy(_ => 1)
            .Select(g => new
            {
                TotalGross = g.Sum(x => x.GrossTotal),
                TotalNet = g.Sum(x => x.NetTotal),
                TotalCost = g.Sum(x => x.CostTotal),
                TotalReceived = g.Sum(x => x.AmountPaid),
                TotalDiscount = g.Sum(x => x.DiscountAmount),
                TotalTax = g.Sum(x => x.TaxAmount),
                InvoiceCount = g.Count(),
                CustomerCount = g.Where(x => x.CustomerId != null).Select(x => x.CustomerId).Distinct().Count()
            })
            .FirstOrDefaultAsync();

        var prices = await GetPricePointsAsync(context, utcFrom, utcTo);
        // Maps every salesman id to its IsVipRevenue flag. BuildVipSalesShareAsync reads this map
        // to mark rows as VIP.
        var vipFlags = await context.Salesmen
            .AsNoTracking()
            .Select(s => new { s.Id, s.IsVipRevenue })
            .ToDictionaryAsync(s => s.Id, s => s.IsVipRevenue);
        _ = totalSales.ElapsedMilliseconds;

        var trend = await BuildSalesTrendAsync(context, utcFrom, utcTo);
        var peakHours = await BuildPeakHoursAsync(context, utcFrom, utcTo);
        var payment = await BuildPaymentDistributionAsync(context, utcFrom, utcTo);
        var bestCategoriesByQty = await BuildBestCategoriesByQuantityAsync(context, utcFrom, utcTo);
        var vipSales = await BuildVipSalesShareAsync(context, utcFrom, utcTo, vipFlags);
        // Headline gross, discount and tax go into BuildProfitAsync as an anonymous object read
        // through dynamic, so its property names must stay TotalGross, TotalDiscount and TotalTax.
        var profit = await BuildProfitAsync(context, utcFrom, utcTo, totals: new { TotalGross = invoiceAggregates?.TotalGross ?? 0m, TotalDiscount = invoiceAggregates?.TotalDiscount ?? 0m, TotalTax = invoiceAggregates?.TotalTax ?? 0m });

        var topProducts = await BuildTopProductsAsync(context, utcFrom, utcTo);
        var discount = await BuildDiscountImpactAsync(context, utcFrom, utcTo);
        var foodCost = await BuildFoodCostAsync(context, utcFrom, utcTo);
        var wasteLoss = await BuildWasteAsync(context, utcFrom, utcTo);
        var returns = await BuildReturnsAsync(context, utcFrom, utcTo);
        var cashDrawer = await BuildCashDrawerAsync(context, utcFrom, utcTo);
        var topCustomers = await BuildTopCustomersAsync(context, utcFrom, utcTo);
        var topSuppliers = await BuildTopSuppliersAsync(context, utcFrom, utcTo);
        // Sums NetSales over every vipSales row, whatever its IsVip flag, and divides by the
        // profit net sales. For example, rows totalling 800 against a profit NetSales of 1000 give
        // 80. A zero denominator gives 0 instead of throwing.
        var vipSharePercent = profit.NetSales == 0 ? 0 : (vipSales.Sum(x => x.NetSales) / profit.NetSales) * 100m;

        swGlobal.Stop();
        return new AnalyticsDataDto(
            utcFrom,
            utcTo,
            invoiceAggregates?.TotalGross ?? 0m,
            invoiceAggregates?.TotalNet ?? 0m,
            invoiceAggregates?.TotalCost ?? 0m,
            invoiceAggregates?.TotalReceived ?? 0m,
            invoiceAggregates?.TotalDiscount ?? 0m,
            invoiceAggregates?.TotalTax ?? 0m,
            invoiceAggregates?.InvoiceCount ?? 0,
            invoiceAggregates?.CustomerCount ?? 0,
            prices,
            trend,
            peakHours,
            payment,
            topProducts,
            discount,
            foodCost,
            wasteLoss,
            returns,
            cashDrawer,
            topCustomers,
            topSuppliers,
            bestCategoriesByQty,
            vipSales,
            vipSharePercent,
            profit);
    }

    /// <summary>
    /// Same dashboard shape as GetAnalyticsDataAsync, narrowed by any mix of customer, user and
    /// machine. Null or blank filters are skipped. Its headline totals include Return-type
    /// invoices, while the section builders it calls filter on Invoice type only.
    /// </summary>
    public async Task<AnalyticsDataDto> GetAnalyticsBreakdownAsync(DateTime utcFrom, DateTime utcTo, int? customerId, int? userId, string? machine)
    {
        var swGlobal = Stopwatch.StartNew();

        await using var context = await dbContextFactory.CreateDbContextAsync();
        var invoiceQuery = BuildInvoiceAnalyticsQuery(context, utcFrom, utcTo, includeReturns: true);

        if (customerId.HasValue)
        {
            invoiceQuery = invoiceQuery.Where(x => x.CustomerId == customerId);
        }

        if (userId.HasValue)
        {
            invoiceQuery = invoiceQuery.Where(x => x.UserId == userId);
        }

        // The machine name is trimmed once, and the trimmed value is the one passed to every
        // builder below. Those builders compare it exactly, with no trimming of their own.
        if (!string.IsNullOrWhiteSpace(machine))
        {
            machine = machine.Trim();
            var normalizedMachine = machine;
            invoiceQuery = invoiceQuery.Where(x => x.Machine == normalizedMachine);
        }

        // Keeps the filtered invoice ids as an untranslated subquery. metricsQuery re-applies the
        // date and test conditions and adds an id IN (...) condition when it runs.
        var filteredInvoiceIdsQuery = invoiceQuery.Select(x => x.Id);
        var metricsQuery = context.Invoices
            .AsNoTracking()
            .Where(i => utcFrom <= i.Date && i.Date < utcTo && !i.IsTest)
            .Where(i => filteredInvoiceIdsQuery.Contains(i.Id));

        var totalSales = Stopwatch.StartNew();
        QueryExecutionHelper.SetPhase("Totals");
        // Loads one row per filtered invoice and sums it in memory. The same list also supplies
        // the invoice count and the distinct customer count for the returned DTO.
        var totals = await invoiceQuery.Select(i => new
            {
                i.GrossTotal,
                i.NetTotal,
                i.CostTotal,
                i.AmountPaid,
                i.DiscountAmount,
                i.TaxAmount,
                i.CustomerId
            })
            .ToListAsync();

        _ = totalSales.ElapsedMilliseconds;

        var prices = await GetPricePointsAsync(context, utcFrom, utcTo);
        var vipFlags = await context.Salesmen
            .AsNoTracking()
            .Select(s => new { s.Id, s.IsVipRevenue })
            .ToDictionaryAsync(s => s.Id, s => s.IsVipRevenue);

        var trend = await BuildSalesTrendAsync(context, utcFrom, utcTo, customerId, userId, machine);
        var peakHours = await BuildPeakHoursAsync(context, utcFrom, utcTo, customerId, userId, machine);
        var payment = await BuildPaymentDistributionAsync(context, utcFrom, utcTo, customerId, userId, machine);

        var bestCategoriesByQty = await BuildBestCategoriesByQuantityAsync(context, utcFrom, utcTo, customerId, userId, machine);
        var vipSales = await BuildVipSalesShareAsync(context, utcFrom, utcTo, vipFlags, customerId, userId, machine);
        var profit = await BuildProfitAsync(context, utcFrom, utcTo, customerId, userId, machine,
            totals: new
            {
                TotalGross = totals.Sum(x => x.GrossTotal),
                TotalDiscount = totals.Sum(x => x.DiscountAmount),
                TotalTax = totals.Sum(x => x.TaxAmount)
            });

        var topProducts = await BuildTopProductsAsync(context, utcFrom, utcTo, customerId, userId, machine);
        var discount = await BuildDiscountImpactAsync(context, utcFrom, utcTo, customerId, userId, machine);
        var foodCost = await BuildFoodCostAsync(context, utcFrom, utcTo, customerId, userId, machine);
        var wasteLoss = await BuildWasteAsync(context, utcFrom, utcTo, customerId, userId, machine);

        var returns = await BuildReturnsAsync(context, utcFrom, utcTo, customerId, userId, machine);

        // Distinct non-null customer and supplier ids that appear on the filtered invoices. These
        // lists narrow the global rankings below.
        var topCustomersIds = await metricsQuery.Select(i => i.CustomerId).Where(id => id.HasValue).Distinct().ToListAsync();
        var topSuppliersIds = await metricsQuery.Select(i => i.SupplierId).Where(id => id.HasValue).Distinct().ToListAsync();

        // BuildTopCustomersAsync has no filter parameters, so the global top ten is computed first
        // and then cut down to customers present in the filtered set. The result can therefore
        // hold fewer than ten entries, or none.
        var topCustomers = await BuildTopCustomersAsync(context, utcFrom, utcTo);
        topCustomers = topCustomers.Where(c => topCustomersIds.Contains(c.CustomerId)).ToList();

        var topSuppliers = await BuildTopSuppliersAsync(context, utcFrom, utcTo);
        // Suppliers are matched by the SupplierId carried on invoices. Rows with a null supplier
        // id are dropped before the Contains check.
        topSuppliers = topSuppliers.Where(s => s.SupplierId != null && topSuppliersIds.Contains(s.SupplierId.Value)).ToList();
        var vipSharePercent = profit.NetSales == 0 ? 0 : (vipSales.Sum(x => x.NetSales) / profit.NetSales) * 100m;

        swGlobal.Stop();
        return new AnalyticsDataDto(
            utcFrom,
            utcTo,
            totals.Sum(x => x.GrossTotal),
            totals.Sum(x => x.NetTotal),
            totals.Sum(x => x.CostTotal),
            totals.Sum(x => x.AmountPaid),
            totals.Sum(x => x.DiscountAmount),
            totals.Sum(x => x.TaxAmount),
            totals.Count,
            totals.Where(x => x.CustomerId.HasValue).Select(x => x.CustomerId!.Value).Distinct().Count(),
            prices,
            trend,
            peakHours,
            payment,
            topProducts,
            discount,
            foodCost,
            wasteLoss,
            returns,
            new CashDrawerInsightsDto(0, 0, 0, 0, Array.Empty<CashDrawerGroupDto>()),
            topCustomers,
            topSuppliers,
            bestCategoriesByQty,
            vipSales,
            vipSharePercent,
            profit);
    }

    /// <summary>
    /// Ranks up to ten product categories by total quantity on Invoice-type, non-test lines in the
    /// range. Each null filter argument disables its own condition.
    /// </summary>
    private static async Task<List<TopSimpleDto>> BuildBestCategoriesByQuantityAsync(
        JalneVikDbContext context,
        DateTime utcFrom,
        DateTime utcTo,
        int? customerId = null,
        int? userId = null,
        string? machine = null)
    {
        var query = context.InvoiceItems
            .AsNoTracking()
            .Where(ii => utcFrom <= ii.Invoice.Date && ii.Invoice.Date < utcTo
                && ii.Invoice.Type == InvoiceTypes.Invoice
                && !ii.Invoice.IsTest
                && (customerId == null || ii.Invoice.CustomerId == customerId)
                && (userId == null || ii.Invoice.UserId == userId)
                && (string.IsNullOrWhiteSpace(machine) || ii.Invoice.Machine == machine))
            .AsQueryable();

        return await query
            .GroupBy(ii => ii.Product.Category != null ? ii.Product.Category.Name : "بدون فئة")
            .Select(g => new
            {
                Name = g.Key,
                Quantity = g.Sum(x => x.Quantity)
            })
            .OrderByDescending(x => x.Quantity)
            .Take(10)
            .ToListAsync()
            .ContinueWith(t => t.Result.Select(x => new TopSimpleDto(x.Name, x.Quantity)).ToList());
    }

    /// <summary>
    /// Totals NetTotal per salesman over the filtered Invoice-type rows and sorts the rows by that
    /// total, highest first. Invoices with no salesman form one row with a null id.
    /// </summary>
    private static async Task<List<VipSalesDto>> BuildVipSalesShareAsync(
        JalneVikDbContext context,
        DateTime utcFrom,
        DateTime utcTo,
        Dictionary<int, bool> vipFlags,
        int? customerId = null,
        int? userId = null,
        string? machine = null)
    {
        var query = context.Invoices
            .AsNoTracking()
            .Where(i => utcFrom <= i.Date && i.Date < utcTo && i.Type == InvoiceTypes.Invoice && !i.IsTest)
            .Where(i => customerId == null || i.CustomerId == customerId)
            .Where(i => userId == null || i.UserId == userId)
            .Where(i => string.IsNullOrWhiteSpace(machine) || i.Machine == machine)
            .Select(i => new { i.SalesmanId, i.NetTotal })
            .AsQueryable();

        var grouped = await query
            .GroupBy(i => i.SalesmanId)
            .Select(g => new { SalesmanId = g.Key, NetSales = g.Sum(x => x.NetTotal) })
            .ToListAsync();

        return grouped
            .Select(x => new VipSalesDto(
                x.SalesmanId,
                x.SalesmanId == null ? "بدون مندوب" : x.SalesmanId.ToString()!,
                x.NetSales,
                x.SalesmanId.HasValue && vipFlags.TryGetValue(x.SalesmanId.Value, out var isVip) && isVip))
            .OrderByDescending(x => x.NetSales)
            .ToList();
    }

    /// <summary>
    /// Builds profit figures from invoice lines. Line NetTotal and CostTotal are split into cash
    /// and non-cash parts, and each pair goes through the credit-profit rule read from settings.
    /// When totals is null (no caller here passes null), gross falls back to the sum of line
    /// NetTotal, and discount and tax fall back to zero.
    /// </summary>
    private static async Task<ProfitInsightsDto> BuildProfitAsync(
        JalneVikDbContext context,
        DateTime utcFrom,
        DateTime utcTo,
        int? customerId = null,
        int? userId = null,
        string? machine = null,
        dynamic? totals = null)
    {
        var settings = await LoadCreditProfitRuleAsync(context);
        var itemRows = await context.InvoiceItems
            .AsNoTracking()
            .Where(ii => utcFrom <= ii.Invoice.Date && ii.Invoice.Date < utcTo
                         && ii.Invoice.Type == InvoiceTypes.Invoice
                         && !ii.Invoice.IsTest
                         && (customerId == null || ii.Invoice.CustomerId == customerId)
                         && (userId == null || ii.Invoice.UserId == userId)
                         && (string.IsNullOrWhiteSpace(machine) || ii.Invoice.Machine == machine))
            .Select(ii => new InvoiceItemProjection(ii.Invoice.PaymentType, ii.NetTotal, ii.CostTotal))
            .ToListAsync();

        // Every payment type other than Cash falls into the credit buckets, so adding a new
        // payment type moves its sales to the credit side.
        var cashGross = itemRows.Where(r => r.PaymentType == PaymentType.Cash).Sum(r => r.NetTotal);
        var cashCost = itemRows.Where(r => r.PaymentType == PaymentType.Cash).Sum(r => r.CostTotal);
        var creditGross = itemRows.Where(r => r.PaymentType != PaymentType.Cash).Sum(r => r.NetTotal);
        var creditCost = itemRows.Where(r => r.PaymentType != PaymentType.Cash).Sum(r => r.CostTotal);

        // The rule is resolved and checked before either ApplyProfitToCreditSales call, so neither
        // call runs on a rule that has not been validated.
        ResolveAndValidateCreditRule(settings);

        var netSales = CreditProfit.ApplyProfitToCreditSales(cashGross, creditGross, settings);
        // Costs go through the same rule as sales, so grossProfit below compares two figures
        // adjusted the same way.
        var netCogs = CreditProfit.ApplyProfitToCreditSales(cashCost, creditCost, settings);
        var grossProfit = netSales - netCogs;

        // The dynamic properties are cast to decimal, and the cast fails at run time if the caller
        // supplies a value that cannot convert.
        var totalGross = totals is null ? itemRows.Sum(x => x.NetTotal) : (decimal)totals.TotalGross;
        var totalDiscount = totals is null ? 0m : (decimal)totals.TotalDiscount;
        var totalTax = totals is null ? 0m : (decimal)totals.TotalTax;

        return new ProfitInsightsDto(totalGross, totalDiscount, totalTax, netSales, netCogs, grossProfit);
    }

    private static void ResolveAndValidateCreditRule(CreditProfit.Rule settings)
    {
        var resolved = CreditProfit.Resolve(settings);
        CreditProfit.ValidateAccrualRule(resolved.Mode, resolved.AccountCode, resolved.Percent);
    }

    private record VipInvoiceProjection(int? SalesmanId, decimal NetTotal);
    /// <summary>
    /// Row shape for BuildProfitAsync: the invoice payment type plus the line net and cost, enough
    /// to split sales by payment type in memory.
    /// </summary>
    private record InvoiceItemProjection(PaymentType PaymentType, decimal NetTotal, decimal CostTotal);
    /// <summary>
    /// One invoice line for BuildDiscountImpactAsync. Gross minus net is the discount on that line.
    /// </summary>
    private record DiscountRow(decimal GrossTotal, decimal NetTotal, decimal Quantity);

    /// <summary>
    /// Lists every available user with the invoice count and amount stored on the user record,
    /// sorted by InvoiceAmount, highest first. No date range applies here.
    /// </summary>
    public async Task<IReadOnlyList<UserSalesAnalyticsDto>> GetUserSalesAnalyticsAsync()
    {
        await using var context = await dbContextFactory.CreateDbContextAsync();
        var rows = await context.Users
            .AsNoTracking()
            .Where(u => u.IsAvailable)
            .Select(user => new
            {
                user.Id,
                user.FirstName,
                user.LastName,
                user.Username,
                user.Phone,
                user.Salary,
                user.OvertimeHourRate,
                user.DelayHourRate,
                user.InvoicesCount,
                user.InvoicesAmount,
                user.ReturnsAmount
            })
            .ToListAsync();

        return rows
            .Select(row => new UserSalesAnalyticsDto(
                row.Id,
                $"{row.FirstName} {row.LastName}".Trim(),
                row.Username,
                row.Phone,
                row.Salary,
                row.OvertimeHourRate,
                row.DelayHourRate,
                row.InvoicesCount,
                row.InvoicesAmount))
            .OrderByDescending(x => x.InvoiceAmount)
            .ToArray();
    }

    /// <summary>
    /// Builds one row per calendar day for the filtered Invoice-type rows, ordered by day. Sums and
    /// counts come from rows held in memory. Distinct customers per day come from a second query.
    /// </summary>
    private static async Task<List<SalesByDateDto>> BuildSalesTrendAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo, int? customerId = null, int? userId = null, string? machine = null)
    {
        var swStep = Stopwatch.StartNew();

        var baseQuery = context.Invoices
            .AsNoTracking()
            .Where(i => utcFrom <= i.Date && i.Date < utcTo && i.Type == InvoiceTypes.Invoice && !i.IsTest)
            .Where(i => customerId == null || i.CustomerId == customerId)
            .Where(i => userId == null || i.UserId == userId)
            .Where(i => string.IsNullOrWhiteSpace(machine) || i.Machine == machine);

        QueryExecutionHelper.SetPhase("Trend");
        var baseList = await baseQuery
            .Select(i => new
            {
                i.Date,
                i.NetTotal,
                i.CostTotal,
                i.DiscountAmount,
                i.TaxAmount,
                i.CustomerId
            })
            .ToListAsync();

        // Grouping on Date.Date drops the time of day, so an invoice dated 23:59 and one dated
        // 00:01 land on different days. There is no time-zone conversion.
        var byDay = baseList
            .GroupBy(i => i.Date.Date)
            .Select(g => new
            {
                g.Key,
                InvoiceCount = g.Count(),
                TotalSales = g.Sum(x => x.NetTotal),
                CostSales = g.Sum(x => x.CostTotal),
                GrossProfit = g.Sum(x => x.NetTotal - x.CostTotal),
                DiscountAmount = g.Sum(x => x.DiscountAmount),
                TaxAmount = g.Sum(x => x.TaxAmount)
            })
            .OrderBy(x => x.Key)
            .ToList();

        // تجنب تكرار العملاء حسب اليوم باستخدام بيانات الخطوة السابقة
        var distinctPairs = await baseQuery
            .Where(i => i.CustomerId != null)
            .Select(i => new { Day = i.Date.Date, i.CustomerId })
            .Distinct()
            .ToListAsync();

        var distinctCountByDay = distinctPairs
            .GroupBy(i => i.Day)
            .ToDictionary(g => g.Key, g => g.Count());

        // A day with invoices but no customer-linked invoice finds no entry in distinctCountByDay
        // and reports 0 customers.
        var result = byDay
            .Select(x => new SalesByDateDto(
                x.Key,
                x.InvoiceCount,
                x.TotalSales,
                x.CostSales,
                x.GrossProfit,
                x.DiscountAmount,
                x.TaxAmount,
                distinctCountByDay.TryGetValue(x.Key, out var customerCount) ? customerCount : 0))
            .ToList();

        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "Trend",
            swStep.ElapsedMilliseconds,
            0,
            result.Count,
            false,
            new { from = utcFrom, to = utcTo, step = "trend-group-aggregate-distinct" }));

        return result;
    }

    /// <summary>
    /// Returns exactly 24 buckets, hours 0 through 23, each with an invoice count and net total.
    /// Hours with no sales stay at zero.
    /// </summary>
    private static async Task<List<HourBucketDto>> BuildPeakHoursAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo, int? customerId = null, int? userId = null, string? machine = null)
    {
        var swStep = Stopwatch.StartNew();

        var hourly = new Dictionary<int, (int Count, decimal Sales)>();
        // Filling every hour first keeps the result length fixed at 24, even when the query
        // returns only the hours that had sales.
        for (var h = 0; h < 24; h++)
        {
            hourly[h] = (0, 0m);
        }

        var rows = await context.Invoices.AsNoTracking()
            .Where(i => utcFrom <= i.Date && i.Date < utcTo && i.Type == InvoiceTypes.Invoice && !i.IsTest)
            .Where(i => customerId == null || i.CustomerId == customerId)
            .Where(i => userId == null || i.UserId == userId)
            .Where(i => string.IsNullOrWhiteSpace(machine) || i.Machine == machine)
            .GroupBy(i => i.Date.Hour)
            .Select(g => new
            {
                Hour = g.Key,
                InvoiceCount = g.Count(),
                TotalSales = g.Sum(x => x.NetTotal)
            })
            .ToListAsync();

        foreach (var row in rows)
        {
            // Only keys from 0 to 23 exist in the map, so the guard ignores any hour outside that
            // set.
            if (hourly.ContainsKey(row.Hour))
            {
                hourly[row.Hour] = (row.InvoiceCount, row.TotalSales);
            }
        }

        var result = hourly.OrderBy(kvp => kvp.Key)
            .Select(kvp => new HourBucketDto(kvp.Key, kvp.Value.Count, kvp.Value.Sales))
            .ToList();

        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "PeakHours",
            swStep.ElapsedMilliseconds,
            0,
            result.Count,
            false,
            new { from = utcFrom, to = utcTo, step = "peak-hours-groupby-hour" }));

        return result;
    }

    /// <summary>
    /// Counts invoices and totals NetTotal per payment type. Unlike the other builders, it adds
    /// each filter as its own Where only when that filter is set.
    /// </summary>
    private static async Task<List<PaymentDistributionDto>> BuildPaymentDistributionAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo, int? customerId = null, int? userId = null, string? machine = null)
    {
        var swStep = Stopwatch.StartNew();

        var baseQuery = context.Invoices
            .AsNoTracking()
            .Where(i => utcFrom <= i.Date && i.Date < utcTo && i.Type == InvoiceTypes.Invoice && !i.IsTest);
        QueryExecutionHelper.SetPhase("PaymentDistribution");
        if (customerId != null)
        {
            baseQuery = baseQuery.Where(i => i.CustomerId == customerId);
        }

        if (userId != null)
        {
            baseQuery = baseQuery.Where(i => i.UserId == userId);
        }

        if (!string.IsNullOrWhiteSpace(machine))
        {
            baseQuery = baseQuery.Where(i => i.Machine == machine);
        }

        var rows = await baseQuery
            .GroupBy(i => i.PaymentType)
            .Select(g => new
            {
                PaymentType = g.Key,
                InvoiceCount = g.Count(),
                TotalSales = g.Sum(x => x.NetTotal)
            })
            .ToListAsync();

        // Only payment types that occur in the range appear in the result. Types with no sales are
        // left out, not returned as zero rows.
        var result = rows.Select(x => new PaymentDistributionDto(x.PaymentType, x.InvoiceCount, x.TotalSales)).ToList();

        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "PaymentDistribution",
            swStep.ElapsedMilliseconds,
            0,
            result.Count,
            false,
            new { from = utcFrom, to = utcTo, step = "payment-distribution-groupby" }));

        return result;
    }

    /// <summary>
    /// Ranks up to 25 products by quantity sold, using sales total as the tie-break. The date
    /// filter uses the line's own Date, while type, test and the other filters use the parent
    /// invoice.
    /// </summary>
    private static async Task<List<TopProductDto>> BuildTopProductsAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo, int? customerId = null, int? userId = null, string? machine = null)
    {
        var swStep = Stopwatch.StartNew();

        QueryExecutionHelper.SetPhase("TopProducts");
        var query = context.InvoiceItems
            .AsNoTracking()
            .Where(ii => utcFrom <= ii.Date && ii.Date < utcTo)
            .Where(ii => ii.Invoice.Type == InvoiceTypes.Invoice && !ii.Invoice.IsTest)
            .Where(ii => customerId == null || ii.Invoice.CustomerId == customerId)
            .Where(ii => userId == null || ii.Invoice.UserId == userId)
            .Where(ii => string.IsNullOrWhiteSpace(machine) || ii.Invoice.Machine == machine);

        var rows = await query
            .GroupBy(ii => new { ii.ProductId, ii.Product.Name })
            .Select(g => new
            {
                g.Key.ProductId,
                g.Key.Name,
                QuantitySold = g.Sum(x => x.Quantity),
                TotalSales = g.Sum(x => x.NetTotal),
                DiscountAmount = g.Sum(x => x.DiscountAmount),
                TaxAmount = g.Sum(x => x.TaxAmount)
            })
            .OrderByDescending(x => x.QuantitySold)
            .ThenByDescending(x => x.TotalSales)
            .Take(25)
            .ToListAsync();
        var aggregated = rows
            .Select(x => new TopProductDto(x.ProductId, x.Name, x.QuantitySold, x.TotalSales, x.DiscountAmount, x.TaxAmount))
            .ToList();

        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "TopProducts",
            swStep.ElapsedMilliseconds,
            0,
            aggregated.Count,
            false,
            new { from = utcFrom, to = utcTo, step = "topproducts-groupby-take25" }));

        return aggregated;
    }

    /// <summary>
    /// Measures discounting on invoice lines, using GrossTotal minus NetTotal as the discount of
    /// each line. The second and third DTO amounts are always zero.
    /// </summary>
    private static async Task<DiscountImpactDto> BuildDiscountImpactAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo, int? customerId = null, int? userId = null, string? machine = null)
    {
        var swStep = Stopwatch.StartNew();

        QueryExecutionHelper.SetPhase("Discount");
        var rows = await context.InvoiceItems.AsNoTracking()
            .Where(ii => utcFrom <= ii.Date && ii.Date < utcTo)
            .Where(ii => ii.Invoice.Type == InvoiceTypes.Invoice && !ii.Invoice.IsTest)
            .Where(ii => customerId == null || ii.Invoice.CustomerId == customerId)
            .Where(ii => userId == null || ii.Invoice.UserId == userId)
            .Where(ii => string.IsNullOrWhiteSpace(machine) || ii.Invoice.Machine == machine)
            .Select(ii => new DiscountRow(
                ii.GrossTotal,
                ii.NetTotal,
                ii.Quantity))
            .ToListAsync();

        // Lines where net exceeds gross add zero rather than a negative amount. For example, a
        // line with gross 100, net 90 and quantity 3 adds 10 to invoiced and 3 to discounted. A
        // line with gross 50, net 50 and quantity 2 adds only to total, giving 5 total, 3
        // discounted and 2 not discounted.
        var invoiced = rows.Sum(x => Math.Max(0, x.GrossTotal - x.NetTotal));
        var discounted = rows.Where(x => x.GrossTotal - x.NetTotal > 0).Sum(x => x.Quantity);
        var total = rows.Sum(x => x.Quantity);

        var result = new DiscountImpactDto(invoiced, 0m, 0m, discounted, Math.Max(0, total - discounted), total);

        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "Discount",
            swStep.ElapsedMilliseconds,
            0,
            1,
            true,
            new { from = utcFrom, to = utcTo, step = "discount-rows-sum", note = "custom discount-amount fields removed" }));

        return result;
    }

    /// <summary>
    /// Reduces the filtered Invoice-type lines to one cost sum and one net sum. The last
    /// FoodCostDto value is always zero.
    /// </summary>
    private static async Task<FoodCostDto> BuildFoodCostAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo, int? customerId = null, int? userId = null, string? machine = null)
    {
        var swStep = Stopwatch.StartNew();

        QueryExecutionHelper.SetPhase("FoodCost");
        var totals = await context.InvoiceItems.AsNoTracking()
            .Where(ii => utcFrom <= ii.Date && ii.Date < utcTo)
            .Where(ii => ii.Invoice.Type == InvoiceTypes.Invoice && !ii.Invoice.IsTest)
            .Where(ii => customerId == null || ii.Invoice.CustomerId == customerId)
            .Where(ii => userId == null || ii.Invoice.UserId == userId)
            .Where(ii => string.IsNullOrWhiteSpace(machine) || ii.Invoice.Machine == machine)
            .GroupBy(_ => 1)
            .Select(g => new
            {
                CostTotal = g.Sum(x => x.CostTotal),
                NetTotal = g.Sum(x => x.NetTotal)
            })
            .FirstOrDefaultAsync();

        var costTotal = totals?.CostTotal ?? 0m;
        var netSales = totals?.NetTotal ?? 0m;
        var grossProfit = netSales - costTotal;
        // The food-cost percent is cost over net sales times 100. For example, cost 300 on net
        // 1200 gives 25. Zero net sales give 0 instead of dividing by zero.
        var foodCostPercent = netSales == 0 ? 0 : (costTotal / netSales) * 100m;

        var result = new FoodCostDto(costTotal, foodCostPercent, grossProfit, 0);

        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "FoodCost",
            swStep.ElapsedMilliseconds,
            0,
            1,
            false,
            new { from = utcFrom, to = utcTo, step = "foodcost-groupby-global-sum" }));

        return result;
    }

    /// <summary>
    /// Reports the outgoing stock quantity in the range, plus a loss value equal to the quantity
    /// taken out of the default adjustment warehouse and account, priced at an average unit cost.
    /// The customer, user and machine filters reach stock rows through their linked invoice.
    /// </summary>
    private static async Task<WasteLossDto> BuildWasteAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo, int? customerId = null, int? userId = null, string? machine = null)
    {
        var stepStopwatch = Stopwatch.StartNew();

        var stockTxQuery = context.Set<StockTransaction>().AsNoTracking()
            .Where(s => utcFrom <= s.Date && s.Date < utcTo)
            .Where(s => customerId == null || s.Invoice!.CustomerId == customerId)
            .Where(s => userId == null || s.Invoice!.UserId == userId)
            .Where(s => string.IsNullOrWhiteSpace(machine) || s.Invoice!.Machine == machine);

        QueryExecutionHelper.SetPhase("WasteFromInvoices");

        // Only positive QtyOut counts. The nullable cast makes an empty set sum to null, which
        // then becomes 0 instead of failing.
        var qtyConsumedFromInvoices = await stockTxQuery
            .Where(s => s.QtyOut > 0m)
            .SumAsync(s => (decimal?)s.QtyOut) ?? 0m;

        QueryExecutionHelper.SetPhase("WasteAdjustments");
        // Finds the warehouse and account whose outflows count as adjustments. A zero for either
        // one means no default was found.
        var (adjustmentWarehouseId, adjustmentAccountId) = await ResolveWasteDefaultsAsync(context);

        // The adjustment query repeats the outflow query with the warehouse and account added as
        // conditions, so adjustmentQty is always part of qtyConsumedFromInvoices.
        var adjustmentQty = adjustmentWarehouseId <= 0 || adjustmentAccountId <= 0
            ? 0m
            : await stockTxQuery
                .Where(s => s.QtyOut > 0m
                            && s.WarehouseId == adjustmentWarehouseId
                            && s.AccountId == adjustmentAccountId)
                .SumAsync(s => (decimal?)s.QtyOut) ?? 0m;

        decimal averageCost;
        if (qtyConsumedFromInvoices > 0m)
        {
            QueryExecutionHelper.SetPhase("WasteAvgCost");
            // This is a weighted average, the sum of QtyOut times UnitCost divided by the
            // quantity. For example, 2 units at 10 and 3 at 20 give 80 / 5 = 16. The division
            // binds before ??, so a null sum becomes 0. Math.Max makes any quantity below 1 divide
            // by 1.
            averageCost = await stockTxQuery
                       .Where(s => s.QtyOut > 0m)
                       .SumAsync(s => (decimal?)(s.QtyOut * s.UnitCost)) / Math.Max(qtyConsumedFromInvoices, 1) ?? 0m;
        }
        else
        {
            QueryExecutionHelper.SetPhase("WasteAvgCostFallback");
            // With no outflow in range, the price falls back to the UnitCost of the latest outflow
            // that has a positive cost. This lookup ignores the date range and all filters, and
            // yields 0 when no such row exists.
            averageCost = await context.Set<StockTransaction>().AsNoTracking()
                .Where(s => s.QtyOut > 0m && s.UnitCost > 0m)
                .OrderByDescending(s => s.Date)
                .Select(s => s.UnitCost)
                .FirstOrDefaultAsync();
        }

        var result = new WasteLossDto(qtyConsumedFromInvoices, averageCost * adjustmentQty);
        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "Waste", stepStopwatch.ElapsedMilliseconds, 0, 1, false,
            new { from = utcFrom, to = utcTo, invoiceQty = qtyConsumedFromInvoices, adjustmentQty, adjustmentWarehouseId, adjustmentAccountId }));
        // Puts the phase back to General, so later queries are not logged under a waste phase.
        QueryExecutionHelper.SetPhase("General");

        return result;
    }

    /// <summary>
    /// Picks the default warehouse and account for waste adjustments. Either value is 0 when
    /// nothing qualifies.
    /// </summary>
    private static async Task<(int WarehouseId, int AccountId)> ResolveWasteDefaultsAsync(JalneVikDbContext context)
    {
        var settings = await context.Settings.AsNoTracking()
            .Where(x => x.Key == SettingsKeys.DefaultWarehouseId)
            .Select(x => x.Value)
            .FirstOrDefaultAsync();

        // A missing, non-numeric or non-positive setting falls through to the lowest-id candidate
        // warehouse below.
        var settingWarehouseId = int.TryParse(settings, out var parsedWarehouseId) ? parsedWarehouseId : 0;

        // Candidate warehouses are those that are available, not frozen, and carry a non-zero
        // BranchId.
        var warehouseIds = await context.Warehouses
            .AsNoTracking()
            .Where(w => w.IsAvailable && !w.IsFrozen && w.BranchId != 0)
            .Select(w => new { w.Id, w.BranchId })
            .ToListAsync();

        var candidateWarehouseIds = warehouseIds.Select(w => w.Id).ToList();
        var warehouseId = settingWarehouseId > 0
            ? settingWarehouseId
            : candidateWarehouseIds.OrderBy(id => id).FirstOrDefault();

        // The branch is looked up only among candidates. If the configured warehouse is not a
        // candidate, the branch stays null and no branch filter is applied to accounts.
        var warehouseBranchId = warehouseIds
            .Where(w => w.Id == warehouseId)
            .Select(w => (int?)w.BranchId)
            .FirstOrDefault();

        // Accounts must be available, not frozen and debit-normal. They are limited to the
        // warehouse's branch when that branch is known and positive.
        var accountQuery = context.Accounts.AsNoTracking()
            .Where(a => a.IsAvailable && !a.IsFrozen)
            .Where(a => a.NormalBalanceType == NormalBalanceType.Debit);

        if (warehouseBranchId is > 0)
        {
            accountQuery = accountQuery.Where(a => a.BranchId == warehouseBranchId.Value);
        }

        // Main accounts sort first because true orders after false in descending order. The lowest
        // Id breaks ties, and the result is 0 when no account qualifies.
        var accountId = await accountQuery
            .OrderByDescending(a => a.IsMain)
            .ThenBy(a => a.Id)
            .Select(a => a.Id)
            .FirstOrDefaultAsync();

        return (warehouseId, accountId);
    }

    /// <summary>
    /// Summarises InvoiceReturns records in the range: the return count, gross, discount and tax
    /// sums, and the number of distinct customers. Returns without a customer count toward
    /// everything except the customer figure.
    /// </summary>
    private static async Task<ReturnsInsightsDto> BuildReturnsAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo, int? customerId = null, int? userId = null, string? machine = null)
    {
        var returns = await context.InvoiceReturns.AsNoTracking()
            .Where(r => utcFrom <= r.Date && r.Date < utcTo)
            .Where(r => customerId == null || r.CustomerId == customerId)
            .Where(r => userId == null || r.UserId == userId)
            .Where(r => string.IsNullOrWhiteSpace(machine) || r.Machine == machine)
            .Select(r => new { r.GrossTotal, r.DiscountAmount, r.TaxAmount, r.CustomerId })
            .ToListAsync();

        return new ReturnsInsightsDto(
            returns.Count,
            returns.Sum(x => x.GrossTotal),
            returns.Sum(x => x.DiscountAmount),
            returns.Sum(x => x.TaxAmount),
            returns.Where(x => x.CustomerId.HasValue).Select(x => x.CustomerId!.Value).Distinct().Count());
    }

    /// <summary>
    /// Totals cash-drawer transactions in the range, grouped by Type and ordered by TypeName. This
    /// builder takes no customer, user or machine filters.
    /// </summary>
    private static async Task<CashDrawerInsightsDto> BuildCashDrawerAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo)
    {
        var rows = await context.CashDrawerTransactions.AsNoTracking()
            .Where(t => utcFrom <= t.Date && t.Date < utcTo)
            .Select(t => new { t.Type, t.Amount })
            .ToListAsync();

        var groups = rows.GroupBy(x => x.Type)
            .Select(g => new CashDrawerGroupDto(g.Key, g.Count(), g.Sum(x => x.Amount)))
            .OrderBy(x => x.TypeName)
            .ToList();

        // Positive amounts count as deposits and negative ones as withdrawals, reported as
        // positive values. For example, +100, -40 and -10 give deposits 100 and withdrawals 50.
        // Zero-amount rows count only in the transaction total.
        decimal deposits = rows.Where(r => r.Amount > 0).Sum(r => r.Amount);
        decimal withdrawals = rows.Where(r => r.Amount < 0).Sum(r => Math.Abs(r.Amount));

        var result = new CashDrawerInsightsDto(deposits, withdrawals, 0, rows.Count, groups);

        return result;
    }

    /// <summary>
    /// Ranks up to ten customers by summed NetTotal on Invoice-type, non-test invoices that have a
    /// customer. Rows are grouped in memory after one projection query.
    /// </summary>
    private static async Task<List<TopCustomerDto>> BuildTopCustomersAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo)
    {
        var swStep = Stopwatch.StartNew();

        var grouped = await context.Invoices.AsNoTracking()
            .Where(i => utcFrom <= i.Date && i.Date < utcTo && i.Type == InvoiceTypes.Invoice && !i.IsTest && i.CustomerId != null)
            .Select(i => new
            {
                i.CustomerId,
                i.Customer!.FirstName,
                i.Customer.LastName,
                i.NetTotal
            })
            .ToListAsync();

        var result = grouped
            .GroupBy(x => new { x.CustomerId, x.FirstName, x.LastName })
            .Select(g => new TopCustomerDto(
                g.Key.CustomerId!.Value,
                $"{g.Key.FirstName} {g.Key.LastName}",
                g.Sum(x => x.NetTotal)))
            .OrderByDescending(x => x.TotalSales)
            .Take(10)
            .ToList();

        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "TopCustomers",
            swStep.ElapsedMilliseconds,
            0,
            result.Count,
            false,
            new { from = utcFrom, to = utcTo, step = "topcustomers-groupby-project-take10" }));

        return result;
    }

    /// <summary>
    /// Ranks up to ten suppliers by summed purchase-order NetTotal in the range. No type or test
    /// condition applies to purchase orders.
    /// </summary>
    private static async Task<List<TopSupplierDto>> BuildTopSuppliersAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo)
    {
        var swStep = Stopwatch.StartNew();

        var grouped = await context.PurchaseOrders.AsNoTracking()
            .Where(p => utcFrom <= p.Date && p.Date < utcTo)
            .Select(p => new
            {
                p.SupplierId,
                p.Supplier!.Name,
                p.NetTotal
            })
            .ToListAsync();

        var result = grouped
            .GroupBy(x => new { x.SupplierId, x.Name })
            .Select(g => new TopSupplierDto(g.Key.SupplierId, g.Key.Name, g.Sum(x => x.NetTotal)))
            .OrderByDescending(x => x.TotalPurchases)
            .Take(10)
            .ToList();

        QueryExecutionHelper.EmitStepMetric(new AnalyticsStepMetricDto(
            "TopSuppliers",
            swStep.ElapsedMilliseconds,
            0,
            result.Count,
            false,
            new { from = utcFrom, to = utcTo, step = "topsuppliers-groupby-project-take10" }));

        return result;
    }

    /// <summary>
    /// Base invoice query shared by the two public methods: the date range, test invoices excluded,
    /// and either Invoice-type rows alone or Invoice and Return types together.
    /// </summary>
    private static IQueryable<Invoice> BuildInvoiceAnalyticsQuery(
        JalneVikDbContext context,
        DateTime utcFrom,
        DateTime utcTo,
        bool includeReturns)
    {
        var query = context.Invoices
            .AsNoTracking()
            .Where(i => utcFrom <= i.Date && i.Date < utcTo && !i.IsTest);

        return includeReturns
            ? query.Where(i => i.Type == InvoiceTypes.Invoice || i.Type == InvoiceTypes.Return)
            : query.Where(i => i.Type == InvoiceTypes.Invoice);
    }

    /// <summary>
    /// Averages UnitPrice per PriceType over every invoice line in the range, with no type or test
    /// filter. It always returns two entries, Income then Retail, and a type with no lines gets 0.
    /// </summary>
    private static async Task<List<PricePointDto>> GetPricePointsAsync(JalneVikDbContext context, DateTime utcFrom, DateTime utcTo)
    {
        // fallback من سجلات أسعار الفواتير الحقيقية لتفادي ظهور قيم صفرية بلا سبب
        var priceFromInvoices = await context.InvoiceItems
            .AsNoTracking()
            .Where(x => utcFrom <= x.Invoice.Date && x.Invoice.Date < utcTo)
            .GroupBy(x => x.PriceType)
            .Select(g => new { PriceType = g.Key, AvgUnitPrice = g.Average(x => x.UnitPrice) })
            .ToDictionaryAsync(x => x.PriceType, x => x.AvgUnitPrice);

        return [
            new(PriceType.Income, priceFromInvoices.TryGetValue(PriceType.Income, out var wholesale) ? wholesale : 0m),
            new(PriceType.Retail, priceFromInvoices.TryGetValue(PriceType.Retail, out var retail) ? retail : 0m)
        ];
    }
}
