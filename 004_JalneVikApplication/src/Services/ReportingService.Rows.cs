/*
 * The members of ReportingService that its kept pieces call or that IReportingService names and no
 * kept piece defines (the pieces that hold them belong to other data models: README). Written from
 * their callers: the dashboard (.Dashboard), the customer pieces (.CustomerAccounts, .CustomerBehaviorAndBalance, .InvoiceRows) and the analytics tabs.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    // The nested helpers (.ReportHelpers) read the localizer through the service.
    private readonly JalneVik.Core.Interfaces.IStringLocalizer stringLocalizer = stringLocalizer;

    /// <summary>
    /// Rows that change a period's profit besides the sold lines: customer returns (their profit
    /// effect by the return-profit cutoff, as .QuerySelectors's ReportParameters.BuildReturnEntry) and expenses
    /// paid from the drawer that belong to no invoice or return.
    /// </summary>
    private static async Task<List<ReportRow>> GetSoldItemRowsAsync(JalneVikDbContext context, DateTime from, DateTime to)
    {
        // The cutoff is read once before the query, so the projection compares each return date
        // with a fixed value. A return on or after the cutoff brings its stored ProfitEffect, an
        // earlier one brings minus its whole amount, and a null cutoff keeps every stored effect.
        // For example, an amount of 50 with an effect of -12 gives -50 when the return is dated
        // before the cutoff. The user id is turned into a string so these rows match the string
        // user column of the drawer expense rows.
        var cutoff = await GetLatestInvoiceDateAsync(context);
        var rows = await PeriodReturns(context, from, to)
            .Select(r => new ReportRow(r.ReturnDate, r.UserId.ToString(), r.Amount, cutoff == null || r.ReturnDate >= cutoff.Value ? r.ProfitEffect : -r.Amount))
            .ToListAsync();

        // Drawer expenses are appended after the returns, so the list holds every return row first
        // and then the expense rows.
        rows.AddRange(await GetDrawerExpenseRowsAsync(context, from, to));
        return rows;
    }

    /// <summary>
    /// Expenses paid from the drawer that belong to no invoice or return, each at minus its amount;
    /// a voided purchase order's expenses went back to the drawer with the void.
    /// </summary>
    private static async Task<List<ReportRow>> GetDrawerExpenseRowsAsync(JalneVikDbContext context, DateTime from, DateTime to)
    {
        // Only Expense transactions dated within from and to, with both ends inclusive, are kept,
        // and only those linked to no invoice and no return. A transaction with no purchase order
        // stays, while one whose purchase order is Cancelled is dropped.
        var expenses = await context.CashDrawerTransactions.AsNoTracking()
            .Where(t => t.Type == CashDrawerTransactionType.Expense && t.Date >= from && t.Date <= to
                        && t.InvoiceId == null && t.InvoiceReturnId == null
                        && (t.PurchaseOrder == null || t.PurchaseOrder.Status != PurchaseOrderStatus.Cancelled))
            .Select(t => new { t.Date, t.UserId, t.Amount })
            .ToListAsync();
        // Math.Abs fixes the signs whichever way the amount was stored, so both 30 and -30 give an
        // amount of 30 and an effect of -30. A null user id becomes an empty string.
        return expenses.Select(t => new ReportRow(t.Date, t.UserId ?? string.Empty, Math.Abs(t.Amount), -Math.Abs(t.Amount))).ToList();
    }

    // The rows the credit-profit pieces (.ReportHelpers, .CreditProfitRows) read, written from their uses.
    private sealed record InvoiceProfitRow(int Id, PaymentType PaymentType, decimal Total, decimal ReturnedAmount, decimal PaidAmount, decimal Profit);
    /// <summary>
    /// This CategoryRecord and the InvoiceReturnRow below can share names with the generic records
    /// further down, because C# tells records apart by their count of type parameters.
    /// </summary>
    private sealed record CategoryRecord(string Name, int? CategoryId, int? BrandId, string BaseUnitName);
    private sealed record DebtorRow(int Id, string Name, string? Phone, decimal TotalDebt);
    private sealed record CreditSourceRow(int Id, DateTime Date, decimal Total, decimal ReturnedAmount, decimal Gross);
    private sealed record InvoiceReturnRow(int InvoiceId, DateTime ReturnDate, decimal Amount, decimal? ProfitEffect);
    private sealed record ProfitEntry(int InvoiceId, DateTime ReturnDate, decimal Effect);
    private sealed record InvoiceDateRow(int InvoiceId, int Id, decimal Amount, DateTime? PaymentDate, DateTime? CreditDate);
    private sealed record CreditShare(int Id, decimal Amount, DateTime When);

    // The row shapes the query helpers of .QuerySelectors read, written from their uses.
    private sealed record HourAmount<T1, T2>(T1 Hour, T2 Amount);
    private sealed record DailyHourSales<T1, T2, T3, T4, T5>(T1 Date, T2 Hour, T3 TotalSales, T4 CashSales, T5 DebtSales);
    private sealed record HourSales<T1, T2, T3, T4>(T1 Hour, T2 TotalSales, T3 CashSales, T4 DebtSales);
    private sealed record OrderLine<T1, T2, T3, T4, T5>(T1 Total, T2 PaidAmount, T3 Status, T4 OrderDate, T5 ReceivedDate);
    private sealed record SupplierGroupRow<T1, T2, T3>(T1 Name, T2 TotalDebt, T3 Orders);
    private sealed record ProductRecord<T1, T2, T3, T4, T5, T6>(T1 ProductId, T2 Name, T3 Quantity, T4 Revenue, T5 Cost, T6 Profit);
    private sealed record InvoiceLineRow<T1, T2, T3, T4, T5, T6, T7, T8>(T1 ProductId, T2 UnitName, T3 Quantity, T4 ConversionFactor, T5 Total, T6 CostPrice, T7 Date, T8 ProfitEffect);
    private sealed record CategoryRecord<T1, T2, T3, T4, T5>(T1 Id, T2 Name, T3 CategoryId, T4 BrandId, T5 BaseUnitName);
    private sealed record BrandRow<T1, T2, T3, T4, T5, T6, T7>(T1 ProductId, T2 SizeName, T3 ColorName, T4 ColorHex, T5 Quantity, T6 Revenue, T7 Cost);
    private sealed record BrandDetailRow<T1, T2, T3, T4, T5, T6, T7, T8, T9>(T1 ProductId, T2 SizeName, T3 ColorName, T4 ColorHex, T5 Quantity, T6 Revenue, T7 Cost, T8 Date, T9 ProfitEffect);
    private sealed record InvoiceReturnRow<T1, T2, T3, T4>(T1 InvoiceId, T2 ReturnDate, T3 Amount, T4 ProfitEffect);
    private sealed record UserReturnRow<T1, T2, T3, T4>(T1 ReturnDate, T2 UserId, T3 Amount, T4 ProfitEffect);
    private sealed record KeyedAmount<T1, T2>(T1 Key, T2 Amount);
    private sealed record DailyAmount<T1, T2, T3>(T1 Date, T2 Amount, T3 ProfitEffect);
    private sealed record DailyAmount2<T1, T2>(T1 Date, T2 Amount);
    private sealed record DailySales<T1, T2, T3, T4>(T1 Date, T2 Sales, T3 Profit, T4 InvoicesCount);
    private sealed record PaymentAmount<T1, T2>(T1 Method, T2 Amount);
    private sealed record IdAmount<T1, T2>(T1 Key, T2 Profit);
    private sealed record NamedProfit<T1, T2, T3>(T1 Name, T2 Category, T3 Profit);
    private sealed record KeyCountAmount<T1, T2, T3>(T1 UserId, T2 Count, T3 Amount);
    private sealed record IdCountAmount<T1, T2, T3>(T1 UserId, T2 Count, T3 Amount);
    private sealed record CategoryProfit<T1, T2, T3, T4>(T1 Key, T2 Revenue, T3 Quantity, T4 Profit);

    /// <summary>
    /// Equal dates return second. ToSettlementEntry passes the snapshot date as second, so a share
    /// is never dated before its snapshot.
    /// </summary>
    private static DateTime LaterDate(DateTime first, DateTime second) => first > second ? first : second;

    /// <summary>Lines that count as sold goods: a quantity above zero on a product or service.</summary>
    private static IQueryable<InvoiceItem> FilterValidInvoiceItems(IQueryable<InvoiceItem> items)
        => items.Where(i => i.Quantity > 0 && (i.ProductId != null || i.SourceServiceItemId != null));

    /// <summary>
    /// The return-profit cutoff (ReturnProfit's rule, as the pieces' CutoffDate reads it): a return on or
    /// after it counts its stored profit effect, an earlier one its whole amount; null counts every
    /// return's effect.
    /// </summary>
    private static async Task<DateTime?> GetLatestInvoiceDateAsync(JalneVikDbContext context)
    {
        // Only the two return-profit keys are loaded. ToDictionaryAsync throws if a key appears
        // twice, and GetValueOrDefault passes null to MarginRuleFrom for a key that is absent.
        var rule = await context.Settings.AsNoTracking()
            .Where(s => s.Key == Helpers.ReturnProfit.ModeKey || s.Key == Helpers.ReturnProfit.UpdateDateKey)
            .ToDictionaryAsync(s => s.Key, s => s.Value);
        return Helpers.ReturnProfit.MarginRuleFrom(rule.GetValueOrDefault(Helpers.ReturnProfit.ModeKey), rule.GetValueOrDefault(Helpers.ReturnProfit.UpdateDateKey));
    }

    /// <summary>0–30 days map to 0, 31–60 to 1, 61–90 to 2, and over 90 to 3.</summary>
    private static int GetAgeBucket(int days) => days > 90 ? 3 : days > 60 ? 2 : days > 30 ? 1 : 0;

    private IQueryable<InvoiceItem> SoldLines(JalneVikDbContext context, DateTime start, DateTime end)
    {
        var (from, to) = Helpers.ReportDays.Range(start, end);
        // A line counts only if its invoice is Completed, not deleted and dated inside the range.
        // FilterValidInvoiceItems also drops lines with a quantity of zero or less and lines with
        // neither a product nor a service item.
        return FilterValidInvoiceItems(context.InvoiceItems.AsNoTracking())
            .Where(i => i.Invoice.Date >= from && i.Invoice.Date <= to
                        && i.Invoice.Status == InvoiceStatus.Completed && !i.Invoice.IsDeleted);
    }

    /// <summary>The returns of a period that count in its figures: not voided, of an invoice not deleted.</summary>
    private static IQueryable<InvoiceReturn> PeriodReturns(JalneVikDbContext context, DateTime from, DateTime to) =>
        context.InvoiceReturns.AsNoTracking()
            .Where(r => r.ReturnDate >= from && r.ReturnDate <= to && !r.Invoice.IsDeleted && !r.IsVoided);

    /// <summary>
    /// Sales lines and negated return lines go into one list and are then grouped by product id.
    /// Lines without a ProductId, such as service lines, all get id 0 and so fall into a single
    /// group.
    /// </summary>
    public async Task<List<SoldProductDto>> GetSoldProductsAsync(DateTime start, DateTime end)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // A row is the product's, named as the product: a variant line's name also names its variant.
        var lines = await SoldLines(context, start, end)
            .Select(i => new
            {
                ProductId = i.ProductId ?? 0, ProductName = i.Product != null ? i.Product.Name : i.ProductName, i.UnitName, i.BaseUnitName, i.ConversionFactor, i.Quantity, i.Total, Cost = i.CostPrice * i.Quantity,
                CategoryName = i.Product != null && i.Product.Category != null ? i.Product.Category.Name : null,
            })
            .ToListAsync();
        // The period's returns that are not voided net into their line's product: quantity and
        // amount come off, and the cost so that the profit moves by the return's profit effect as
        // GetAnalyticsDataAsync's TotalProfit counts it.
        var (from, to) = Helpers.ReportDays.Range(start, end);
        // The cutoff decides the cost a return carries. When its effect counts, the cost is
        // -Amount - ProfitEffect, so that revenue minus cost equals the effect. For example, an
        // amount of 50 and an effect of -12 give a Total of -50 and a Cost of -38, so profit moves
        // by -12. Before the cutoff the cost is 0, so profit moves by the full -50. Returns are
        // joined only to items that pass FilterValidInvoiceItems, and only the return date is
        // checked against the period, not the invoice date.
        var cutoff = await GetLatestInvoiceDateAsync(context);
        lines.AddRange(await PeriodReturns(context, from, to)
            .Join(FilterValidInvoiceItems(context.InvoiceItems), r => r.InvoiceItemId, i => i.Id, (r, i) => new
            {
                ProductId = i.ProductId ?? 0, ProductName = i.Product != null ? i.Product.Name : i.ProductName, i.UnitName, i.BaseUnitName, i.ConversionFactor, Quantity = -r.Quantity, Total = -r.Amount,
                Cost = cutoff == null || r.ReturnDate >= cutoff.Value ? -r.Amount - r.ProfitEffect : 0m,
                CategoryName = i.Product != null && i.Product.Category != null ? i.Product.Category.Name : null,
            })
            .ToListAsync());

        var result = new List<SoldProductDto>();
        foreach (var g in lines.GroupBy(l => l.ProductId))
        {
            // Sales lines were added before returns, so a product with any sale in the period
            // takes its name and category from a sales line.
            var first = g.First();
            // Quantity is converted to base units, and a conversion factor of zero or less is
            // treated as 1. For example, 2 lines of factor 12 plus 3 of factor 1 give 27, while
            // returns subtract in the same way.
            var product = new SoldProductDto
            {
                ProductId = g.Key,
                Name = first.ProductName,
                CategoryName = first.CategoryName,
                BaseUnitName = first.BaseUnitName ?? first.UnitName ?? string.Empty,
                Quantity = g.Sum(l => l.Quantity * (l.ConversionFactor > 0 ? l.ConversionFactor : 1m)),
                Revenue = g.Sum(l => l.Total),
                Cost = g.Sum(l => l.Cost),
            };
            // Units keep a breakdown in each line's own unit rather than in base units. A line
            // with a factor above 1 and a unit name is listed under that unit, and any other line
            // is listed under the base unit name.
            foreach (var l in g)
            {
                var factor = l.ConversionFactor > 0 ? l.ConversionFactor : 1m;
                var name = factor > 1m && !string.IsNullOrWhiteSpace(l.UnitName) ? l.UnitName! : product.BaseUnitName;
                // Units are matched on both name and factor, so the same name with two different
                // factors gives two entries. A return lands on the same entry as its sale and
                // lowers its quantity.
                var unit = product.Units.FirstOrDefault(u => u.UnitName == name && u.ConversionFactor == factor);
                if (unit == null) product.Units.Add(unit = new SoldUnitDto { UnitName = name, ConversionFactor = factor });
                unit.Quantity += l.Quantity;
            }
            result.Add(product);
        }
        // Products are ordered by revenue after returns, highest first.
        return result.Where(DelegateCache.Instance.HasSales).OrderByDescending(p => p.Revenue).ToList();
    }

    public async Task<List<VariantSalesLineDto>> GetVariantSalesAsync(DateTime start, DateTime end)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // Only lines with a ProductVariantId are read. The brand name comes from a subquery, and
        // null texts become empty strings so they group together with empty ones. No returns are
        // subtracted here.
        var lines = await SoldLines(context, start, end)
            .Where(i => i.ProductVariantId != null)
            .Select(i => new
            {
                ProductId = i.ProductId ?? 0, i.ProductName,
                BrandName = context.Brands.Where(b => i.Product != null && b.Id == i.Product.BrandId).Select(b => b.Name).FirstOrDefault() ?? string.Empty,
                CategoryName = i.Product != null && i.Product.Category != null ? i.Product.Category.Name : string.Empty,
                SizeName = i.VariantSizeName ?? string.Empty, ColorName = i.VariantColorName ?? string.Empty,
                ColorHex = i.ProductVariant != null && i.ProductVariant.Color != null ? i.ProductVariant.Color.HexValue : null,
                i.Quantity, i.ConversionFactor, i.Total, i.CostPrice,
            })
            .ToListAsync();

        // The group key includes the line's stored ProductName, so sales of one variant under two
        // stored names give two rows. The hex color is not in the key, and the first non-empty hex
        // in the group is used, or null if there is none. Quantity is summed in base units, while
        // Cost multiplies CostPrice by the quantity in the line's own unit.
        return lines
            .GroupBy(l => new { l.ProductId, l.ProductName, l.BrandName, l.CategoryName, l.SizeName, l.ColorName })
            .Select(g => new VariantSalesLineDto
            {
                ProductId = g.Key.ProductId, ProductName = g.Key.ProductName, BrandName = g.Key.BrandName,
                CategoryName = g.Key.CategoryName, SizeName = g.Key.SizeName, ColorName = g.Key.ColorName,
                ColorHex = g.Select(l => l.ColorHex).FirstOrDefault(h => !string.IsNullOrEmpty(h)),
                Quantity = g.Sum(l => l.Quantity * (l.ConversionFactor > 0 ? l.ConversionFactor : 1m)),
                Revenue = g.Sum(l => l.Total),
                Cost = g.Sum(l => l.CostPrice * l.Quantity),
            })
            .OrderByDescending(l => l.Quantity)
            .ToList();
    }

    /// <summary>The part of the profit of the customer's credit invoices that is still owed.</summary>
    public async Task<decimal> GetCustomerExpectedProfitAsync(int customerId)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // Only Completed, not deleted Credit invoices of this customer are projected.
        var accounts = await ProjectInvoiceRowsAsync(context, context.Invoices
            .Where(x => x.CustomerId == customerId && x.PaymentType == PaymentType.Credit && x.Status == InvoiceStatus.Completed && !x.IsDeleted));
        // Each account adds the share of its profit still owed. For example, a profit of 30, Owed
        // of 40 and Total of 100 add 12. Accounts with a Total or Owed of zero or less are
        // skipped, which avoids dividing by zero. The sum is rounded to 2 places with midpoints
        // away from zero, so 2.345 becomes 2.35.
        return Math.Round(accounts.Where(a => a.Total > 0 && a.Owed > 0).Sum(a => a.Profit * a.Owed / a.Total), 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Several sources feed one result. These are the period's invoices, return effects, drawer
    /// expenses, the sold-product list and the credit profit moved between days.
    /// </summary>
    public async Task<AnalyticsDataDto> GetAnalyticsDataAsync(DateTime start, DateTime end)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        var (from, to) = Helpers.ReportDays.Range(start, end);
        // Invoice cost is the item cost times quantity, plus the extra charge minus its profit
        // part. For example, items costing 60 with an extra charge of 10 that has a profit of 4
        // give a cost of 66.
        var invoices = await context.Invoices.AsNoTracking()
            .Where(i => i.Date >= from && i.Date <= to && i.Status == InvoiceStatus.Completed && !i.IsDeleted)
            .Select(i => new
            {
                i.Id, i.Date, i.Total, i.PaymentType, i.CustomerId, i.UserId,
                CustomerName = i.Customer != null ? i.Customer.Name : null,
                UserName = i.User.FullName,
                Cost = i.Items.Sum(li => li.CostPrice * li.Quantity) + i.ExtraChargeAmount - i.ExtraChargeProfit,
            })
            .ToListAsync();
        var cutoff = await GetLatestInvoiceDateAsync(context);
        // Returns follow the same cutoff rule as GetSoldItemRowsAsync, so each carries either its
        // stored effect or minus its amount.
        var returns = await PeriodReturns(context, from, to)
            .Select(r => new { r.ReturnDate, r.Amount, ProfitEffect = cutoff == null || r.ReturnDate >= cutoff.Value ? r.ProfitEffect : -r.Amount, r.UserId })
            .ToListAsync();
        // The expense rows carry positive amounts, so this total is positive and is subtracted
        // later.
        var expenses = (await GetDrawerExpenseRowsAsync(context, from, to)).Sum(r => r.Amount);
        // GetSoldProductsAsync is called with the raw start and end because it applies
        // ReportDays.Range itself, and it opens its own context.
        var sold = await GetSoldProductsAsync(start, end);
        // TotalProfit starts as the invoice margins plus the return effects, and the moved credit
        // profit is added after the moved rows are loaded.
        var data = new AnalyticsDataDto
        {
            TotalSales = invoices.Sum(i => i.Total),
            TotalProfit = invoices.Sum(i => i.Total - i.Cost) + returns.Sum(r => r.ProfitEffect),
            TransactionCount = invoices.Count,
            TotalAdditionalExpenses = expenses,
        };
        // Profit the credit-profit rule moves from a credit sale's day to the days it is collected.
        var moved = await GetPeriodRowsAsync(context, from, to);
        data.TotalProfit += moved.Sum(m => m.Profit);
        // A period with no invoices gives an average of 0 instead of dividing by zero.
        data.AvgInvoice = data.TransactionCount > 0 ? data.TotalSales / data.TransactionCount : 0;
        // Net profit is the total profit minus the drawer expenses.
        data.NetProfit = data.TotalProfit - data.TotalAdditionalExpenses;

        data.SalesTrend = invoices.GroupBy(i => Helpers.ReportDays.LocalDay(i.Date))
            .Select(g => new SalesTrendPointDto { Date = g.Key, Sales = g.Sum(i => i.Total), Profit = g.Sum(i => i.Total - i.Cost), InvoicesCount = g.Count() })
            .OrderBy(p => p.Date).ToList();
        // A day that has returns but no sales gets a new trend point. Each return adds its amount
        // to Returns and its effect to Profit.
        foreach (var r in returns.GroupBy(r => Helpers.ReportDays.LocalDay(r.ReturnDate)))
        {
            var point = data.SalesTrend.FirstOrDefault(p => p.Date == r.Key);
            if (point == null) data.SalesTrend.Add(point = new SalesTrendPointDto { Date = r.Key });
            point.Returns += r.Sum(x => x.Amount);
            point.Profit += r.Sum(x => x.ProfitEffect);
        }
        // Moved profit is placed on the local day of its row, and a new point is created for a day
        // that has no sales and no returns.
        foreach (var m in moved.GroupBy(m => Helpers.ReportDays.LocalDay(m.Date)))
        {
            var point = data.SalesTrend.FirstOrDefault(p => p.Date == m.Key);
            if (point == null) data.SalesTrend.Add(point = new SalesTrendPointDto { Date = m.Key });
            point.Profit += m.Sum(x => x.Profit);
        }
        // Points appended by the two loops sit at the end of the list, so it is sorted by date
        // again.
        data.SalesTrend = data.SalesTrend.OrderBy(p => p.Date).ToList();

        // Shares are taken of gross invoice totals, with returns not subtracted. For example, 250
        // of 1000 gives 25, and a period with no sales gives 0 for every method.
        data.PaymentMethods = invoices.GroupBy(i => i.PaymentType)
            .Select(g => new PaymentMethodDto
            {
                Method = g.Key.ToString(), Amount = g.Sum(i => i.Total),
                Percentage = data.TotalSales > 0 ? (double)(g.Sum(i => i.Total) / data.TotalSales * 100) : 0,
            }).ToList();

        // Only Cash and Debt get their own columns, so invoices of other payment types, such as
        // Credit, count only in TotalSales. Hours come from invoices alone, so returns made in an
        // hour with no invoice appear in no row.
        data.PeakHours = invoices.GroupBy(i => Helpers.ReportDays.LocalHour(i.Date))
            .Select(g => new PeakHourDto
            {
                Hour = g.Key, TotalSales = g.Sum(i => i.Total),
                CashSales = g.Where(i => i.PaymentType == PaymentType.Cash).Sum(i => i.Total),
                DebtSales = g.Where(i => i.PaymentType == PaymentType.Debt).Sum(i => i.Total),
                ReturnSales = returns.Where(r => Helpers.ReportDays.LocalHour(r.ReturnDate) == g.Key).Sum(r => r.Amount),
            }).OrderBy(h => h.Hour).ToList();

        // A product with a null category is grouped under an empty name.
        data.CategoryPerformance = sold.GroupBy(p => p.CategoryName ?? string.Empty)
            .Select(g => new CategorySalesDto { Name = g.Key, TotalRevenue = g.Sum(p => p.Revenue), TotalQuantity = g.Sum(p => p.Quantity), TotalProfit = g.Sum(p => p.Profit) })
            .OrderByDescending(c => c.TotalRevenue).ToList();
        // Group names are unique, so ToDictionary cannot meet a duplicate key.
        data.CategoryDistribution = data.CategoryPerformance.ToDictionary(c => c.Name, c => c.TotalRevenue);

        // ABC, by the rule of .QuerySelectors's AbcClassificationContext: products by profit; the share earned
        // before a product decides (the first product is A, under 80% A, under 95% B, else C); a
        // product without profit is C.
        decimal totalProfit = sold.Where(p => p.Profit > 0).Sum(p => p.Profit), running = 0;
        // The share is the part of the positive profit total earned before the current product.
        // For example, profits of 50, 30, 15 and 5 give prior shares of 0, 0.5, 0.8 and 0.95, so
        // the classes are A, A, B and C. Products with a profit of zero or less sort last and are
        // always C.
        var first = true;
        foreach (var p in sold.OrderByDescending(p => p.Profit))
        {
            var share = totalProfit > 0 ? running / totalProfit : 0m;
            running += p.Profit;
            data.AbcProducts.Add(new AbcProductDto
            {
                Name = p.Name, Category = p.CategoryName ?? string.Empty, ProfitContribution = p.Profit,
                Class = p.Profit <= 0 ? "C" : first || share < 0.8m ? "A" : share < 0.95m ? "B" : "C",
            });
            first = false;
        }

        // Cashiers are grouped by full name, so two users with the same name merge. A return
        // counts for a group when its user id matches any invoice in that group, so returns by
        // users with no invoice in the period count for no one.
        data.CashierPerformance = invoices.GroupBy(i => i.UserName)
            .Select(g => new CashierPerformanceDto
            {
                Name = g.Key, TotalSales = g.Count(), TotalRevenue = g.Sum(i => i.Total),
                TotalReturns = returns.Count(r => g.Any(i => i.UserId == r.UserId)),
                ReturnAmount = returns.Where(r => g.Any(i => i.UserId == r.UserId)).Sum(r => r.Amount),
            }).OrderByDescending(c => c.TotalRevenue).ToList();

        // Only invoices with a customer are used. They are grouped by customer name, with a null
        // name becoming an empty one, and only the 20 who spent most are kept.
        data.TopCustomers = invoices.Where(i => i.CustomerId != null).GroupBy(i => i.CustomerName ?? string.Empty)
            .Select(g => new CustomerLoyaltyDto { Name = g.Key, Visits = g.Count(), TotalSpent = g.Sum(i => i.Total), TotalProfit = g.Sum(i => i.Total - i.Cost) })
            .OrderByDescending(c => c.TotalSpent).Take(20).ToList();

        // Orders are limited to the period, and Cancelled and Deleted ones are left out. TotalDebt
        // is the supplier's stored value and is not limited to the period.
        var suppliers = await context.Suppliers.AsNoTracking()
            .Select(s => new
            {
                s.Name, s.TotalDebt,
                Orders = s.PurchaseOrders.Where(o => o.OrderDate >= from && o.OrderDate <= to && o.Status != PurchaseOrderStatus.Cancelled && o.Status != PurchaseOrderStatus.Deleted).Select(o => new { TotalAmount = o.Total, o.PaidAmount, o.Status }).ToList(),
            }).ToListAsync();
        // DeliveryRatePercent uses integer division, so 2 received out of 3 orders gives 66. A
        // supplier with no orders in the period gives 0.
        data.SupplierAnalytics = suppliers
            .Select(s => new SupplierAnalyticsDto
            {
                Name = s.Name, TotalDebt = s.TotalDebt, TotalPurchases = s.Orders.Sum(o => o.TotalAmount), PaidAmount = s.Orders.Sum(o => o.PaidAmount),
                OrderCount = s.Orders.Count, ReceivedOrderCount = s.Orders.Count(o => o.Status == PurchaseOrderStatus.Received),
                DeliveryRatePercent = s.Orders.Count > 0 ? s.Orders.Count(o => o.Status == PurchaseOrderStatus.Received) * 100 / s.Orders.Count : 0,
            }).OrderByDescending(s => s.TotalPurchases).ToList();

        // Only active products that track stock are counted.
        var stock = await context.Products.AsNoTracking().Where(p => p.IsActive && p.TrackStock)
            .Select(p => new { p.Quantity, p.MinStockLevel }).ToListAsync();
        // Each product falls into exactly one group. A quantity of zero or less is out of stock, a
        // quantity above zero up to MinStockLevel is low, and anything above MinStockLevel is
        // healthy.
        data.OutOfStockCount = stock.Count(p => p.Quantity <= 0);
        data.LowStockCount = stock.Count(p => p.Quantity > 0 && p.Quantity <= p.MinStockLevel);
        data.HealthyStockCount = stock.Count(p => p.Quantity > p.MinStockLevel);
        return data;
    }
}
