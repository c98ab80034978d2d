using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ReportingService : IReportingService
    {
        private readonly IStringLocalizer _localizer;
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuthService _authService;

        public ReportingService(IDbContextFactory<JalneVikDbContext> contextFactory, IStringLocalizer localizer, IAuthService authService)
        {
            _localizer = localizer;
            _contextFactory = contextFactory;
            _authService = authService;
        }

        public async Task<DashboardDto> GetDashboardStatsAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            var now = DateTime.Now;
            var today = now.Date;
            var firstDayOfMonth = new DateTime(now.Year, now.Month, 1);

            // Availability reads from FactInventory (current branch from per-branch StockLevel),
            // not the global Product.StockQuantity.
            var storeId = _authService.CurrentStoreId;
            var branchId = _authService.CurrentBranchId;

            var invoicesQuery = context.Invoices.Where(i => !i.IsDeleted);

            // Credit — the SINGLE source of truth for who owes and how much.
            // FactInvoice on a non-payment invoice is never written, so every received/expected figure below
            // reads PaymentEntry (received) and CreditPlan.ExpectedProfit (expected). The per-invoice rule is
            // CreditProfitHelper's — one implementation for annual profit, drill-down and customer accounts.
            const PaymentType Credit = PaymentType.Credit;
            // today is read again below, after this call, which takes it by ref and may change it.
            // The revenue and invoice totals come back through out parameters.
            GetSalesSummaryAsync(ref today, ref firstDayOfMonth, ref now, storeId, out var totalRevenue, out var totalInvoices);
            List<int> creditCustomerIds = invoicesQuery
                .Where(i => i.PaymentType == Credit && i.CustomerId.HasValue)
                .Select(i => i.CustomerId.Value).Distinct().ToList();
            // With no credit customers the Customers query is skipped and the array is empty, so
            // customersUsed is 0.
            Customer[] creditCustomers = creditCustomerIds.Count == 0
                ? Array.Empty<Customer>() : context.Customers.Where(c => creditCustomerIds.Contains(c.Id)).ToArray();

            // Per-customer owed, tagged with how the outstanding is computed (header balance vs sum-of-items).
            var owedPerCustomer = await LoadOwedPerCustomerAsync(context, creditCustomerIds);
            List<CreditInvoiceRow> credits = await LoadCreditInvoicesAsync(context, invoicesQuery.Where(i => i.PaymentType == Credit));
            decimal invoicedCredit = credits.Sum(x => x.Total);
            decimal totalOwed = credits.Sum(x => x.Owed);
            decimal expectedCreditProfit = credits.Sum(x => x.Profit);
            // Today means any invoice dated from local midnight onward, later dates included, of
            // any payment type. Intersecting with the credit rows leaves only today's credit
            // invoices.
            var todayInvoiceIds = invoicesQuery.Where(i => i.Date >= today).Select(i => i.Id).ToList();
            decimal todayCreditTotal = credits.Where(x => todayInvoiceIds.Contains(x.Id))
                .Sum(x => x.Total);
            decimal todayCreditProfit = credits.Where(x => todayInvoiceIds.Contains(x.Id))
                .Sum(x => x.Profit);

            // The storage/retail/update/customer "used" figures below feed the dashboard
            // status bar only — never the income figures.

            // Storage Calculation (SQLite) — scoped to the active customer DB, not the entire folder.
            long databaseSize = 0;
            var currentDbFile = _authService.CurrentDbPath; // e.g. data/customer/base.db
            if (!string.IsNullOrEmpty(currentDbFile) && File.Exists(currentDbFile))
                databaseSize = new FileInfo(currentDbFile).Length;
            // Bytes to GiB, rounded to two decimals: 536,870,912 bytes give 0.5. A missing or
            // empty path leaves the size at 0.
            var storageUsed = Math.Round(databaseSize / (1024.0 * 1024.0 * 1024.0), 2);

            // Retail Sales Calculation — available stock from FactInventory.
            var productsQuery = context.Products.AsNoTracking().Where(p => !p.IsDeleted);
            var fiQ2 = context.FactInventories.AsNoTracking().Where(f => f.IsActive);
            if (branchId.HasValue) fiQ2 = fiQ2.Where(f => f.BranchId == branchId.Value);
            // A product counts when its active inventory rows, for the current branch or for all
            // branches when none is set, sum above zero. Products without rows sum to null, become
            // 0 and are not counted. Across all branches, a negative quantity in one branch
            // offsets a positive one elsewhere.
            int retailSales = productsQuery.Count(p => (fiQ2.Where(f => f.ProductId == p.Id).Sum(f => (int?)f.QtyAvailable) ?? 0) > 0);

            // Update Calculation
            var settings = AppSettings.Current;
            var lastUpdate = settings.LastUpdateCheck ?? DateTime.MinValue;
            // Days since the last update check, to one decimal. With no check recorded the span
            // runs from DateTime.MinValue, so the value is very large and the remaining percentage
            // clamps to 0. A gap of 25 days gives 25.0 and 75 percent remaining.
            var updateUsed = Math.Round((DateTime.Now - lastUpdate).TotalDays, 1);

            // Customers Calculation — header balance, EXCLUDING soft-deleted invoices.
            var customersUsed = creditCustomers.Sum(c => c.Balance);

            // Storage percentage is used GiB over a fixed 64, capped at 100, so 0.5 GiB gives
            // about 0.78.
            return new DashboardDto
            {
                // Total — every payment type, no filter (SQL port).
                TotalRevenue = totalRevenue,
                // Exactly the invoices that make up the "Total" card: every non-deleted invoice.
                TotalInvoices = invoicesQuery.Count(),

                TotalArchived = invoicesQuery.Where(i => i.IsCommitted).Sum(i => i.TotalTTC),
                // Credit — expected vs received, both by payment type.
                InvoicedCredit = invoicedCredit,
                OutstandingAmount = totalOwed,
                ExpectedCreditProfit = expectedCreditProfit,
                TodayCredit = todayCreditTotal,
                TodayCreditProfit = todayCreditProfit,
                // Legacy credit card — owed today only, unchanged.
                TotalCredit = totalOwed,

                RetailSales = retailSales,
                StorageUsed = storageUsed,
                StorageTotal = 64, // The app has 64GB total
                StoragePercentage = Math.Min(100, (storageUsed / 64.0) * 100),
                UpdateUsed = updateUsed,
                UpdateTotal = 100, 
                UpdatePercentage = Math.Min(100, Math.Max(0, ((100 - updateUsed) / 100.0) * 100)), // Shows remaining
                CustomersUsed = customersUsed,
                // Denominator includes Credit, so this is the share of ALL sales that are credit.
                CreditPercentage = context.Invoices.Where(i => !i.IsDeleted && i.PaymentType == Credit)
                        .Sum(i => i.TotalTTC) * 100m / Scalar.Nonzero(
                            context.Invoices.Where(i => !i.IsDeleted).Sum(i => i.TotalTTC)),
                UpdateDate = lastUpdate,
                SyncStatus = settings.SyncStatus ?? "متوقف",
                LastSyncSuccess = settings.LastSyncSucceeded,
                LastSyncFailed = settings.LastSyncFailed,
                LastSyncError = settings.LastSyncError,
            };
        }

        /// <summary>AI / deep analytics bundle for the printable Analytics page (scoped like dashboard stats).</summary>
        public async Task<AnalyticsDataDto> GetAnalyticsDataAsync(DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            int? storeId = _authService.CurrentStoreId;
            // Normalise inclusive range using the same Date-of-stored-value convention as InvoiceItem
            // rows (Entry.Date stores calendar dates at local midnight, not incident times).
            var startD = start.Date;
            var endD = end.Date;
            var wideQuery = context.InvoiceItems
                .Where(ii => !ii.Invoice.IsDeleted && ii.Invoice.Type == InvoiceType.Invoice && ii.Invoice.Status == InvoiceStatus.Archived)
                .Where(ii => ii.Product.Reference != ProductCatalog.ShippingServiceReference)
                .Where(ii => ii.Invoice.Date.Date >= startD && ii.Invoice.Date.Date <= endD);
            if (storeId.HasValue)
                wideQuery = wideQuery.Where(ii => ii.Invoice.StoreId == storeId.Value);

            // Price history is a distinct list of actual commercial unit selling prices used in sold lines.
            // Fetch only two columns and de-dup in memory (the provider has no table-valued DISTINCT-by-key
            // translation that is both simple and safe; the filter already caps the row count).
            var priceRows = await wideQuery.Select(ii => new
            {
                P = ii.SellingPriceHT ?? 0m,
            }).ToListAsync();
            // Null prices arrive as 0 and so appear as a 0 point. The list runs highest price
            // first, and every point carries the same metric name.
            var priceHistory = priceRows
                .Select(x => x.P)
                .Distinct()
                .OrderByDescending(x => x)
                .Select(x => new PriceHistoryPointDto
                {
                    MetricName = _localizer.Get(JalneVik.Core.Localization.LocalizationKeys.App_Report_HeaderSellingPrice),
                    Value = x,
                })
                .ToList();

            // Single point-forecast for the next 30 days (mean of qty × avg profit/unit over the report range).
            const int horizonDays = 30;
            // Trims the end back one day at a time until the range spans at most 30 days, keeping
            // the start. For 1 Jan to 15 Mar, endD stops at 31 Jan, and the exclusive end passed
            // below is 1 Feb, so 31 calendar days are read. A start after the end is left as it
            // is.
            while ((endD - startD).TotalDays > horizonDays && endD > startD)
                endD = endD.AddDays(-1);
            var forecast = await LoadDailySalesAsync(context, startD, endD.AddDays(1))
                .ConfigureAwait(false);
            decimal totalSold = 0, profitPoolSum = 0;
            for (int i = 0; i < forecast.Count; i++)
            {
                var n = forecast[i];
                totalSold += n.Quantity;
                profitPoolSum += n.Profit;
            }
            SalesTrendPointDto? forecastPoint = null;
            // With no daily rows there is no forecast and the result carries null. The averages
            // divide by the number of rows returned, not by the days in the range: 8 rows
            // totalling 40 units and 200 profit give 5 and 25.
            if (forecast.Count > 0)
            {
                decimal avgQty = totalSold / forecast.Count;
                decimal avgPr = profitPoolSum / forecast.Count;
                // The projected point is dated 30 days after the trimmed end, not after the
                // requested end.
                forecastPoint = new SalesTrendPointDto
                {
                    Date = endD.Date.AddDays(horizonDays),
                    Quantity = avgQty,
                    Profit = avgPr,
                    IsProjected = true,
                };
            }
            return new AnalyticsDataDto
            {
                PriceHistory = priceHistory,
                SalesForecast = forecastPoint,
            };
        }

        public async Task<List<SoldProductDto>> GetSoldProductsAsync(DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            var storeId = _authService.CurrentStoreId;

            var q = context.InvoiceItems
                .Where(ii => !ii.Invoice.IsDeleted && ii.Invoice.Type == InvoiceType.Invoice && ii.Invoice.Status == InvoiceStatus.Archived)
                .Where(ii => ii.Product.Reference != ProductCatalog.ShippingServiceReference)
                .Where(ii => ii.Invoice.Date >= start && ii.Invoice.Date <= end);

            if (storeId.HasValue) q = q.Where(ii => ii.Invoice.StoreId == storeId.Value);
            // pricePre is null for lines without a product and for component lines. Those lines
            // take the product's current PriceHT for revenue and add no profit. Otherwise pricePre
            // = UnitPriceET + AddS, so 90 + 10 gives 100, and 3 sold at a purchase price of 60
            // yield 3 × (100 − 60) = 120 profit.
            var productStats = (await q
                    .Select(ii => new {
                       ii.ProductId, ii.Product.Reference, ii.Product.AxsCategoriesProduit.Name, ii.Product.PurchasePriceHT, ii.Product.PriceHT,
                       ii.ReturnedQuantity,
                       ii.Invoice.Date, ii.Invoice.PaymentType, ii.FreeQuantity,
                       // AddS/MinT/MulT (price modifiers) are stored already combined into UnitPriceET
                       // AND into ProfitHT on save (recompute adds the modifier back into the profit), so
                       // AddS is added EXACTLY ONCE, right here, to rebuild the pre-modifier price that the
                       // profit is measured from. Multiplying by AddS instead was the cause of the repeated
                       // "exponential" profit growth: the general rule profit = ET − AddS·cost overshoots by
                       // (AddS−1)·ET once, and (AddS−1)·MulT·ET compounds per line. Until the save path is
                       // regenerated to expose a per-unit pre-modifier profit, this additive rebuild is the
                       // only non-double-counting reconstruction.
                       pricePre = ii.ProductId == null || ii.SourceProductId != null
                           ? null
                           : ((decimal?)(ii.UnitPriceET + ii.AddS))
                    })
                    .ToListAsync())
                    .GroupBy(x => new { x.ProductId, x.Reference, x.Name, x.PurchasePriceHT, x.PriceHT })
                    .Select(g => {
                        // Only Cash and Credit rows are summed. Lines with any other payment type
                        // stay in the group but add nothing to quantity, revenue or profit.
                        var cashRows = g.Where(x => x.PaymentType == PaymentType.Cash).ToList();
                        var creditRows = g.Where(x => x.PaymentType == PaymentType.Credit).ToList();
                        return new {
                            ProductId = g.Key.ProductId,
                            Reference = g.Key.Reference ?? string.Empty,
                            Name = g.Key.Name ?? string.Empty,
                            CashQuantity = cashRows.Sum(x => x.ReturnedQuantity + x.FreeQuantity),
                            CashRevenue = cashRows.Sum(x => (decimal)(x.ReturnedQuantity + x.FreeQuantity) * (x.pricePre ?? x.PriceHT)),
                            CreditQuantity = creditRows.Sum(x => x.ReturnedQuantity + x.FreeQuantity),
                            CreditRevenue = creditRows.Sum(x => (decimal)(x.ReturnedQuantity + x.FreeQuantity) * (x.pricePre ?? x.PriceHT)),
                           // Per-line profit × the same sold quantity this revenue is built with (cash or
                           // credit), so the per-product Profit column matches the Category profit column.
                           CashProfit = cashRows.Sum(x => x.pricePre.HasValue ? (decimal)(x.ReturnedQuantity + x.FreeQuantity) * (x.pricePre.Value - x.PurchasePriceHT) : 0m),
                           CreditProfit = creditRows.Sum(x => x.pricePre.HasValue ? (decimal)(x.ReturnedQuantity + x.FreeQuantity) * (x.pricePre.Value - x.PurchasePriceHT) : 0m)
                        };
                    })
                    .ToList();

            // Barcode is fetched with a separate query for each result row while the context is
            // still open. A product with no barcode gives an empty string.
            var resultData = productStats.Select(x => new SoldProductDto {
                ProductId = x.ProductId,
                Reference = x.Reference,
                Name = x.Name,
                Barcode = context.Products.Where(p => p.Id == x.ProductId).Select(p => p.Barcode ?? "").FirstOrDefault() ?? string.Empty,
                TotalQuantity = x.CashQuantity + x.CreditQuantity,
                TotalSales = x.CashRevenue + x.CreditRevenue,
                CashSales = x.CashRevenue,
                CreditSales = x.CreditRevenue,
                CashQuantity = x.CashQuantity,
                CreditQuantity = x.CreditQuantity,
                // The per-product profit column shows COMMITTED profit only (cash + credit alike) —
                // it is never the committed + pending/forecast figure.
                TotalProfit = x.CashProfit + x.CreditProfit,
               ExpectedCreditProfit = x.CreditProfit,
            }).ToList();

            return resultData;
        }

        public async Task<List<PricePointDto>> GetProductPriceHistoryAsync(int productId, int? unitId, DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var storeId = _authService.CurrentStoreId;
            // Normalise once: invoice rows are stored at their calendar-day midnight, so an inclusive
            // range must start at Date-of-start and end the day after Date-of-end. A full-timestamp
            // ii.Invoice.Date <= end misses any sale later on the final day.
            var s = start.Date;
            var e = end.Date.AddDays(1);

            var q = context.InvoiceItems
                .Where(ii => !ii.Invoice.IsDeleted && ii.Invoice.Type == InvoiceType.Invoice && ii.Invoice.Status == InvoiceStatus.Archived)
                .Where(ii => ii.ProductId == productId && ii.Invoice.Date >= s && ii.Invoice.Date < e);
            // Without a unit id, lines of every unit are returned.
            if (unitId.HasValue) q = q.Where(ii => ii.UnitId == unitId.Value);
            if (storeId.HasValue) q = q.Where(ii => ii.Invoice.StoreId == storeId.Value);
            return await q.OrderBy(ii => ii.Invoice.Date)
                .Select(ii => new PricePointDto
                {
                    // CRITICAL: AddS/MinT are pessimistic recovery markup. The profit
                    // reporting formula is Q * (P - A), where A is the avg purchase cost.
                    // SellingPrice and AdjustedPurchasePrice MUST remain pure — stamped
                    // here BEFORE any AddS/MinT modifiers — or profit gets instantly skewed.
                    Quantity = (ii.ReturnedQuantity + ii.FreeQuantity),
                    // Zero-division guard (legacy rows that predate the purchase-price stamping
                    // arrive here as 0) — Scalar.Nonzero yields 1 for a genuine zero cost and returns the
                    // actual non-zero average untouched, so established unit costs are never padded.
                    UnitCost = Scalar.Nonzero(ii.PurchasePriceHT),
                    SellingPrice = ii.UnitPriceET,
                    OriginalSellingPrice = ii.OriginalUnitPriceHT,
                    Date = ii.Invoice.Date,
                    InvoiceType = _localizer.Get(LocalizationKeysExt.InvoiceTypeInvoice)
                }).ToListAsync();
        }

        public async Task<List<SalesTrendPointDto>> GetCustomerBehaviorAsync(int customerId, DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // Same inclusive-day normalisation as GetProductPriceHistoryAsync.
            var s = start.Date;
            var e = end.Date.AddDays(1);
            // The range is applied by year only, so every month of each year from s.Year through
            // e.Year is returned. For example, 10 Mar to 2 May 2024 yields all of 2024.
            return await context.Set<CustomerSalesTrendView>()
                .Where(x => x.CustomerId == customerId && x.Year >= s.Year && x.Year <= e.Year)
                // Group by a *calendar* year-month in the database on the two numeric columns
                // and assemble the labeled DateTime client-side (one labeled point per calendar month).
                .GroupBy(x => new { x.Year, x.Month })
                .Select(g => new { g.Key.Year, g.Key.Month, Quantity = g.Sum(x => x.Quantity), Profit = g.Sum(x => x.Profit) })
                .ToListAsync()
                .ContinueWith(t => t.Result.Select(x => new SalesTrendPointDto
                {
                    Date = new DateTime(x.Year, x.Month, 1),
                    Label = $"{x.Year}-{x.Month:00}",
                    Quantity = x.Quantity,
                    Profit = x.Profit
                }).OrderBy(x => x.Date).ToList());
        }

        public async Task<List<VariantSalesLineDto>> GetVariantSalesAsync(DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var storeId = _authService.CurrentStoreId;
            var q = context.InvoiceItems
                .Where(ii => !ii.Invoice.IsDeleted && ii.Invoice.Type == InvoiceType.Invoice && ii.Invoice.Status == InvoiceStatus.Archived)
                .Where(ii => ii.Invoice.Date >= start && ii.Invoice.Date <= end);
            if (storeId.HasValue) q = q.Where(ii => ii.Invoice.StoreId == storeId.Value);

            // Each line's realized price is UnitPriceET minus AddS.
            // Component lines (source product / service item) and shipping lines stay outside product reporting.
            var rows = await q.Select(ii => new
            {
                VariantId = ii.ProductId,
                VariantReference = ii.Product.Reference,
                Size = ii.Product.AxsPartTaille != null ? ii.Product.AxsPartTaille.Name : null,
                Color = ii.Product.AxsPartModele != null ? ii.Product.AxsPartModele.Name : null,
                ProductName = ii.Product.Name,
                ii.ReturnedQuantity,
                ii.FreeQuantity,
                UnitPriceET = ii.UnitPriceET,
                AddS = ii.AddS,
                PurchasePriceHT = ii.Product.PurchasePriceHT,
                ii.ProductId,
                ii.SourceProductId,
                ii.SourceServiceItemId,
                ii.Product.Reference,
            })
                .Where(x => x.VariantId != null && x.SourceProductId == null &&
                    x.SourceServiceItemId == null && x.Reference != ProductCatalog.ShippingServiceReference)
                .ToListAsync();

            // Grouping runs in memory after the filtered rows load. With 2 sold at UnitPriceET 55,
            // AddS 5 and purchase price 30, TotalET is 2 × 50 = 100 and TotalProfit is 2 × 20 =
            // 40. Rows come out by quantity, highest first.
            var grouped = rows
                .GroupBy(x => new { x.VariantId, x.VariantReference, x.Size, x.Color, x.ProductName })
                .Select(g => new VariantSalesLineDto
                {
                    VariantId = g.Key.VariantId,
                    VariantReference = g.Key.VariantReference,
                    Size = g.Key.Size,
                    Color = g.Key.Color,
                    ProductName = g.Key.ProductName,
                    Quantity = g.Sum(x => (decimal?)(x.ReturnedQuantity + x.FreeQuantity)) ?? 0,
                    // Real sold ET minus the AddS consumed by the header ET — stored UnitPriceET is
                    // already the combined amount, so only AddS is pure added markup.
                    TotalET = g.Sum(x => ((decimal?)(x.ReturnedQuantity + x.FreeQuantity) ?? 0) * (x.UnitPriceET - x.AddS)),
                    // Per line (sold × (price − cost)) summed, so the "Sales by Variant" table
                    // and the per-product summary agree.
                    TotalProfit = g.Sum(x => ((decimal?)(x.ReturnedQuantity + x.FreeQuantity) ?? 0) * (x.UnitPriceET - x.AddS - x.PurchasePriceHT)),
                })
                .OrderByDescending(d => d.Quantity)
                .ToList();
            return grouped;
        }

        /// <summary>
        /// Only entries keyed to this customer are summed, so a customer with no plans returns 0.
        /// </summary>
        public async Task<decimal> GetCustomerExpectedProfitAsync(int customerId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // Committed sendings only. WHOLE plan header: unpaid + Scheduled + Overdue. Kept for
            // callers that want a single per-customer number.
            return CreditProfitHelper.ExpectedForPlans(
                        context.Invoices.Where(i => i.CustomerId == customerId),
                        context.Payments, context.CreditPlans,
                        context.Invoices.Where(i => !i.IsDeleted))
                    .Where(x => x.Key == customerId)
                    .Sum(x => x.Value);
        }

        /// <summary>
        /// Per-customer accounts: same invoice snapshot, same turnover/profit/receipt-mix
        /// aggregates, same expected-profit remainder.
        /// </summary>
        public async Task<CustomerAccountsReportDto> GetCustomerAccountsAsync(DateTime start, DateTime end)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // Every non-deleted customer gets a row, ordered by name, whether or not it had
            // activity in the range. Customers without data keep zero payments, null dates and
            // zero profit.
            var rows = await context.Customers.AsNoTracking().Where(c => !c.IsDeleted).OrderBy(c => c.Name).ToListAsync();
            // Left as IQueryable so it joins the next query as a subquery. The range only chooses
            // which customers are looked up.
            IQueryable<int?> invoicedCustomerIds = context.Invoices.Where(i => i.Date >= start && i.Date <= end && !i.IsDeleted)
                          .Select(i => i.CustomerId).Distinct();

            // First and last dates span all of a chosen customer's non-deleted invoices, not only
            // those inside the range.
            Dictionary<int, (DateTime? First, DateTime? Last)> transactionDates = await context.Invoices.AsNoTracking()
                .Where(i => !i.IsDeleted && i.CustomerId.HasValue && invoicedCustomerIds.Contains(i.CustomerId))
                .GroupBy(i => i.CustomerId!.Value)
                .Select(g => new { CustomerId = g.Key, First = g.Min(i => (DateTime?)i.Date), Last = g.Max(i => (DateTime?)i.Date) })
                .ToDictionaryAsync(x => x.CustomerId, x => (x.First, x.Last));

            var paidInvoices = context.Payments.Where(p => !p.IsDeleted && p.Invoice.Date >= start);
            // DateTime.MaxValue as end means no upper bound on the invoice date.
            if (end != DateTime.MaxValue) paidInvoices = paidInvoices.Where(p => p.Invoice.Date <= end);
            IQueryable<int?> payingCustomerIds = paidInvoices
                .Select(p => p.Invoice.CustomerId).Distinct();

            // Once a customer is chosen, the method totals cover all of its non-deleted payments,
            // whatever the invoice date.
            Dictionary<int, PaymentBreakdown> paymentsByCustomer = await context.Payments.AsNoTracking()
                .Where(p => !p.IsDeleted && p.Invoice.CustomerId.HasValue && payingCustomerIds.Contains(p.Invoice.CustomerId))
                .GroupBy(p => p.Invoice.CustomerId!.Value)
                .Select(g => new PaymentBreakdown(
                    g.Key,
                    g.Where(p => p.Method == PaymentMethod.Cash).Sum(p => p.Amount),
                    g.Where(p => p.Method == PaymentMethod.Card).Sum(p => p.Amount),
                    g.Where(p => p.Method == PaymentMethod.BankTransfer).Sum(p => p.Amount),
                    g.Sum(p => p.Amount)))
                .ToDictionaryAsync(x => x.CustomerId);

            // With no customers both the score and expected-profit lookups are skipped, and every
            // row falls back to 0.
            Dictionary<int, double> creditScores = rows.Count == 0
                ? new Dictionary<int, double>()
                : await CreditScoreHelper.GetScoresAsync(context, rows.Select(r => r.Id).ToList(),
                        invoices: context.Invoices.Where(i => !i.IsDeleted && i.Date <= end));

            // Single expected-profit pass (internally chunks customers per query).
            Dictionary<int, decimal> expectedProfits = rows.Count == 0
                ? new Dictionary<int, decimal>()
                : CreditProfitHelper.ExpectedForPlans(rows.Select(r => r.Id).ToList(),
                    context.Invoices.Where(i => !i.IsDeleted && i.Date <= end), context.Payments, context.CreditPlans);

            return new CustomerAccountsReportDto
            {
                Rows = rows.Select(c =>
                {
                    // A miss leaves dates as (null, null) and payments as null, which the row maps
                    // to empty dates and zero amounts.
                    transactionDates.TryGetValue(c.Id, out (DateTime? First, DateTime? Last) dates);
                    paymentsByCustomer.TryGetValue(c.Id, out PaymentBreakdown? payments);
                    return new CustomerAccountRowDto
                    {
                        Id = c.Id,
                        Name = c.Name,
                        Phone = c.PhoneHistory,
                        Balance = c.Balance,
                        CreditLimit = c.CreditLimit,
                        FirstTransactionDate = dates.First,
                        LastTransactionDate = dates.Last,
                        SourceExpenseId = c.SourceExpenseId,
                        SourceFormerEmployeeCode = c.SourceFormerEmployeeCode,
                        SourceFormerEmployeeName = c.SourceFormerEmployeeName,
                        SourceFormerEmployeeType = c.SourceFormerEmployeeType,
                        IsLinkedExpense = c.SourceExpenseId is not null,
                        IsLinkedFormerEmployee =
                            c.SourceExpenseId is null && (c.SourceFormerEmployeeCode is not null ||
                                c.PhoneHistory == FormerEmployeeExchangeService.ErpAccountPhoneHistory),
                        Cash = payments?.Cash ?? 0,
                        Card = payments?.Card ?? 0,
                        Virement = payments?.Virement ?? 0,
                        PaymentTotal = payments?.Total ?? 0,
                        PaymentCount = payments?.Count ?? 0,
                        // Same header-balance score as the credit profit percentage.
                        CreditScore = creditScores.TryGetValue(c.Id, out double score) ? score : 0,
                        // Υπολογίζεται μόνο όταν ζητηθεί, γιατί είναι N+1 query.
                        Turnover = 0,
                        TurnoverProfitPercentage = 0,
                        ReportProfit = expectedProfits.TryGetValue(c.Id, out decimal expected) ? expected : 0,
                    };
                }).ToList(),
            };
        }

        public async Task<List<SalesReportDto>> GetSalesByDateRangeAsync(DateTime start, DateTime end, bool includeDeleted = false)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            int? storeId = _authService.CurrentStoreId;
            var q = CachedQueryService.BaseInvoiceQuery(context.Invoices, includeDeleted)
                              .Where(i => i.Date >= start && i.Date <= end);
            if (storeId.HasValue) q = q.Where(i => i.StoreId == storeId.Value);

            var loadedSales = await q.ToListAsync();
            return loadedSales.Select(i => new SalesReportDto { Date = i.Date, Reference = i.Reference, CustomerName = i.Customer?.Name, Total = i.TotalTTC, Status = i.Status }).ToList();
        }

        /// <summary>
        /// Component lines (with a source product or service item) count only on Active,
        /// non-deleted invoices. Plain lines are kept unless they carry the shipping or
        /// manual-discount reference. They get no invoice status or deletion check here, so callers
        /// apply those.
        /// </summary>
        private static IQueryable<InvoiceItem> FilterReportableItems(IQueryable<InvoiceItem> items)
        {
            return items.Where(ii =>
                ((ii.SourceProductId != null || ii.SourceServiceItemId != null) && ii.Invoice.Status == InvoiceStatus.Active && !ii.Invoice.IsDeleted)
                || (ii.SourceProductId == null && ii.SourceServiceItemId == null
                    && ii.Product.Reference != ProductCatalog.ShippingServiceReference
                    && ii.Product.Reference != ProductCatalog.ManualDiscountReference));
        }

        /// <summary>
        /// A positive key selects a product: its own plain lines plus every component line whose
        /// source is that product. Zero or a negative key selects service-item component lines by
        /// the negated id, so −7 matches SourceServiceItemId 7 and 0 matches id 0.
        /// </summary>
        private static IQueryable<InvoiceItem> FilterBySellableKey(IQueryable<InvoiceItem> items, int sellableKey)
        {
            int serviceItemId = -sellableKey;
            if (sellableKey <= 0)
            {
                return items.Where(ii => ii.SourceProductId == null && ii.SourceServiceItemId == serviceItemId);
            }
            return items.Where(ii => ii.SourceProductId == sellableKey
                || (ii.SourceProductId == null && ii.SourceServiceItemId == null && ii.ProductId == sellableKey));
        }

        /// <summary>
        /// Returns zero profit only when a reversal exists, exactly cancels a positive total, and
        /// the date is on or after the cutoff (or there is no cutoff). Otherwise the profit passes
        /// through. With total 120 and reversal −120 the result is 0, while a reversal of −100, a
        /// zero total, or a date before the cutoff keeps the profit.
        /// </summary>
        internal static decimal ProfitUnlessReversed(decimal total, decimal profit, decimal? reversal, DateTime date, DateTime? cutoff)
        {
            if (reversal.HasValue && (!cutoff.HasValue || date >= cutoff.Value) && total > 0m && reversal.Value == -total)
                return 0m;
            return profit;
        }

        /// <summary>
        /// 0–30 days map to 0, 31–60 to 1, 61–90 to 2, and over 90 to 3. Zero and negative days
        /// fall in bucket 0.
        /// </summary>
        internal static int AgingBucket(int days)
        {
            if (days > 90) return 3;
            if (days > 60) return 2;
            if (days > 30) return 1;
            return 0;
        }

        /// <summary>
        /// Ties return the second argument.
        /// </summary>
        internal static DateTime Later(DateTime first, DateTime second)
        {
            return first > second ? first : second;
        }

        /// <summary>
        /// The given unit name is used only when the conversion factor is above 1 and the name is
        /// not blank. Otherwise the base unit name applies. Entries merge by name and factor, so
        /// ("Box", 12, 3) then ("Box", 12, 2) leave one entry of 5.
        /// </summary>
        internal static void AddSoldUnit(SoldProductDto product, string unitName, decimal conversionFactor, decimal quantity)
        {
            var name = conversionFactor > 1m && !string.IsNullOrWhiteSpace(unitName) ? unitName : product.BaseUnitName;
            var unit = product.Units.FirstOrDefault(u => u.UnitName == name && u.ConversionFactor == conversionFactor);
            if (unit == null)
            {
                unit = new SoldUnitDto { UnitName = name, ConversionFactor = conversionFactor };
                product.Units.Add(unit);
            }
            unit.Quantity += quantity;
        }

        private sealed partial record CreditInvoiceRow(int Id, PaymentType PaymentType, decimal Total, decimal Profit, decimal Owed);
    }
}
