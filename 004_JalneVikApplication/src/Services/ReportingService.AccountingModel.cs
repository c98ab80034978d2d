/*
 * Builds the read-only figures behind the revenue, profit-and-loss, audit, dashboard,
 * trial-balance, aging and account reports from the Entity Framework context. Every method opens
 * its own short-lived context from the factory and disposes it on return. Most public methods
 * first require the ReportsView permission. Most queries are limited to the current user's branch,
 * and a null branch id means all branches. Money values are usually rounded to 2 decimals with
 * MidpointRounding.AwayFromZero, so 10.005 becomes 10.01 and -10.005 becomes -10.01. The dashboard
 * combines several of the other reports and the helpers of this partial class.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    /// <summary>
    /// Each report asks this factory for a fresh context and disposes it with a using declaration.
    /// No context outlives a single call.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    /// <summary>
    /// Supplies the permission check and CurrentBranchId. Every branch filter here is written as
    /// "CurrentBranchId == null || BranchId == CurrentBranchId", so a null id lets rows from all
    /// branches through.
    /// </summary>
    private readonly ICurrentUserService _currentUserService;

    public ReportingService(IDbContextFactory<JalneVikDbContext> contextFactory, ICurrentUserService currentUserService)
    {
        _contextFactory = contextFactory;
        _currentUserService = currentUserService;
    }

    /// <summary>
    /// Net sales over an inclusive date range: active, non-deleted invoices minus non-deleted
    /// returns, each summed in SQL. Both bounds use &gt;= and &lt;= against full timestamps. An
    /// endDate at midnight therefore keeps only rows stamped exactly at that instant on the final
    /// day.
    /// </summary>
    public async Task<decimal> GetTotalRevenueAsync(DateTime startDate, DateTime endDate)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        
        // The cast to decimal? makes SumAsync return null for an empty set instead of throwing,
        // and ?? 0 turns that null into zero.
        var salesTotal = await context.Invoices
            .AsNoTracking()
            .Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Date >= startDate && i.Date <= endDate && i.Status == InvoiceStatus.Active && !i.IsDeleted)
            .SumAsync(i => (decimal?)i.Total) ?? 0;
            
        // Returns are not filtered by status, only by the soft-delete flag, and are summed by
        // their TotalRefund.
        var returnsTotal = await context.InvoiceReturns
            .AsNoTracking()
            .Where(r => (_currentUserService.CurrentBranchId == null || r.BranchId == _currentUserService.CurrentBranchId) && r.Date >= startDate && r.Date <= endDate && !r.IsDeleted)
            .SumAsync(r => (decimal?)r.TotalRefund) ?? 0;
            
        // Rounding happens once, on the difference. For sales of 1000.004 and returns of 0.001,
        // the result 1000.003 becomes 1000.00.
        return Math.Round(salesTotal - returnsTotal, 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Twelve rows, January to December, of sales minus returns for one calendar year. Both sides
    /// are grouped by month in SQL, so only at most twelve small rows per side come back.
    /// </summary>
    public async Task<List<MonthlyRevenueDto>> GetMonthlyRevenueAsync(int year)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        // Retrieve monthly revenue using SQL Group By — single query, no record limit
        var salesData = await context.Invoices
            .AsNoTracking()
            .Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Date.Year == year && i.Status == InvoiceStatus.Active && !i.IsDeleted)
            .GroupBy(i => i.Date.Month)
            .Select(g => new {
                Month = g.Key,
                Total = g.Sum(i => i.Total)
            })
            .ToListAsync();

        // Grouped the same way as the sales and matched to them by month number below. A month can
        // exist in one list and not the other.
        var returnsData = await context.InvoiceReturns
            .AsNoTracking()
            .Where(r => (_currentUserService.CurrentBranchId == null || r.BranchId == _currentUserService.CurrentBranchId) && r.Date.Year == year && !r.IsDeleted)
            .GroupBy(r => r.Date.Month)
            .Select(g => new {
                Month = g.Key,
                Total = g.Sum(r => r.TotalRefund)
            })
            .ToListAsync();

        // Display names indexed by month - 1. The loop below depends on the array holding exactly
        // twelve entries in calendar order.
        string[] months = { "يناير", "فبراير", "مارس", "أبريل", "مايو", "يونيو", "يوليو", "أغسطس", "سبتمبر", "أكتوبر", "نوفمبر", "ديسمبر" };
        
        var results = new List<MonthlyRevenueDto>();
        // Walking months 1 to 12, rather than the grouped rows, gives a row for every month. A
        // month with no sales and no returns gets Revenue 0. One with only returns of 50 gets -50.
        for (int i = 1; i <= 12; i++)
        {
            var monthSales = salesData.FirstOrDefault(d => d.Month == i);
            var monthReturns = returnsData.FirstOrDefault(d => d.Month == i);

            results.Add(new MonthlyRevenueDto
            {
                Month = months[i - 1],
                Revenue = Math.Round((monthSales?.Total ?? 0) - (monthReturns?.Total ?? 0), 2, MidpointRounding.AwayFromZero)
            });
        }

        return results;
    }

    /// <summary>
    /// Customers ranked by the sum of their active, non-deleted invoice totals, across all dates.
    /// Grouping, ordering and Take all run in SQL, so only the top count groups are fetched. A
    /// count of 0 yields an empty list.
    /// </summary>
    public async Task<List<TopCustomerDto>> GetTopCustomersAsync(int count = 10)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        // Retrieve top customers via SQL — only matched rows are fetched
        var invoiceGroups = await context.Invoices
            .AsNoTracking()
            .Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Status == InvoiceStatus.Active && !i.IsDeleted)
            .GroupBy(i => i.CustomerId)
            .Select(g => new {
                CustomerId = g.Key,
                TotalSales = g.Sum(i => (decimal?)i.Total) ?? 0
            })
            .OrderByDescending(x => x.TotalSales)
            .Take(count)
            .ToListAsync();

        // Names are fetched in one second query for just the ranked ids. They are then joined in
        // memory, so the ranking order of invoiceGroups is kept.
        var customerIds = invoiceGroups.Select(x => x.CustomerId).ToList();
        var customers = await context.Customers
            .AsNoTracking()
            .Where(c => customerIds.Contains(c.Id))
            .Select(c => new { c.Id, c.Name })
            .ToDictionaryAsync(c => c.Id, c => c.Name);

        var results = new List<TopCustomerDto>();
        // Iterating invoiceGroups, not the dictionary, keeps the descending TotalSales order. A
        // customer id with no matching customer row gets a fixed fallback label instead of being
        // dropped.
        foreach (var item in invoiceGroups)
        {
            results.Add(new TopCustomerDto
            {
                CustomerName = customers.TryGetValue(item.CustomerId, out var name) ? name : "عميل غير معرف",
                TotalSales = item.TotalSales
            });
        }
        
        return results;
    }

    /// <summary>
    /// Products ranked by quantity sold on active, non-deleted invoices, with revenue and cost per
    /// product. Revenue comes from LineTotal. Cost is CostPrice × Quantity summed over each line,
    /// so two lines of 3 units at 4 and 2 units at 5 give 22.
    /// </summary>
    public async Task<List<TopSellingProductDto>> GetTopSellingProductsAsync(int count = 10)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        // The invoice's branch, status and delete flag are reached through the Invoice navigation,
        // so the filter applies to the parent invoice rather than to the item.
        var itemGroups = await context.InvoiceItems
            .AsNoTracking()
            .Where(i => (_currentUserService.CurrentBranchId == null || i.Invoice.BranchId == _currentUserService.CurrentBranchId) && i.Invoice.Status == InvoiceStatus.Active && !i.Invoice.IsDeleted)
            .GroupBy(i => i.ProductId)
            .Select(g => new {
                ProductId = g.Key,
                QuantitySold = g.Sum(i => (int?)i.Quantity) ?? 0,
                TotalRevenue = g.Sum(i => (decimal?)i.LineTotal) ?? 0,
                TotalCost = g.Sum(i => i.CostPrice * i.Quantity)
            })
            .OrderByDescending(x => x.QuantitySold)
            .Take(count)
            .ToListAsync();

        // A second query loads name and barcode for only the ranked product ids. The projection
        // and dictionary are keyed by product id.
        var productIds = itemGroups.Select(x => x.ProductId).ToList();
        var products = await context.Products
            .AsNoTracking()
            .Where(p => productIds.Contains(p.Id))
            .Select(p => new { p.Id, p.Name, p.Barcode })
            .ToDictionaryAsync(p => p.Id, p => p);

        var results = new List<TopSellingProductDto>();
        foreach (var item in itemGroups)
        {
            // A product id with no product row, for example a removed product, still appears with
            // a fallback name and "-" as barcode. Its sold quantity and totals are kept.
            var productData = products.ContainsKey(item.ProductId) ? products[item.ProductId] : null;
            results.Add(new TopSellingProductDto
            {
                ProductName = productData?.Name ?? "المنتج المحذوف",
                ProductBarcode = productData?.Barcode ?? "-",
                QuantitySold = item.QuantitySold,
                TotalRevenue = item.TotalRevenue,
                TotalCost = item.TotalCost
            });
        }
        
        return results;
    }

    /// <summary>
    /// Sum of TotalRefund over non-deleted returns in the inclusive range. It uses the same filter
    /// as the returns half of GetTotalRevenueAsync, but without rounding. An empty range gives 0.
    /// </summary>
    public async Task<decimal> GetTotalReturnsAmountAsync(DateTime startDate, DateTime endDate)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.InvoiceReturns
            .AsNoTracking()
            .Where(r => (_currentUserService.CurrentBranchId == null || r.BranchId == _currentUserService.CurrentBranchId) && r.Date >= startDate && r.Date <= endDate && !r.IsDeleted)
            .SumAsync(r => (decimal?)r.TotalRefund) ?? 0;
    }

    /// <summary>
    /// One point per active, non-deleted invoice of a customer, ordered by date. Profit is Total
    /// minus ExtraChargeAmount plus ExtraChargeProfit minus item cost. For Total 120, extra charge
    /// 20, extra profit 5 and item cost 70, Profit is 35. Each point carries InvoicesCount 1, so
    /// summing the points counts invoices.
    /// </summary>
    public async Task<List<SalesTrendPointDto>> GetSalesTrendAsync(int customerId, DateTime startDate, DateTime endDate)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // The item cost is a correlated sum over i.Items, translated into the same SQL query, so
        // no per-invoice round trip is made here.
        return await context.Invoices
            .AsNoTracking()
            .Where(i => i.CustomerId == customerId &&
                        i.Date >= startDate &&
                        i.Date <= endDate &&
                        i.Status == InvoiceStatus.Active &&
                        !i.IsDeleted)
            .OrderBy(i => i.Date)
            .Select(i => new SalesTrendPointDto
            {
                Date = i.Date,
                Sales = i.Total,
                Profit = i.Total - i.ExtraChargeAmount + i.ExtraChargeProfit - i.Items.Sum(it => it.CostPrice * it.Quantity),
                InvoicesCount = 1
            })
            .ToListAsync();
    }

    /// <summary>
    /// The customer's unpaid amount across active, non-deleted credit invoices. The invoice query
    /// is handed to GetInvoiceBalancesAsync together with the same context, and that method yields
    /// per-invoice RemainingAmount values.
    /// </summary>
    public async Task<decimal> GetCustomerOutstandingBalanceAsync(int customerId)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        // The query is passed unexecuted. It must be consumed while this context is still open,
        // which the await guarantees.
        var balances = await GetInvoiceBalancesAsync(context, context.Invoices
            .Where(i => i.CustomerId == customerId &&
                        i.PaymentType == PaymentType.Credit &&
                        i.Status == InvoiceStatus.Active &&
                        !i.IsDeleted));
        // With no matching invoices the sum is 0. Rounding is applied to the total, not per
        // invoice.
        return Math.Round(balances.Sum(b => b.RemainingAmount), 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// A date-ordered ledger of sales, returns and purchases within the inclusive range. Sales
    /// carry revenue and cost, returns carry both as negatives, and active purchases carry cost
    /// only. Cancelled sales and cancelled or deleted purchases are listed with zero amounts, so
    /// they show without moving the totals. Rows with the same date keep insertion order: sales,
    /// then returns, then purchases.
    /// </summary>
    public async Task<List<ProfitLossTransactionDto>> GetProfitLossTransactionsAsync(DateTime startDate, DateTime endDate)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        var transactions = new List<ProfitLossTransactionDto>();

        // Cancelled invoices are loaded too, not only active ones, because they still produce a
        // zero-amount row below. Only soft-deleted invoices are left out.
        var invoices = await context.Invoices
            .AsNoTracking()
            .Include(i => i.User)
            .Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Date >= startDate && i.Date <= endDate && !i.IsDeleted)
            .Select(i => new 
            {
                i.Date,
                i.Number,
                User = i.User != null ? i.User.FullName : null,
                i.Total,
                i.ExtraChargeAmount,
                i.ExtraChargeProfit,
                i.Status,
                i.Id
            })
            .ToListAsync();

        foreach (var i in invoices)
        {
            var isActive = i.Status == InvoiceStatus.Active;
            var desc = isActive ? $"فاتورة مبيعات #{i.Number}" : $"فاتورة ملغاة #{i.Number}";
            // One item query per invoice. Cost is summed even for a cancelled invoice, but it is
            // only reported when the invoice is active.
            var invoiceItems = await context.InvoiceItems.AsNoTracking().Where(it => it.InvoiceId == i.Id).ToListAsync();
            var cost = invoiceItems.Sum(it => it.CostPrice * it.Quantity);
            
            transactions.Add(new ProfitLossTransactionDto
            {
                Date = i.Date,
                DocumentNumber = $"#{i.Number}",
                Type = isActive ? "مبيعات" : "مبيعات ملغاة",
                Description = desc,
                UserName = i.User ?? "النظام",
                Revenue = isActive ? Math.Round(i.Total - i.ExtraChargeAmount + i.ExtraChargeProfit, 2, MidpointRounding.AwayFromZero) : 0,
                Cost = isActive ? Math.Round(cost, 2, MidpointRounding.AwayFromZero) : 0
            });
        }

        // The return's user and original invoice number come from the original sales invoice. The
        // returned lines are projected to their original item id and quantity for the cost lookup.
        var returns = await context.InvoiceReturns
            .AsNoTracking()
            .Include(r => r.Invoice).ThenInclude(iv => iv.User)
            .Where(r => (_currentUserService.CurrentBranchId == null || r.BranchId == _currentUserService.CurrentBranchId) && r.Date >= startDate && r.Date <= endDate && !r.IsDeleted)
            .Select(r => new 
            {
                r.Id,
                r.Date,
                r.Number,
                InvoiceNumber = r.Invoice.Number,
                User = r.Invoice.User != null ? r.Invoice.User.FullName : null,
                r.TotalRefund,
                r.ExtraChargeAmount,
                r.ExtraChargeProfit,
                ReturnItems = r.Items.Select(it => new { it.InvoiceItemId, it.Quantity }).ToList()
            })
            .ToListAsync();

        // Return cost is rebuilt per returned line from the original sales line's CostPrice ×
        // |Quantity|, so negative quantities count as positive. When the original line cannot be
        // found, the whole return's TotalRefund divided by max(|Quantity|, 1) stands in as unit
        // cost. For TotalRefund 50 and Quantity -2, that gives 25 × 2 = 50. A quantity of 0 adds
        // nothing.
        foreach (var r in returns)
        {
            decimal calculatedReturnCost = 0;
            foreach (var ret in r.ReturnItems)
            {
                var originalItem = await context.InvoiceItems.AsNoTracking().FirstOrDefaultAsync(i => i.Id == ret.InvoiceItemId);
                // One original-item query per returned line. Math.Max keeps the fallback divisor
                // at least 1, so a zero quantity cannot divide by zero.
                calculatedReturnCost += (originalItem?.CostPrice ?? (r.TotalRefund / Math.Max(Math.Abs(ret.Quantity), 1))) * Math.Abs(ret.Quantity);
            }

            transactions.Add(new ProfitLossTransactionDto
            {
                Date = r.Date,
                DocumentNumber = !string.IsNullOrEmpty(r.Number) ? r.Number : $"RET-{r.Id}",
                Type = "مرتجع",
                Description = $"مرتجع من فاتورة مبيعات #{r.InvoiceNumber}",
                UserName = r.User ?? "النظام",
                Revenue = -Math.Round(r.TotalRefund - r.ExtraChargeAmount + r.ExtraChargeProfit, 2, MidpointRounding.AwayFromZero),
                Cost = -Math.Round(calculatedReturnCost, 2, MidpointRounding.AwayFromZero)
            });
        }

        // Purchases are loaded without a delete or status filter, because deleted and cancelled
        // purchases each get their own row type below.
        var purchases = await context.Purchases
            .AsNoTracking()
            .Include(p => p.Supplier)
            .Include(p => p.User)
            .Where(p => (_currentUserService.CurrentBranchId == null || p.BranchId == _currentUserService.CurrentBranchId) && p.Date >= startDate && p.Date <= endDate)
            .ToListAsync();
            
        // Branches are tested in order. Only a purchase that is both not deleted and Active
        // becomes a cost row of TotalCost + AdditionalCostsAmount, for example 900 + 100 = 1000. A
        // soft-deleted purchase with any status goes to the deletion row. Purchases matching none
        // of the three cases add no row.
        foreach (var p in purchases)
        {
            var invoiceNo = p.InvoiceNumber ?? "-";
            var totalOperational = p.TotalCost + p.AdditionalCostsAmount;
            
            // The description embeds the supplier name, the paper invoice number, or "-" when
            // absent, and the rounded additional costs.
            if (!p.IsDeleted && p.Status == PurchaseStatus.Active)
            {
                transactions.Add(new ProfitLossTransactionDto
                {
                    Date = p.Date,
                    DocumentNumber = $"#{p.Number}",
                    Type = "مشتريات",
                    Description = $"فاتورة مشتريات #{p.Number} - مورد: {p.Supplier?.Name ?? "-"} (فاتورة ورقية: {invoiceNo}, تكاليف تشغيلية: {Math.Round(p.AdditionalCostsAmount, 2, MidpointRounding.AwayFromZero)})",
                    UserName = p.User != null ? p.User.FullName : (p.User?.Username ?? "النظام"),
                    Revenue = 0,
                    Cost = Math.Round(totalOperational, 2, MidpointRounding.AwayFromZero)
                });
            }
            else if (p.IsDeleted || p.Status == PurchaseStatus.Deleted)
            {
                // A deleted purchase is listed with zero revenue and cost. Its description is
                // built by GetPurchaseDeletionReason.
                transactions.Add(new ProfitLossTransactionDto
                {
                    Date = p.Date,
                    DocumentNumber = $"#{p.Number}",
                    Type = "مسح مشتريات محذوفة",
                    Description = GetPurchaseDeletionReason(p, invoiceNo),
                    UserName = p.User != null ? p.User.FullName : (p.User?.Username ?? "النظام"),
                    Revenue = 0,
                    Cost = 0
                });
            }
            else if (p.Status == PurchaseStatus.Cancelled)
            {
                // A cancelled, not-deleted purchase is listed with zero amounts and the same
                // supplier and paper-number detail as an active one.
                transactions.Add(new ProfitLossTransactionDto
                {
                    Date = p.Date,
                    DocumentNumber = $"#{p.Number}",
                    Type = "مشتريات ملغاة",
                    Description = $"فاتورة مشتريات ملغاة #{p.Number} - مورد: {p.Supplier?.Name ?? "-"} (فاتورة ورقية: {invoiceNo})",
                    UserName = p.User != null ? p.User.FullName : (p.User?.Username ?? "النظام"),
                    Revenue = 0,
                    Cost = 0
                });
            }
        }

        // OrderBy is a stable sort, so entries sharing a timestamp stay in the order sales,
        // returns, purchases.
        return transactions.OrderBy(t => t.Date).ToList();
    }

    /// <summary>
    /// Picks the identifier shown for a deleted purchase. It uses Number if set, otherwise the
    /// paper invoice number, and the purchase Id when that result is "-". With a null Number, a
    /// null InvoiceNumber turned into "-", and Id 42, the text ends in "#42".
    /// </summary>
    private static string GetPurchaseDeletionReason(Purchase purchase, string invoiceNo)
    {
        // The caller passes "-" for a missing paper number, which is why "-" is treated as absent
        // on the next line.
        var item = purchase.Number ?? invoiceNo;
        if (item == "-") item = purchase.Id.ToString();

        return $"حذف فاتورة مشتريات #{item}";
    }

    /// <summary>
    /// A line-level audit of every sales item, purchase item and returned item dated in the range,
    /// merged into one date-ordered list. Sales lines show the unit selling price and purchase
    /// lines show the planned sale price. Returned lines show negative quantities, so adding
    /// Quantity per product nets returns against sales.
    /// </summary>
    public async Task<List<InvoiceItemAuditDto>> GetInvoiceItemAuditAsync(DateTime startDate, DateTime endDate)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        var rows = new List<InvoiceItemAuditDto>();

        // Sales invoices of any status are included and only soft-deleted ones are excluded.
        // Items, products with unit and category, user and customer are loaded eagerly, so the
        // loop below runs without further queries.
        var invoices = await context.Invoices
            .AsNoTracking()
            .Include(i => i.Items).ThenInclude(it => it.Product).ThenInclude(p => p!.Unit)
            .Include(i => i.Items).ThenInclude(it => it.Product).ThenInclude(p => p!.Category)
            .Include(i => i.User)
            .Include(i => i.Customer)
            .Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) &&
                        i.Date >= startDate && i.Date <= endDate && !i.IsDeleted)
            .ToListAsync();
            
        foreach (var inv in invoices)
        {
            foreach (var item in inv.Items)
            {
                rows.Add(new InvoiceItemAuditDto
                {
                    ItemId = item.Id,
                    Date = inv.Date,
                    InvoiceNumber = inv.Number,
                    InvoiceType = "مبيعات",
                    PartyName = inv.Customer?.Name ?? "عميل نقدي",
                    UserName = inv.User?.FullName ?? "النظام",
                    Barcode = item.Product?.Barcode ?? "-",
                    ProductName = item.Product?.Name ?? "-",
                    Category = item.Product?.Category?.Name ?? "-",
                    Unit = item.Product?.Unit?.Name ?? "-",
                    Quantity = item.Quantity,
                    CostPrice = item.CostPrice,
                    SellingPrice = item.UnitPrice
                });
            }
        }

        // Purchases are not filtered by delete flag or status, so every purchase dated in the
        // range contributes its lines. The row's number is the paper invoice number, or "-".
        var purchases = await context.Purchases
            .AsNoTracking()
            .Include(p => p.Items).ThenInclude(it => it.Product).ThenInclude(p => p!.Unit)
            .Include(p => p.Items).ThenInclude(it => it.Product).ThenInclude(p => p!.Category)
            .Include(p => p.User)
            .Include(p => p.Supplier)
            .Where(p => (_currentUserService.CurrentBranchId == null || p.BranchId == _currentUserService.CurrentBranchId) &&
                        p.Date >= startDate && p.Date <= endDate)
            .ToListAsync();
            
        foreach (var p in purchases)
        {
            foreach (var item in p.Items)
            {
                rows.Add(new InvoiceItemAuditDto
                {
                    ItemId = item.Id,
                    Date = p.Date,
                    InvoiceNumber = p.InvoiceNumber ?? "-",
                    InvoiceType = "مشتريات",
                    PartyName = p.Supplier?.Name ?? "مورد",
                    UserName = p.User?.FullName ?? "النظام",
                    Barcode = item.Product?.Barcode ?? "-",
                    ProductName = item.Product?.Name ?? "-",
                    Category = item.Product?.Category?.Name ?? "-",
                    Unit = item.Product?.Unit?.Name ?? "-",
                    Quantity = item.Quantity,
                    CostPrice = item.CostPrice,
                    SellingPrice = item.SalePrice
                });
            }
        }

        // Returns bring their items and the original invoice's user and customer. Product details
        // for each returned line are fetched per line below.
        var returns = await context.InvoiceReturns
            .AsNoTracking()
            .Include(r => r.Items)
            .Include(r => r.Invoice).ThenInclude(iv => iv.User)
            .Include(r => r.Invoice).ThenInclude(iv => iv.Customer)
            .Where(r => (_currentUserService.CurrentBranchId == null || r.BranchId == _currentUserService.CurrentBranchId) &&
                        r.Date >= startDate && r.Date <= endDate && !r.IsDeleted)
            .ToListAsync();
            
        foreach (var r in returns)
        {
            // A return without a Number is labelled RET- followed by its Id, matching the
            // profit-and-loss report.
            var retNo = !string.IsNullOrEmpty(r.Number) ? r.Number : $"RET-{r.Id}";
            foreach (var item in r.Items)
            {
                // Two queries per returned line: the original sales line with its product, and the
                // product by the return line's own ProductId. Each displayed field takes the
                // original line's product first, then that product, then "-". CostPrice comes only
                // from the original line and is 0 when it is missing.
                var origItem = await context.InvoiceItems.AsNoTracking().Include(i => i.Product).ThenInclude(p => p!.Unit).FirstOrDefaultAsync(i => i.Id == item.InvoiceItemId);
                var prod = await context.Products.AsNoTracking().Include(p => p!.Unit).Include(p => p!.Category).FirstOrDefaultAsync(p => p.Id == item.ProductId);

                rows.Add(new InvoiceItemAuditDto
                {
                    ItemId = item.Id,
                    Date = r.Date,
                    InvoiceNumber = retNo,
                    InvoiceType = "مرتجع",
                    PartyName = r.Invoice.Customer?.Name ?? "عميل نقدي",
                    UserName = r.Invoice.User?.FullName ?? "النظام",
                    Barcode = origItem?.Product?.Barcode ?? prod?.Barcode ?? "-",
                    ProductName = origItem?.Product?.Name ?? prod?.Name ?? "-",
                    Category = origItem?.Product?.Category?.Name ?? prod?.Category?.Name ?? "-",
                    Unit = origItem?.Product?.Unit?.Name ?? prod?.Unit?.Name ?? "-",
                    Quantity = -Math.Abs(item.Quantity),
                    CostPrice = origItem?.CostPrice ?? 0,
                    SellingPrice = item.UnitPrice
                });
            }
        }

        // A stable sort: rows sharing a date stay grouped as sales, then purchases, then returns.
        return rows.OrderBy(r => r.Date).ToList();
    }

    /// <summary>
    /// Builds the dashboard for an inclusive date range plus fixed windows around the local clock:
    /// today, yesterday, this month and last month, and the last 14 days. It reuses
    /// GetTotalRevenueAsync for the month comparison and other members of this class for inventory,
    /// shrinkage, expiry and pricing data. It issues many separate queries, in sequence, on one
    /// context.
    /// </summary>
    public async Task<DashboardDto> GetAdvancedDashboardAsync(string period, DateTime startDate, DateTime endDate)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        // The local clock, not UTC, defines today and the month windows. The comparisons below
        // assume invoice dates use the same clock.
        var now = DateTime.Now;
        var today = now.Date;
        var yesterday = today.AddDays(-1);
        var thisMonthStart = new DateTime(now.Year, now.Month, 1);
        var lastMonthStart = thisMonthStart.AddMonths(-1);
        // One tick before the first of the current month is the last instant of the previous
        // month. It serves as the inclusive <= upper bound when GetTotalRevenueAsync is called for
        // last month.
        var lastMonthEnd = thisMonthStart.AddTicks(-1);

        // 1. Core KPIs
        var salesInPeriod = await context.Invoices
            .AsNoTracking()
            .Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Status == InvoiceStatus.Active && !i.IsDeleted && i.Date >= startDate && i.Date <= endDate)
            .ToListAsync();
            
        // Period invoices are loaded in full and summed in memory. Their ids drive the
        // cost-of-goods query below.
        var grossRevenue = salesInPeriod.Sum(i => i.Total);
        var invoicesCount = salesInPeriod.Count;
        // Average invoice value; with no invoices it is 0 rather than a division by zero. Three
        // invoices totalling 100 give 33.33.
        var avgInvoiceValue = invoicesCount > 0 ? Math.Round(grossRevenue / invoicesCount, 2, MidpointRounding.AwayFromZero) : 0;

        var returnsInPeriod = await context.InvoiceReturns
            .AsNoTracking()
            .Where(r => (_currentUserService.CurrentBranchId == null || r.BranchId == _currentUserService.CurrentBranchId) && !r.IsDeleted && r.Date >= startDate && r.Date <= endDate)
            .ToListAsync();

        var totalReturns = returnsInPeriod.Sum(r => r.TotalRefund);
        var netRevenue = Math.Round(grossRevenue - totalReturns, 2, MidpointRounding.AwayFromZero);

        var invoiceIds = salesInPeriod.Select(i => i.Id).ToList();
        // Cost of goods for the period's invoices, as CostPrice × Quantity per item, passed back
        // as nullable values. The sum of an empty list of decimal? is null, which ?? 0 makes zero.
        var cogsEntries = await context.InvoiceItems
            .AsNoTracking()
            .Where(i => invoiceIds.Contains(i.InvoiceId))
            .Select(i => (decimal?)(i.CostPrice * i.Quantity))
            .ToListAsync();
        // With gross revenue 1000, returns 100, item cost 600 and returned cost 60: net revenue is
        // 900, net cost 540, gross profit 360, and the margin below is 36.0.
        var totalCogs = decimal.Round(cogsEntries.Sum() ?? 0, 2, MidpointRounding.AwayFromZero);

        // Return returned cost
        decimal totalReturnCogs = 0;
        var returnInvoices = returnsInPeriod.Select(r => r.Id).ToList();
        // Returned cost uses the CostPrice stored on each return item, not the original sales
        // line, with |Quantity| so negative quantities count as positive.
        var returnItems = await context.InvoiceReturnItems
            .AsNoTracking()
            .Where(i => returnInvoices.Contains(i.InvoiceReturnId))
            .Select(i => new { i.CostPrice, i.Quantity })
            .ToListAsync();
        // Rounded to 2 decimals before it is subtracted from the sales cost.
        totalReturnCogs = decimal.Round(returnItems.Sum(i => i.CostPrice * Math.Abs(i.Quantity)), 2, MidpointRounding.AwayFromZero);

        var netCogs = totalCogs - totalReturnCogs;
        // Gross profit subtracts cost net of returns from revenue net of returns.
        var grossProfit = Math.Round(netRevenue - netCogs, 2, MidpointRounding.AwayFromZero);
        // The margin is divided by gross revenue, before returns, and kept to 1 decimal. It is 0
        // when there were no sales.
        var profitMargin = grossRevenue > 0 ? Math.Round((grossProfit / grossRevenue) * 100, 1, MidpointRounding.AwayFromZero) : 0;

        // 2. Expenses
        var operationalExpensesRaw = await context.OperationalExpenses.AsNoTracking().Where(e => (_currentUserService.CurrentBranchId == null || e.BranchId == _currentUserService.CurrentBranchId) && !e.IsDeleted && e.Date >= startDate && e.Date <= endDate).SumAsync(e => (decimal?)e.Amount) ?? 0;
        // Cash drawer withdrawals in the range count as expenses. Only the Withdrawal transaction
        // type is summed.
        var drawerExpensesRaw = await context.CashDrawerTransactions.AsNoTracking().Where(e => (_currentUserService.CurrentBranchId == null || e.BranchId == _currentUserService.CurrentBranchId) && e.Type == CashDrawerTransactionType.Withdrawal && e.Date >= startDate && e.Date <= endDate).SumAsync(e => (decimal?)e.Amount) ?? 0;
        // Only the AdditionalCostsAmount of active purchases counts as an expense here. The goods
        // cost of a purchase reaches profit through the sales cost instead.
        var purchaseExpensesRaw = await context.Purchases.AsNoTracking().Where(p => (_currentUserService.CurrentBranchId == null || p.BranchId == _currentUserService.CurrentBranchId) && p.Status == PurchaseStatus.Active && p.Date >= startDate && p.Date <= endDate).SumAsync(p => (decimal?)p.AdditionalCostsAmount) ?? 0;

        // Operational expenses, drawer withdrawals and purchase additional costs are added and
        // rounded once. Net profit is gross profit minus that total.
        var operationalExpenses = decimal.Round(operationalExpensesRaw + drawerExpensesRaw + purchaseExpensesRaw, 2, MidpointRounding.AwayFromZero);
        var netProfit = decimal.Round(grossProfit - operationalExpenses, 2, MidpointRounding.AwayFromZero);

        // 3. Today KPIs
        var salesToday = await context.Invoices.AsNoTracking().Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Status == InvoiceStatus.Active && !i.IsDeleted && i.Date >= today).SumAsync(i => (decimal?)i.Total) ?? 0;
        // Yesterday is the half-open window from yesterday 00:00 up to, but not including, today
        // 00:00. The today figures use only a lower bound, so anything dated later today or after
        // it counts as today.
        var salesYesterday = await context.Invoices.AsNoTracking().Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Status == InvoiceStatus.Active && !i.IsDeleted && i.Date >= yesterday && i.Date < today).SumAsync(i => (decimal?)i.Total) ?? 0;
        
        // Today's and yesterday's refunds use the same windows as the sales figures.
        var returnsToday = await context.InvoiceReturns.AsNoTracking().Where(r => (_currentUserService.CurrentBranchId == null || r.BranchId == _currentUserService.CurrentBranchId) && !r.IsDeleted && r.Date >= today).SumAsync(r => (decimal?)r.TotalRefund) ?? 0;
        // Like the sales figure, the yesterday window here stops just before today's midnight.
        var returnsYesterday = await context.InvoiceReturns.AsNoTracking().Where(r => (_currentUserService.CurrentBranchId == null || r.BranchId == _currentUserService.CurrentBranchId) && !r.IsDeleted && r.Date >= yesterday && r.Date < today).SumAsync(r => (decimal?)r.TotalRefund) ?? 0;

        // Invoice counts use the same status, delete and branch rules as the sales sums, so each
        // count matches its amount.
        var invoicesToday = await context.Invoices.AsNoTracking().CountAsync(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Status == InvoiceStatus.Active && !i.IsDeleted && i.Date >= today);
        // The count for yesterday pairs with salesYesterday for a day-on-day comparison.
        var invoicesYesterday = await context.Invoices.AsNoTracking().CountAsync(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Status == InvoiceStatus.Active && !i.IsDeleted && i.Date >= yesterday && i.Date < today);

        // 4. This Month vs Last Month
        var revenueThisMonth = await GetTotalRevenueAsync(thisMonthStart, now);
        // Each GetTotalRevenueAsync call re-checks the permission and opens its own context. This
        // month runs from its first day up to now.
        var revenueLastMonth = await GetTotalRevenueAsync(lastMonthStart, lastMonthEnd);
        // Growth is the percent change from last month, to 2 decimals. Going from 200 to 250 gives
        // 25.00. When last month is 0 or negative, growth is 100 if this month is positive and 0
        // otherwise.
        var growth = revenueLastMonth > 0 ? Math.Round(((revenueThisMonth - revenueLastMonth) / revenueLastMonth) * 100, 2, MidpointRounding.AwayFromZero) : (revenueThisMonth > 0 ? 100 : 0);

        // 5. Stock and Custody Payables
        var inventoryStatus = await GetInventoryStatusAsync();
        // The stock value is taken from the inventory status object, which is also returned whole
        // in the dashboard.
        var totalStockValue = inventoryStatus.TotalInventoryValue;

        // Supplier payables are the unpaid remainder, TotalCost + AdditionalCostsAmount -
        // PaidAmount, of all active purchases with a supplier, regardless of date. A purchase paid
        // in full adds 0, and an overpaid one adds a negative amount.
        var purchaseSupplierPayables = await context.Purchases
            .AsNoTracking()
            .Where(p => (_currentUserService.CurrentBranchId == null || p.BranchId == _currentUserService.CurrentBranchId) && p.Status == PurchaseStatus.Active && p.SupplierId != null)
            .SumAsync(p => (decimal?)(p.TotalCost + p.AdditionalCostsAmount - p.PaidAmount)) ?? 0m;

        // Custom supplier debt and customer debt are summed over every row, with no date or branch
        // filter.
        var customSupplierPayables = await context.CustomSuppliers
            .AsNoTracking()
            .SumAsync(s => (decimal?)s.CurrentDebt) ?? 0m;

        // Customer debt is read from each customer's stored CurrentDebt rather than rebuilt from
        // invoices.
        var activeCustomerDebt = await context.Customers
            .AsNoTracking()
            .SumAsync(c => (decimal?)c.CurrentDebt) ?? 0m;

        var totalSupplierPayables = purchaseSupplierPayables + customSupplierPayables;

        // 6. Damage & Loss
        var shrinkage = await GetInventoryShrinkageReportAsync();
        // Shrinkage is reported at both cost and retail value, summed over the entries returned by
        // the shrinkage report.
        var totalDamagedCost = shrinkage.Sum(s => s.TotalCost);
        var totalDamagedRetail = shrinkage.Sum(s => s.TotalRetail);

        // 7. Inventory Grids
        var expiringProducts = await GetProductsExpiringSoonAsync(30);
        // Products expiring within 30 days and products with invalid pricing are passed through to
        // the dashboard unchanged.
        var invalidProducts = await GetProductsWithInvalidPricingAsync();

        // 8. Last 7 Days Sales Trend
        var salesLast7Days = await context.Invoices
            .AsNoTracking()
            .Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Status == InvoiceStatus.Active && !i.IsDeleted && i.Date >= today.AddDays(-6))
            .Select(i => new { i.Date, i.Total })
            .ToListAsync();

        // The 14-day set overlaps the 7-day set. Only its days from today-13 to today-7 are used,
        // for the prior-week series.
        var salesLast14Days = await context.Invoices
            .AsNoTracking()
            .Where(i => (_currentUserService.CurrentBranchId == null || i.BranchId == _currentUserService.CurrentBranchId) && i.Status == InvoiceStatus.Active && !i.IsDeleted && i.Date >= today.AddDays(-13))
            .Select(i => new { i.Date, i.Total })
            .ToListAsync();

        var trend = new List<SalesTrendPointDto>();

        // Builds seven points, for today-6 through today, oldest first. Matching is on the
        // calendar date of each invoice, and a day with no sales gets Sales 0.
        for (int i = 6; i >= 0; i--)
        {
            var d = today.AddDays(-i);
            var dayTotal = salesLast7Days
                .Where(x => x.Date.Date == d)
                .Sum(x => (decimal?)x.Total) ?? 0;

            trend.Add(new SalesTrendPointDto
            {
                Date = d,
                Sales = dayTotal,
                InvoicesCount = 1
            });
        }

        var weeklyTrend = new List<SalesTrendPointDto>();
        // The prior week, today-13 through today-7, is built the same way, so the two series can
        // be shown side by side.
        for (int i = 13; i >= 7; i--)
        {
            var d = today.AddDays(-i);
            var dayTotal = salesLast14Days
                .Where(x => x.Date.Date == d)
                .Sum(x => (decimal?)x.Total) ?? 0;

            weeklyTrend.Add(new SalesTrendPointDto
            {
                Date = d,
                Sales = dayTotal,
                InvoicesCount = 1
            });
        }

        // TotalRevenue is net of returns while ProfitMargin is over gross revenue. SevenDaysSales
        // equals the sum of the seven trend points.
        return new DashboardDto
        {
            TotalRevenue = netRevenue,
            TotalInvoices = invoicesCount,
            AverageInvoiceValue = avgInvoiceValue,
            TotalReturns = totalReturns,
            TotalProfit = grossProfit,
            OperationalExpenses = operationalExpenses,
            NetProfit = netProfit,
            RevenueThisMonth = revenueThisMonth,
            RevenueLastMonth = revenueLastMonth,
            ProfitMargin = profitMargin,
            SevenDaysSales = trend.Sum(t => t.Sales),
            RevenueGrowthPercentage = growth,
            TotalInventoryValue = totalStockValue,
            TodaySales = salesToday,
            TodayReturns = returnsToday,
            TodayInvoices = invoicesToday,
            YesterdaySales = salesYesterday,
            YesterdayReturns = returnsYesterday,
            YesterdayInvoices = invoicesYesterday,
            CustomerPayables = activeCustomerDebt,
            SupplierPayables = totalSupplierPayables,
            PurchaseSupplierPayables = purchaseSupplierPayables,
            CustomSupplierPayables = customSupplierPayables,
            TotalDamagedCost = totalDamagedCost,
            TotalDamagedRetail = totalDamagedRetail,
            InventoryStatus = inventoryStatus,
            ExpiringProducts = expiringProducts,
            InvalidPricingProducts = invalidProducts,
            SalesTrend = trend.OrderBy(t => t.Date).ToList(),
            WeeklyTrend = weeklyTrend.OrderBy(t => t.Date).ToList()
        };
    }

    /// <summary>
    /// Debit and credit totals per account over journal entries in the inclusive range. No branch
    /// filter is applied. Each account appears once, with 0 on a side that has no entries.
    /// </summary>
    public async Task<List<TrialBalanceDto>> GetTrialBalanceAsync(DateTime startDate, DateTime endDate)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        using var context = await _contextFactory.CreateDbContextAsync();
        // Only five columns are fetched. The grouping and the debit and credit split run in
        // memory.
        var entries = await context.JournalEntries
            .Include(ent => ent.Account)
            .Where(ent => ent.Date >= startDate && ent.Date <= endDate)
            .Select(ent => new { ent.AccountId, AccountCode = ent.Account.Code, AccountName = ent.Account.Name, ent.Type, ent.Amount })
            .ToListAsync();

        // The grouping key includes code and name as well as the id, so an account shows once per
        // distinct code and name pair. A null name gets the fallback label.
        var grouped = entries
            .GroupBy(e => new { e.AccountId, e.AccountCode, e.AccountName })
            .Select(g => new TrialBalanceDto
            {
                AccountCode = g.Key.AccountCode,
                AccountName = g.Key.AccountName ?? "حساب محذوف",
                TotalDebit = g.Where(x => x.Type == JournalEntryType.Debit).Sum(x => x.Amount),
                TotalCredit = g.Where(x => x.Type == JournalEntryType.Credit).Sum(x => x.Amount)
            })
            .ToList();
        return grouped;
    }

    /// <summary>
    /// Remaining quantity per product, bucketed by age in days from each batch's CreatedAt to
    /// asOfDate. The buckets are up to 30, over 30 to 60, over 60 to 90, and over 90. A batch 45
    /// days old falls in Age30To60. A batch created after asOfDate has a negative age and lands in
    /// Age0To30.
    /// </summary>
    public async Task<List<InventoryAgingReportDto>> GetInventoryAgingReportAsync(DateTime asOfDate)
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        // The product list is loaded before this method's own context is created.
        var products = await GetProductsAsync();
        using var context = await _contextFactory.CreateDbContextAsync();
        var batches = await context.PurchaseBatches
            .Include(b => b.PurchaseItem).ThenInclude(pi => pi.Purchase)
            .Where(b => b.RemainingQuantity > 0 && !b.IsDeleted)
            .ToListAsync();

        // Batches are matched per product in memory. Products whose TotalQuantity is zero or less
        // are dropped from the result.
        var aging = products.Select(p => {
            // Only batches from active purchases are counted. The batch query already excluded
            // depleted and soft-deleted batches.
            var pBatches = batches.Where(b => b.PurchaseItem.ProductId == p.Id && b.PurchaseItem.Purchase!.Status == PurchaseStatus.Active);
            return new InventoryAgingReportDto
            {
                ProductName = p.Name,
                Barcode = p.Barcode,
                Age0To30 = pBatches.Where(b => (asOfDate - b.CreatedAt).TotalDays <= 30).Sum(b => b.RemainingQuantity),
                Age30To60 = pBatches.Where(b => (asOfDate - b.CreatedAt).TotalDays > 30 && (asOfDate - b.CreatedAt).TotalDays <= 60).Sum(b => b.RemainingQuantity),
                Age60To90 = pBatches.Where(b => (asOfDate - b.CreatedAt).TotalDays > 60 && (asOfDate - b.CreatedAt).TotalDays <= 90).Sum(b => b.RemainingQuantity),
                AgeOver90 = pBatches.Where(b => (asOfDate - b.CreatedAt).TotalDays > 90).Sum(b => b.RemainingQuantity)
            };
        }).Where(x => x.TotalQuantity > 0).ToList();
        // Products appear in the order returned by GetProductsAsync.
        return aging;
    }

    /// <summary>
    /// Only customers with a positive CurrentDebt are listed. A customer with a credit, or a
    /// negative balance, is left out of both the list and the total.
    /// </summary>
    public async Task<CustomerAccountsReportDto> GetCustomerAccountsReportAsync()
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        var customers = await GetCustomersAsync();
        // The same filtered list feeds both TotalDebt and the rows, so the total always equals the
        // sum of the rows.
        var active = customers.Where(c => c.CurrentDebt > 0).ToList();
        return new CustomerAccountsReportDto
        {
            TotalDebt = active.Sum(c => c.CurrentDebt),
            Customers = active.Select(c => new CustomerAccountStatementDto { CustomerName = c.Name, Balance = c.CurrentDebt }).ToList()
        };
    }

    /// <summary>
    /// Stock value per warehouse location, as RemainingQuantity × CostPrice of the remaining
    /// batches from active purchases.
    /// </summary>
    public async Task<List<WarehouseZoneValueReportDto>> GetWarehouseZoneValueReportAsync()
    {
        _currentUserService.RequirePermission(UserPermissions.ReportsView);
        var locations = await GetLocationsAsync();
        using var context = await _contextFactory.CreateDbContextAsync();
        var batches = await context.PurchaseBatches
            .Include(b => b.PurchaseItem).ThenInclude(pi => pi.Purchase)
            .Where(b => b.RemainingQuantity > 0 && b.WarehouseLocationId != null && !b.IsDeleted)
            .ToListAsync();

        // Every location gets a row, including one with no stock, whose value is 0. Batches
        // without a location are excluded by the query.
        return locations.Select(loc => new WarehouseZoneValueReportDto
        {
            ZoneName = loc.Name,
            StockValue = batches.Where(b => b.WarehouseLocationId == loc.Id && b.PurchaseItem.Purchase!.Status == PurchaseStatus.Active).Sum(b => b.RemainingQuantity * b.CostPrice)
        }).ToList();
    }
}
