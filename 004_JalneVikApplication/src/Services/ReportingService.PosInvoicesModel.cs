/*
 * Builds read-only sales reports: a monthly top-products, top-customers and daily-chart set, a
 * month calendar with per-day activity counts, a filtered and paged sales list with a profit
 * summary, debt aging buckets, product and category profit, a technical summary, and a customer
 * card with its transaction history. Most methods create their own short-lived DbContext from the
 * factory, run several no-tracking queries in sequence, and finish the work in memory. Profit
 * figures depend on the credit-profit rule that ProfitRule reads from settings. That rule decides
 * how return-restore rows in CreditLedger change an invoice's profit.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Exceptions;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    /// <summary>
    /// Returns three independent result sets for the current month: top products by revenue, top
    /// customers by revenue, and one chart point per day that has sales.
    /// </summary>
    public async Task<(List<TopProductDto> Products, List<TopCustomerDto> Customers, List<SalesChartPointDto> Chart)>
        GetAsync(TopReportRange range, int? topLimit, int? categoryId = null, CancellationToken ct = default)
    {
        // Only ThisMonth is accepted. Any other range raises a DomainException carrying the error
        // key, before any database work.
        if (range != TopReportRange.ThisMonth)
            throw new DomainException("error.report.unsupported_range");

        // The window runs from midnight on the first day of the current UTC month up to this
        // instant, and both ends are compared inclusively.
        var now = DateTime.UtcNow;
        var start = new DateTime(now.Year, now.Month, 1);
        var end = now;
        // A limit from 1 to 100 is used as given; null, 0, a negative value or 101 falls back to
        // 10. For example, 50 stays 50 and 250 becomes 10.
        var limit = topLimit is >= 1 and <= 100 ? topLimit.Value : 10;

        // The three queries below are awaited one after another, because a single DbContext does
        // not run overlapping operations.
        await using var db = await context.CreateDbContextAsync(ct);
        // Groups invoice lines by product, summing quantity and LineTotal, and breaks revenue ties
        // by name. The optional category filter applies only here, not to the customer or chart
        // queries.
        var products = await db.POSInvoiceItems.AsNoTracking()
            .Where(item => item.POSInvoice.SoldAt >= start && item.POSInvoice.SoldAt <= end)
            .Where(item => !categoryId.HasValue || item.Product.CategoryId == categoryId.Value)
            .GroupBy(item => new { item.ProductId, item.Product.Name, item.Product.CategoryId, Category = item.Product.Category!.Name })
            .Select(group => new { group.Key.ProductId, group.Key.Name, group.Key.CategoryId, CategoryName = group.Key.Category,
                QuantitySold = group.Sum(item => item.Quantity), Revenue = group.Sum(item => item.LineTotal) })
            .OrderByDescending(x => x.Revenue).ThenBy(x => x.Name).Take(limit)
            .Select(x => new TopProductDto(x.ProductId, x.Name, x.CategoryId, x.CategoryName, x.QuantitySold, x.Revenue))
            .ToListAsync(ct);

        // The group key is the pair of customer id and stored customer name, so the same id saved
        // under two different names yields two rows. Count is the number of invoices in the group.
        var customers = await db.POSInvoices.AsNoTracking()
            .Where(invoice => invoice.SoldAt >= start && invoice.SoldAt <= end)
            .GroupBy(invoice => new { invoice.CustomerId, invoice.CustomerName })
            .Select(group => new { group.Key.CustomerId, group.Key.CustomerName, Count = group.Count(), Revenue = group.Sum(invoice => invoice.Total) })
            .OrderByDescending(x => x.Revenue).ThenBy(x => x.CustomerName).Take(limit)
            .Select(x => new TopCustomerDto(x.CustomerId, x.CustomerName, x.Count, x.Revenue))
            .ToListAsync(ct);

        // Groups by the calendar date of SoldAt, so a day without invoices gets no point rather
        // than a zero point.
        var chart = await db.POSInvoices.AsNoTracking()
            .Where(invoice => invoice.SoldAt >= start && invoice.SoldAt <= end)
            .GroupBy(invoice => invoice.SoldAt.Date)
            .Select(group => new { Date = group.Key, Count = group.Count(), Total = group.Sum(invoice => invoice.Total) })
            .OrderBy(x => x.Date)
            .Select(x => new SalesChartPointDto(x.Date, x.Count, x.Total))
            .ToListAsync(ct);
        // The tuple order is products, customers, chart, matching the declared return type.
        return (products, customers, chart);
    }

    /// <summary>
    /// Assembles a month view: it loads every invoice, expense, sale return and loan for the month
    /// through the readers, then counts them per day and adds week numbers and festival data.
    /// </summary>
    public async Task<Core.Calendar.CalendarDto> GetCalendarAsync(DateTime date, CancellationToken ct = default)
    {
        // start is midnight on the first day of the argument's month. The readers receive
        // start.AddMonths(1).AddDays(-1) as the end; for March that is 31 March at 00:00.
        var start = new DateTime(date.Year, date.Month, 1);
        var calendar = new Core.Calendar.Calendar(Extensions.CalendarSettingsExtensions.ToCore(settings.GetCalendar()), date);
        // Page 1 with size int.MaxValue makes each reader return every matching row in a single
        // page, so the per-day counts below see them all.
        var invoices = await invoiceReader.ListSaleInvoiceRoughEntriesAsync(start, start.AddMonths(1).AddDays(-1), null, null, null, 1, int.MaxValue);
        var expenses = await expenseReader.ListAsync(start, start.AddMonths(1).AddDays(-1), null, null, null, 1, int.MaxValue);
        var returns = await saleReturnReader.ListRoughEntriesAsync(start, start.AddMonths(1).AddDays(-1), null, 1, int.MaxValue);
        var loans = await loanReader.ListLoansAsync(start, start.AddMonths(1).AddDays(-1), null, null, null, 1, int.MaxValue);
        // The day count comes from calendar.Date's Year and Month, not from the date argument, so
        // the list length follows the Calendar object.
        var days = Enumerable.Range(1, DateTime.DaysInMonth(calendar.Date.Year, calendar.Date.Month))
            .Select(day =>
            {
                var g = calendar.Date.GregorianMonth;
                var d = new DateTime(calendar.Date.Year, g, day);
                // Activity is the total number of invoices, expenses, returns and loans whose own
                // date matches this day. The lists are rescanned for each day, so the cost grows
                // with the number of days times the number of rows.
                var activity = invoices.Items.Count(i => DateOnly.FromDateTime(i.SoldAt) == new DateOnly(calendar.Date.Year, calendar.Date.Month, day))
                             + expenses.Items.Count(e => DateOnly.FromDateTime(e.Date) == new DateOnly(calendar.Date.Year, calendar.Date.Month, day))
                             + returns.Items.Count(r => DateOnly.FromDateTime(r.ReturnDate) == new DateOnly(calendar.Date.Year, calendar.Date.Month, day))
                             + loans.Items.Count(l => DateOnly.FromDateTime(l.LoanDate) == new DateOnly(calendar.Date.Year, calendar.Date.Month, day));
                var dayOfWeek = d.DayOfWeek;
                // Maps each day to a week anchor. Monday stays put, Tuesday to Friday go back to
                // that week's Monday (Wednesday goes back two days), Saturday goes back six days
                // and Sunday goes back seven.
                var weekStart = dayOfWeek switch
                {
                    DayOfWeek.Saturday => d.AddDays(-6),
                    DayOfWeek.Sunday => d.AddDays(-7),
                    _ => d.AddDays(1 - (int)dayOfWeek)
                };
                // Weeks are counted in whole sevens from start. Example: if the 1st is a
                // Wednesday, day 1 anchors two days earlier, so floor(-2/7)+1 gives week 0. Monday
                // the 6th anchors at day 6, a gap of 5 days, so floor(5/7)+1 gives week 1.
                var week = (int)Math.Floor((weekStart - start).TotalDays / 7) + 1;
                // A null festival leaves the title and color null and sets the festival flag to
                // false.
                var f = calendar.Date.GetFestival(d);
                return new Core.Calendar.CalendarDayDto(calendar.Date.Year, calendar.Date.Month, day, f?.Title, f != null, week, f?.Color, activity);
            }).ToList();
        return new Core.Calendar.CalendarDto(calendar.Date.Year, calendar.Date.Month, calendar.Date.WeekStart, calendar.Date.ToString("MMMM yyyy"), calendar.Date.EasternMonthName, calendar.Date.EnglishMonthName, calendar.Date.DecimalMonthName, new Core.Calendar.CalendarDate(calendar.Date.Year, calendar.Date.Month, calendar.Date.Day, calendar.Date.ToString()), calendar.Today, days);
    }

    /// <summary>
    /// Returns one sorted page of invoices that match the query, together with a summary computed
    /// over every matching invoice, not just the page.
    /// </summary>
    public async Task<SalesPageDto> GetSalesAsync(SalesListQuery query, DateTime rangeStart, DateTime rangeEnd, string? search, CancellationToken ct)
    {
        await using var db = await context.CreateDbContextAsync(ct);
        var profitRule = await ProfitRule(ct);

        // Each optional filter is skipped when its value is null. The product and category filters
        // match an invoice when any one of its lines fits. The text search looks at the invoice
        // number, the customer name and the product, category, subcategory, brand, size and color
        // names of any line.
        var filtered = db.POSInvoices.AsNoTracking()
            .Where(x => x.SoldAt >= rangeStart && x.SoldAt <= rangeEnd)
            .Where(x => !query.PaymentType.HasValue || x.PaymentType == query.PaymentType.Value)
            .Where(x => !query.AccountId.HasValue || x.CustomerId == query.AccountId.Value)
            .Where(x => !query.UserId.HasValue || x.UserId == query.UserId.Value)
            .Where(x => query.ProductId == null || x.Lines.Any(line => line.Product.Id == query.ProductId.ProductId
                && (!query.ProductId.SizeId.HasValue || line.SizeId == query.ProductId.SizeId.Value)
                && (!query.ProductId.ColorId.HasValue || line.ColorId == query.ProductId.ColorId.Value)))
            .Where(x => query.CategoryId == null || x.Lines.Any(line => line.Product.Category.Id == query.CategoryId.CategoryId
                && (!query.CategoryId.SubcategoryId.HasValue || line.Product.SubcategoryId == query.CategoryId.SubcategoryId.Value)))
            .Where(x => !query.BrandId.HasValue || x.Lines.Any(line => line.Product.Brand.Id == query.BrandId.Value))
            .Where(x => search == null
                || x.Number.ToString().Contains(search)
                || (x.CustomerName != null && x.CustomerName.Contains(search))
                || x.Lines.Any(line => line.Product.Name.Contains(search)
                    || line.Product.Code!.Contains(search) || line.Product.Category.Name.Contains(search)
                    || line.Product.Category.EnglishName!.Contains(search) || line.Product.Category.Subcategory.Name.Contains(search)
                    || line.Product.Category.Subcategory.EnglishName!.Contains(search)
                    || line.Product.Brand.Name.Contains(search) || line.Product.Size!.Name.Contains(search)
                    || line.Product.Color!.Name.Contains(search)));

        // Holds the unsorted, unpaged filter. The total count, the summary sums and the profit
        // rows all reuse it, so the summary always covers the whole filtered set.
        var grossQuery = filtered;

        var ordered = ApplySalesSort(filtered, query.Sort, query.Descending);

        // The page is 1-based: Page 3 with PageSize 20 skips 40 invoices. A missing customer name
        // falls back to the walk-in name. The last argument sums quantity times cost plus service
        // fee, over lines whose product has no category only, and is kept nullable.
        var page = await ordered
            .Select(invoice => new SalesInvoiceLineDto(
                invoice.Id, invoice.CustomerName ?? accountService.ResolveWalkIn(), invoice.SoldAt,
                invoice.UserName, invoice.PaymentType,
                invoice.Lines.Sum(line => line.Quantity),
                invoice.Lines.Sum(line => line.DiscountAmount),
                invoice.Lines.Sum(line => line.LineTotal),
                0, 0,
                invoice.Lines.Where(line => line.Product.Category == null).Sum(line => (decimal?)((line.Quantity * line.Cost) + line.Product.ServiceFeeAmount))))
            .Skip((query.Page - 1) * query.PageSize).Take(query.PageSize).ToListAsync(ct);

        // The ledger-based per-row profit is loaded only under the AtSaleTime rule. Under any
        // other rule every page row gets profit zero.
        var traceable = profitRule == CreditProfit.Rule.AtSaleTime;
        var pageIds = page.Select(r => r.Id).ToList();

        // Finds page invoices that have a Consume ledger row and also an order-return Restore row
        // with the same reference id. These invoices are flagged as adjusting.
        var decreasing = await db.CreditLedger.AsNoTracking()
            .Where(row => row.Type == CreditLedgerType.Consume && row.ReferenceType == CreditReferenceType.Invoice
                && pageIds.Contains(row.ReferenceId!.Value)
                && db.CreditLedger.Any(r => r.Type == CreditLedgerType.Restore
                    && r.ReferenceType == CreditReferenceType.OrderReturn && r.ReferenceId == row.ReferenceId))
            .Select(row => row.ReferenceId!.Value).ToListAsync(ct);
        var decr = new HashSet<int>(decreasing);

        // For each page invoice, sums the ProfitEffect of its restore rows. A row without
        // ProfitEffect counts zero if its credit date is before rangeStart; otherwise it counts
        // minus its Amount. Example: effects -5 and null, with Amount 20 dated inside the range,
        // give -25.
        var profits = traceable
            ? await db.CreditLedger.AsNoTracking()
                .Where(row => row.Type == CreditLedgerType.Restore && row.ReferenceType == CreditReferenceType.OrderReturn && pageIds.Contains(row.ReferenceId!.Value))
                .GroupBy(row => row.ReferenceId!.Value)
                .Select(group => new
                {
                    InvoiceId = group.Key,
                    Profit = group.Sum(row => (decimal?)(row.ProfitEffect
                        ?? (row.CreditDate.HasValue && row.CreditDate < rangeStart ? 0 : -row.Amount))) ?? decimal.Zero
                }).ToListAsync(ct)
            : null;
        // When no profits were loaded, an empty dictionary is used so the lookup below still works
        // and every row falls back to zero.
        var profitById = profits?.ToDictionary(row => row.InvoiceId) ?? new();

        var adjusted = page.Select(line =>
        {
            var profit = profitById.TryGetValue(line.Id, out var value) ? value.Profit : decimal.Zero;
            // Only Profit and IsAdjustingInvoice are replaced on each page record; every other
            // field keeps the value from the query.
            return line with
            {
                Profit = profit,
                IsAdjustingInvoice = decr.Contains(line.Id)
            };
        }).ToList();

        // Loads one row per filtered invoice into memory: line total, gross profit (line total
        // minus quantity times cost), and the summed line totals of its return orders.
        var profitRows = await grossQuery.Select(invoice => new { invoice.Id, invoice.PaymentType, invoice.PaidAmount,
                Total = invoice.Lines.Sum(line => (decimal?)line.LineTotal) ?? 0,
                Profit = invoice.Lines.Sum(line => (decimal?)(line.LineTotal - (line.Quantity * line.Cost))) ?? 0,
                ReturnedAmount = invoice.ReturnOrders.Sum(row => (decimal?)row.Lines.Sum(line => (decimal?)line.LineTotal)) ?? 0 }).ToListAsync(ct);
        // Counts only credit invoices that still have value left after returns. It feeds the
        // positive and negative effect counts in the summary.
        var affectableRows = profitRows.Where(row => row.PaymentType == PaymentType.Credit
            && row.Total - row.ReturnedAmount > decimal.Zero).ToList();
        var profitIds = profitRows.Select(profitRow => profitRow.Id).ToList();
        var profitSince = await ProfitEffectSinceAsync(ct);
        // Under the AtCollection rule, restore rows without a credit date are dropped. Under any
        // other rule they are all kept.
        var returnRows = await db.CreditLedger.AsNoTracking().Where(row => row.Type == CreditLedgerType.Restore && row.ReferenceType == CreditReferenceType.OrderReturn
                && profitIds.Contains(row.ReferenceId!.Value)
                && (profitRule != CreditProfit.Rule.AtCollection || row.CreditDate != null))
            .Select(row => new { InvoiceId = row.ReferenceId!.Value, ReturnDate = row.CreditDate, row.Amount, row.ProfitEffect })
            .ToListAsync(ct);
        // When profitSince is set, a row dated before it, or with no date at all (the lifted
        // comparison is then false), counts minus its Amount. Any other row uses its ProfitEffect,
        // falling back to minus its Amount.
        var effectDictionary = returnRows.GroupBy(row => row.InvoiceId).ToDictionary(group => group.Key,
            group => group.Sum(row => profitSince.HasValue && !(row.ReturnDate >= profitSince.Value)
                ? -row.Amount
                : row.ProfitEffect ?? -row.Amount));
        var netRows = profitRows.Select(row =>
        {
            // An invoice with no restore rows gets an effect of zero from GetValueOrDefault.
            var profit = row.Profit + effectDictionary.GetValueOrDefault(row.Id);
            var collectedRatio = decimal.One;
            if (row.PaymentType == PaymentType.Credit)
            {
                // Example: total 100, returned 20, paid 40 gives outstanding 80 and a ratio of
                // 0.5, so a profit of 30 leaves 15 pending. Nothing outstanding counts as fully
                // collected, and the ratio is clamped to the range 0 to 1.
                var outstanding = Math.Max(decimal.Zero, row.Total - row.ReturnedAmount);
                collectedRatio = outstanding <= decimal.Zero
                    ? decimal.One
                    : Math.Clamp(row.PaidAmount / outstanding, decimal.Zero, decimal.One);
            }
            return new
            {
                row.Id,
                row.PaymentType,
                row.Total,
                Profit = profit,
                Pending = profit * (decimal.One - collectedRatio)
            };
        }).ToList();
        // Non-credit invoices keep a ratio of 1, so their pending amount is zero and only credit
        // sales reduce net below gross.
        var grossProfit = netRows.Sum(row => row.Profit);
        var pending = netRows.Sum(row => row.Pending);
        var net = grossProfit - pending;
        // The count and the three sums run as separate database queries over grossQuery. Under
        // AtCollection the two rule-dependent slots receive gross profit and pending; under any
        // other rule they receive net profit and zero.
        return new SalesPageDto(adjusted, query.Page, query.PageSize, await grossQuery.CountAsync(ct), new SalesSummaryDto(
            await grossQuery.SumAsync(invoice => (decimal?)invoice.Lines.Sum(line => (decimal?)line.LineTotal) ?? decimal.Zero, ct),
            await grossQuery.SumAsync(invoice => (decimal?)invoice.Lines.Sum(line => (decimal?)(line.Quantity * line.Cost)) ?? decimal.Zero, ct),
            grossProfit,
            affectableRows.Count(row => effectDictionary.GetValueOrDefault(row.Id) > decimal.Zero),
            affectableRows.Count(row => effectDictionary.GetValueOrDefault(row.Id) < decimal.Zero),
            net,
            pending,
            profitRule == CreditProfit.Rule.AtCollection ? grossProfit : net,
            profitRule == CreditProfit.Rule.AtCollection ? pending : decimal.Zero,
            await grossQuery.SumAsync(invoice => (decimal?)invoice.Lines.Sum(line => line.DiscountAmount) ?? decimal.Zero, ct)));
    }

    /// <summary>
    /// Ages the unpaid balances of invoice transactions as of asOf, in four buckets, and lists up
    /// to ten customers ranked by their stored total debt.
    /// </summary>
    public async Task<DebtAgingDto> GetDebtAgingAsync(DateTime asOf, CancellationToken ct = default)
    {
        var now = asOf;
        await using var db = await context.CreateDbContextAsync(ct);

        // The balance is the total minus paid, returned and loaned amounts, plus loaned amounts
        // that were paid back. Only positive balances count as open documents.
        var openDocuments = (await db.CustomerTransactions.AsNoTracking()
                .Where(txn => txn.Type == CustomerTransactionType.Invoice)
                .Select(txn => new
                {
                    txn.CustomerId,
                    txn.TransactionDate,
                    Balance = txn.Total - txn.PaidAmount - txn.ReturnedAmount - txn.LoanedAmount + txn.LoanedPaidAmount
                })
                .Where(x => x.Balance > decimal.Zero)
                .ToListAsync(ct))
            .Select(x => (CustomerId: x.CustomerId, Date: x.TransactionDate, Balance: x.Balance))
            .ToList();

        // For each customer, keeps the number of open documents and the date of the oldest one.
        var openByCustomer = openDocuments
            .GroupBy(x => x.CustomerId)
            .ToDictionary(group => group.Key, group => (Count: group.Count(), Oldest: group.Min(x => x.Date)));

        // Age is measured in whole days truncated toward zero, and dates after asOf count as 0.
        // Buckets cover ages up to 30, 31 to 60, 61 to 90, and over 90. Example: 45 days falls in
        // bucket 1; 30.9 days truncates to 30 and falls in bucket 0.
        int AgeDays(DateTime date) => Math.Max(0, (int)(now - date).TotalDays);
        static int AgeBucket(int days) => days switch { <= 30 => 0, <= 60 => 1, <= 90 => 2, _ => 3 };

        var ids = openByCustomer.Keys.ToList();
        // Only customers with at least one open document are loaded. They are ranked by the stored
        // TotalDebt, not by the summed open balances.
        var accounts = await db.Customers.AsNoTracking()
            .Where(c => ids.Contains(c.Id))
            .Select(c => new { c.Id, c.Name, c.Phone, c.TotalDebt })
            .ToListAsync(ct);

        var top = accounts
            .OrderByDescending(x => x.TotalDebt)
            .ThenBy(x => x.Name)
            .Take(10)
            .Select(account =>
            {
                // The accounts were loaded from the dictionary's keys, so the lookup succeeds for
                // each of them. The fallback values only cover a miss.
                var found = openByCustomer.TryGetValue(account.Id, out var open);
                return new TopDebtorDto
                {
                    CustomerId = account.Id,
                    Name = account.Name,
                    Phone = account.Phone,
                    Balance = account.TotalDebt,
                    OpenDocuments = found ? open.Count : 0,
                    OldestOpen = found ? open.Oldest : null,
                    OldestDays = found ? AgeDays(open.Oldest) : 0
                };
            })
            .ToList();

        // All four buckets are returned even when they are empty, and each one rescans every open
        // document.
        return new DebtAgingDto(
            new[] { 0, 1, 2, 3 }
                .Select(key => new DebtAgeBucketDto
                {
                    Bucket = key,
                    Amount = openDocuments.Where(x => AgeBucket(AgeDays(x.Date)) == key).Sum(x => x.Balance),
                    Documents = openDocuments.Count(x => AgeBucket(AgeDays(x.Date)) == key)
                })
                .ToList(),
            top);
    }

    /// <summary>
    /// Returns the top ten accessory products and the top ten categories by profit, plus every
    /// sales line with non-zero figures, for sales between start and end.
    /// </summary>
    public async Task<(List<ProductProfitDto> Products, List<CategoryProfitDto> Categories,
        List<VariantSalesLineDto> Lines)> GetProfitsAsync(DateTime start, DateTime end, CancellationToken ct = default)
    {
        await using var db = await context.CreateDbContextAsync(ct);

        // A line on an invoice that adjusts another invoice is treated as a reversal: its quantity
        // and VAT are negated, its revenue nets to zero and its profit is minus LineTotal.
        // Example: 2 units at 10 give revenue 20 and profit 20 minus twice the cost on a normal
        // invoice, and quantity -2 with revenue 0 on an adjusting one.
        var net = await (from line in db.POSInvoiceItems.AsNoTracking()
            where line.POSInvoice.SoldAt >= start && line.POSInvoice.SoldAt <= end
            let issued = line.Quantity * line.SellPrice
            let returned = line.POSInvoice.AdjustsInvoiceId != null ? line.Quantity * line.SellPrice : 0m
            select new
            {
                // A product without a category is treated as an accessory and gets the placeholder
                // category name instead of a real one.
                ProductId = line.Product.Id, line.Product.Name,
                accessory = line.Product.Category == null,
                CategoryId = line.Product.Category != null ? line.Product.Category.Id : (int?)null,
                Category = line.Product.Category != null ? line.Product.Category.Name : "__accessory__",
                qty = line.POSInvoice.AdjustsInvoiceId != null ? -line.Quantity : line.Quantity,
                revenue = issued - returned,
                profit = line.POSInvoice.AdjustsInvoiceId != null
                    ? -line.LineTotal
                    : (line.Quantity * line.SellPrice) - (line.Quantity * line.Cost),
                discount = line.DiscountAmount,
                vatRate = line.VatRateBasisPoints,
                vat = line.POSInvoice.AdjustsInvoiceId != null ? -line.VatAmount : line.VatAmount,
                line.SellPrice, line.Cost,
                SizeId = line.Size.Id, SizeName = line.Size.Name, ColorId = line.Color.Id, ColorName = line.Color.Name,
                ColorHex = line.Color.HexValue,
                BrandId = (int?)line.Product.Brand.Id, BrandName = line.Product.Brand.Name,
                QuantityMode = line.QuantityAdditionMode, AmountMode = line.AmountAdditionMode
            }).ToListAsync(ct);

        // Category lines and accessory lines are split here, so each line feeds only one of the
        // two rankings.
        var categoryLines = net.Where(line => !line.accessory).Select(line => new { line.CategoryId, line.Category, line.qty, line.revenue, line.profit }).ToList();
        var accessoryLines = net.Where(line => line.accessory).Select(line => new { line.ProductId, line.Name, line.qty, line.revenue, line.profit }).ToList();
        static decimal Reverse(decimal total, int rate) => rate is 0 or 15 ? (rate == 0 ? total : total / 1.15m) : total / (1 + rate / 10000m);
        // A line is dropped only when both its revenue and its quantity are zero. Adjusting lines
        // stay because their quantity is negative. Cost is quantity times unit cost, so it is
        // negative for reversals.
        var lines = net.Where(line => line.revenue != decimal.Zero || line.qty != decimal.Zero)
            .Select(line => new VariantSalesLineDto
            {
                ProductId = line.ProductId, ProductName = line.Name,
                CategoryId = line.CategoryId ?? 0, CategoryName = line.Category,
                BrandId = line.BrandId, BrandName = line.BrandName ?? string.Empty,
                SizeId = line.SizeId, SizeName = line.SizeName ?? string.Empty,
                ColorId = line.ColorId, ColorName = line.ColorName ?? string.Empty,
                ColorHex = line.ColorHex ?? string.Empty,
                QuantityMode = line.QuantityMode, AmountMode = line.AmountMode,
                Quantity = line.qty, Discount = line.discount,
                NetSalesExVat = line.revenue - line.vat,
                NetSales = line.revenue, Cost = line.qty * line.Cost, Vat = line.vat, Profit = line.profit
            }).ToList();

        // Accessory lines are grouped by product, and the name is taken from the group's first
        // line.
        var products = accessoryLines.GroupBy(x => x.ProductId).Select(group => new ProductProfitDto(
            group.Key, group.First().Name, null, null, group.Sum(x => x.qty), group.Sum(x => x.revenue), group.Sum(x => x.profit))).ToList();
        // The resolver turns each category id and name into a ResolvedInvoiceCategory. The local
        // CategoryId function then turns that into the DTO.
        var resolver = await accountService.GetInvoiceCategoryResolverAsync(ct);
        var categories = categoryLines.GroupBy(x => x.CategoryId).Select(group =>
            CategoryId(resolver(group.Key, group.First().Category), group.Sum(x => x.qty), group.Sum(x => x.revenue), group.Sum(x => x.profit))).ToList();
        // Profit ties are broken by name. The full line list is ordered by net sales, highest
        // first.
        return (products.OrderByDescending(x => x.Profit).ThenBy(x => x.Name).Take(10).ToList(),
            categories.OrderByDescending(x => x.Profit).ThenBy(x => x.Name).Take(10).ToList(), lines.OrderByDescending(x => x.NetSales).ThenBy(x => x.ProductName).ToList());
        // When a subcategory is resolved, its CategoryId becomes the parent id and the flag is
        // set; otherwise the category id is repeated.
        static CategoryProfitDto CategoryId(ResolvedInvoiceCategory selection, decimal quantity, decimal revenue, decimal profit)
            => new(selection.CategoryId, selection.Name, selection.Subcategory?.CategoryId ?? selection.CategoryId, selection.Subcategory != null, quantity, revenue, profit);
    }

    /// <summary>
    /// Turns the range option into a from–to window and gathers the ids of invoices with return
    /// restores dated inside it. It then hands off to the accumulated or the windowed summary
    /// builder.
    /// </summary>
    public async Task<TechnicalSummaryDto> GetTechnicalSummaryAsync(TechnicalSummaryReportRange range, DateTime? start, DateTime? end, CancellationToken ct)
    {
        var now = DateTime.UtcNow;
        // Custom ranges need both dates; if either is missing, the method throws before building
        // the window.
        if (range == TechnicalSummaryReportRange.Custom && (start == null || end == null))
            throw new DomainException("error.report.custom_range_days");

        (DateTime from, DateTime to) = range switch
        {
            TechnicalSummaryReportRange.Today => (now.Date, now.Date.AddDays(1).AddTicks(-1)),
            TechnicalSummaryReportRange.LastDays7 => (now.Date.AddDays(-6), now.Date.AddDays(1).AddTicks(-1)),
            TechnicalSummaryReportRange.LastDays30 => (now.Date.AddDays(-29), now.Date.AddDays(1).AddTicks(-1)),
            TechnicalSummaryReportRange.ThisMonth => (new DateTime(now.Year, now.Month, 1), now.Date.AddDays(1).AddTicks(-1)),
            TechnicalSummaryReportRange.Market => (new DateTime(2021, 3, 28), now.Date.AddDays(1).AddTicks(-1)),
            TechnicalSummaryReportRange.Custom => (start!.Value.Date, end!.Value.Date),
            _ => throw new DomainException("error.report.unsupported_range")
        };

        // The preset ranges end on the last tick of today. Custom takes the dates of start and end
        // at midnight, so only the first instant of the end day is inside the window. LastDays7,
        // for example, covers today and the six days before.
        await using var db = await context.CreateDbContextAsync(ct);
        var profitRule = await ProfitRule(ct);
        // Distinct invoice ids of order-return Restore rows whose credit date falls inside the
        // window.
        var inRange = await db.Set<CreditLedgerRow>().AsNoTracking().Where(row => row.Type == CreditLedgerType.Restore && row.ReferenceType == CreditReferenceType.OrderReturn
            && row.ReferenceId != null && row.CreditDate >= from && row.CreditDate <= to)
            .Select(row => row.ReferenceId!.Value).Distinct().ToListAsync(ct);
        // Market and Custom use the accumulated builder, which is told whether the range is
        // Market. Every other range uses the windowed builder.
        return range is TechnicalSummaryReportRange.Market or TechnicalSummaryReportRange.Custom
            ? await AccumulatedTechnicalSummaryAsync(db, from, to, inRange, range == TechnicalSummaryReportRange.Market, profitRule, ct)
            : await WindowedTechnicalSummaryAsync(db, from, to, inRange, profitRule, ct);
    }

    /// <summary>
    /// Returns null when the id does not exist, or when the account is neither archived nor of the
    /// Customer kind. Otherwise it builds the card with debt buckets and the full transaction list.
    /// </summary>
    public async Task<CustomerCardDto?> GetCustomerCardAsync(int id, CancellationToken ct)
    {
        await using var db = await context.CreateDbContextAsync(ct);
        var account = await db.Customers.AsNoTracking().Include(c => c.Type).FirstOrDefaultAsync(c => c.Id == id && (c.IsArchived || c.Type.Kind == CustomerTypeKind.Customer), ct);
        if (account == null) return null;
        var profitRule = await ProfitRule(ct);

        // Every transaction of the customer is loaded. Its reference ids are then split by type to
        // look up invoices, sale returns and transfers.
        var txns = await db.CustomerTransactions.AsNoTracking()
            .Where(txn => txn.CustomerId == id)
            .Select(x => new { x.Id, x.Type, x.TransactionDate, x.Description, x.Debit, x.Credit, x.Total, x.Balance, x.ReferenceId })
            .ToListAsync(ct);

        var invoiceIds = txns.Where(x => x.Type == CustomerTransactionType.Invoice).Select(x => x.ReferenceId).ToList();
        var saleReturnIds = txns.Where(x => x.Type == CustomerTransactionType.SaleReturn).Select(x => x.ReferenceId).ToList();
        var paymentIds = txns.Where(x => x.Type == CustomerTransactionType.TransferPayment).Select(x => x.ReferenceId).ToList();

        var profitByLedger = profitRule == CreditProfit.Rule.AtSaleTime;

        // Sums return-restore profit per invoice. A row without ProfitEffect counts minus its
        // Amount under AtSaleTime; under other rules it counts zero when credited before the
        // account's last transaction. Under AtCollection, rows without a credit date are excluded.
        var returnProfit = await db.CreditLedger.AsNoTracking()
            .Where(row => row.Type == CreditLedgerType.Restore
                && row.ReferenceType == CreditReferenceType.OrderReturn
                && invoiceIds.Contains(row.ReferenceId!.Value)
                && (profitRule != CreditProfit.Rule.AtCollection || row.CreditDate != null))
            .GroupBy(row => row.ReferenceId!.Value)
            .Select(group => new
            {
                InvoiceId = group.Key,
                Profit = group.Sum(row => (decimal?)(row.ProfitEffect
                    ?? (profitByLedger
                        ? -row.Amount
                        : row.CreditDate.HasValue && row.CreditDate < account.LastTransactionAt ? decimal.Zero : -row.Amount))) ?? decimal.Zero
            })
            .ToDictionaryAsync(row => row.InvoiceId, row => row.Profit, ct);

        var invoiceData = await db.POSInvoices.AsNoTracking()
            .Where(inv => invoiceIds.Contains(inv.Id))
            .Select(inv => new
            {
                inv.Id,
                inv.Number,
                Quantity = inv.Lines.Sum(line => (decimal?)line.Quantity) ?? decimal.Zero
            })
            .ToDictionaryAsync(x => x.Id, x => x, ct);

        // For each sale return, takes the AdjustsInvoiceId of the first invoice linked to it. The
        // map below stores 0 when none is found.
        var returnData = await db.SaleReturns.AsNoTracking()
            .Where(@return => saleReturnIds.Contains(@return.Id))
            .Select(@return => new
            {
                @return.Id,
                AdjustedInvoice = db.POSInvoices.Where(invoice => invoice.SaleReturnId == @return.Id).Select(invoice => invoice.AdjustsInvoiceId).FirstOrDefault(),
                @return.Number
            })
            .ToListAsync(ct);

        var returnToInvoice = returnData.ToDictionary(x => x.Id, x => x.AdjustedInvoice ?? 0);

        var transferData = await db.CashboxTransfers.AsNoTracking()
            .Where(t => paymentIds.Contains(t.Id))
            .Select(t => new { t.Id, t.Number })
            .ToDictionaryAsync(x => x.Id, x => x, ct);

        // Invoices, returns and adjustments show their debit amount, transfer and exchange
        // payments show their credit amount, and any other type shows none.
        decimal? Amount(CustomerTransactionType type, decimal debit, decimal credit)
        {
            return type switch
            {
                CustomerTransactionType.Invoice or CustomerTransactionType.SaleReturn or CustomerTransactionType.Adjustment => debit,
                CustomerTransactionType.TransferPayment or CustomerTransactionType.ExchangePayment => credit,
                _ => null
            };
        }

        // Total invoice quantity is floored and clamped at zero, so 2.7 gives 2 and -1.5 gives 0.
        // Invoices outside the loaded set give null.
        int? Quantity(CustomerTransactionType type, int? referenceId)
        {
            return type switch
            {
                CustomerTransactionType.Invoice => invoiceData.TryGetValue(referenceId!.Value, out var inv) ? Math.Max(0, (int)Math.Floor(inv.Quantity)) : null,
                _ => null
            };
        }

        // A sale return shows its own number, an arrow and the number of the invoice it adjusts,
        // for example "12→40↻". This only happens when that invoice is among this customer's
        // loaded invoices; otherwise null.
        string? ReferenceText(CustomerTransactionType type, int? referenceId)
        {
            return type switch
            {
                CustomerTransactionType.Invoice => invoiceData.TryGetValue(referenceId!.Value, out var invoice) ? invoice.Number.ToString() : null,
                CustomerTransactionType.SaleReturn => returnData.FirstOrDefault(x => x.Id == referenceId!.Value) is { } saleRow && returnToInvoice.TryGetValue(saleRow.Id, out var invoiceId) && invoiceId > 0 && invoiceData.TryGetValue(invoiceId, out var inv) ? saleRow.Number.ToString() + "→" + inv.Number + "↻" : null,
                CustomerTransactionType.TransferPayment => transferData.TryGetValue(referenceId!.Value, out var transfer) ? transfer.Number.ToString() : null,
                _ => null
            };
        }

        // An invoice shows its own return-restore profit. A sale return shows the profit of the
        // invoice it adjusts, so both rows carry the same figure. Null means there is no restore
        // row.
        decimal? TransactionProfit(CustomerTransactionType type, int? referenceId)
        {
            switch (type)
            {
                case CustomerTransactionType.Invoice:
                    return returnProfit.TryGetValue(referenceId!.Value, out var profit) ? profit : null;
                case CustomerTransactionType.SaleReturn:
                    return returnToInvoice.TryGetValue(referenceId!.Value, out var invoiceId) && returnProfit.TryGetValue(invoiceId, out var returnedProfit) ? returnedProfit : null;
                default:
                    return null;
            }
        }

        // Transactions are listed newest first, and rows with the same date are ordered by
        // descending id.
        return new CustomerCardDto(
            account.Id, account.Name, accountTypeService.Name(account), false, account.IsArchived, null, account.Phone,
            new DebtBucketsDto(account.TotalDebt, account.CreditDebt, account.CashCreditDebt, account.TransferCreditDebt, account.LoanCreditDebt, account.BartSystemCreditDebt, account.PrizeDebt),
            account.SmsEnabled, account.CreatedAt,
            txns
                .OrderByDescending(x => x.TransactionDate).ThenByDescending(x => x.Id)
                .Select(x => new CustomerTransactionDto(
                    x.Id, x.TransactionDate, x.Description, Amount(x.Type, x.Debit, x.Credit), x.Total, x.Balance,
                    ReferenceText(x.Type, x.ReferenceId), TransactionProfit(x.Type, x.ReferenceId), Qty: Quantity(x.Type, x.ReferenceId)))
                .ToList());
    }

    /// <summary>
    /// Reads the credit-profit option and falls back to AtSaleTime when no value is stored.
    /// </summary>
    private async Task<CreditProfit.Rule> ProfitRule(CancellationToken ct) =>
        CreditProfit.RuleFromOption(await settings.GetOptionValueAsync(OptionKey.CreditProfitRule, CreditProfit.AtSaleTime, ct));

    /// <summary>
    /// Builds the primary ordering for the sales list and, for the sum-based keys, adds a second
    /// ordering on an invoice aggregate.
    /// </summary>
    private static IOrderedQueryable<Invoice> ApplySalesSort(IQueryable<Invoice> q, SalesSortKey sort, bool desc)
    {
        // The Account and User orders place missing names first in both directions, because
        // ordering a bool descending puts true first. The Summary order places null sums first
        // when descending and last when ascending.
        IOrderedQueryable<Invoice>? ordered = sort switch
        {
            SalesSortKey.Id => desc ? q.OrderByDescending(x => x.Id) : q.OrderBy(x => x.Id),
            SalesSortKey.Date => desc ? q.OrderByDescending(x => x.SoldAt) : q.OrderBy(x => x.SoldAt),
            SalesSortKey.Account => desc
                ? q.OrderByDescending(x => x.CustomerName == null).ThenByDescending(x => x.CustomerName)
                : q.OrderByDescending(x => x.CustomerName == null).ThenBy(x => x.CustomerName),
            SalesSortKey.PaymentType => desc ? q.OrderByDescending(x => x.PaymentType) : q.OrderBy(x => x.PaymentType),
            SalesSortKey.User => desc
                ? q.OrderByDescending(x => x.UserName == null).ThenByDescending(x => x.UserName)
                : q.OrderByDescending(x => x.UserName == null).ThenBy(x => x.UserName),
            SalesSortKey.Products => desc
                ? q.OrderByDescending(x => x.Lines.Sum(line => line.Quantity))
                : q.OrderBy(x => x.Lines.Sum(line => line.Quantity)),
            SalesSortKey.LineTotal => desc ? q.OrderByDescending(x => x.Lines.Sum(line => line.DiscountAmount)) : q.OrderBy(x => x.Lines.Sum(line => line.DiscountAmount)),
            SalesSortKey.Total => desc ? q.OrderByDescending(x => x.Lines.Sum(line => line.LineTotal)) : q.OrderBy(x => x.Lines.Sum(line => line.LineTotal)),
            SalesSortKey.Summary => desc
                ? q.OrderByDescending(x => x.Lines.Where(line => line.Product.Category == null).Sum(line => (decimal?)((line.Quantity * line.Cost) + line.Product.ServiceFeeAmount)) == null)
                    .ThenByDescending(x => x.Lines.Where(line => line.Product.Category == null).Sum(line => (decimal?)((line.Quantity * line.Cost) + line.Product.ServiceFeeAmount)))
                : q.OrderByDescending(x => x.Lines.Where(line => line.Product.Category == null).Sum(line => (decimal?)((line.Quantity * line.Cost) + line.Product.ServiceFeeAmount)) != null)
                    .ThenBy(x => x.Lines.Where(line => line.Product.Category == null).Sum(line => (decimal?)((line.Quantity * line.Cost) + line.Product.ServiceFeeAmount))),
            _ => desc ? q.OrderByDescending(x => x.Lines.Sum(line => line.LineTotal)) : q.OrderBy(x => x.Lines.Sum(line => line.LineTotal))
        };
        // The Id, Date, Account, PaymentType, User and Summary orderings are returned as they are.
        // Other keys get a secondary key: for example, Subtotal falls into the default primary
        // order on line total and is then ordered by discount sum.
        return sort is SalesSortKey.Id or SalesSortKey.Date or SalesSortKey.Account or SalesSortKey.PaymentType or SalesSortKey.User or SalesSortKey.Summary
            ? ordered!
            : ThenOrOrder<decimal>(sort switch
            {
                SalesSortKey.Products => x => x.Lines.Sum(line => line.Quantity),
                SalesSortKey.Subtotal or SalesSortKey.LineTotal => x => x.Lines.Sum(line => line.DiscountAmount),
                _ => x => x.Lines.Sum(line => line.LineTotal)
            }, desc);

        // Adds ThenBy on an existing ordering. A fresh OrderBy is used only when no primary
        // ordering exists.
        IOrderedQueryable<Invoice> ThenOrOrder<TKey>(Expression<Func<Invoice, TKey>> key, bool descending)
        {
            if (ordered != null)
                return descending ? ordered.ThenByDescending(key) : ordered.ThenBy(key);
            return descending ? q.OrderByDescending(key) : q.OrderBy(key);
        }
    }
}
