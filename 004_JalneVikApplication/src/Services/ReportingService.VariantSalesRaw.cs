/*
 * Builds a per-variant sales report for a date range by loading sale lines and return lines in two
 * queries, turning returns into negative quantity, cost and revenue, and merging both into one
 * list. Grouping that list by product, variant and SKU nets returns against sales. Product names
 * come from a separate id lookup, and rows are ordered by net profit, highest first. One database
 * context serves all queries and is disposed when the call ends.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ReportingService : IReportingService
    {
        /// <summary>
        /// Completes at once with a new empty list; the dates are not read.
        /// </summary>
        public Task<List<SoldProductDto>> GetSalesAnalyticsAsync(DateTime startDate, DateTime endDate) =>
            Task.FromResult(new List<SoldProductDto>());

        public async Task<List<VariantSalesLineDto>> GetVariantSalesRawAsync(DateTime startDate, DateTime endDate)
        {
            // Every query below runs on this one context, which is disposed asynchronously when
            // the method exits.
            await using var db = await CreateDbAsync().ConfigureAwait(false);

            // Both date bounds are inclusive, and lines without a sale or variant are dropped.
            // Revenue is the stored line total, while cost is quantity times the cost recorded at
            // sale.
            var saleLines = await db.SaleItems.AsNoTracking()
                .Where(i =>
                    i.Sale != null &&
                    i.ProductVariant != null &&
                    i.Sale.SaleDate >= startDate &&
                    i.Sale.SaleDate <= endDate)
                .Select(i => new
                {
                    ProductId = (int)i.ProductVariant!.ProductId,
                    ProductName = i.ProductVariant!.Product != null
                        ? i.ProductVariant.Product.Name
                        : "",
                    VariantName = i.ProductVariant!.Name ?? "",
                    Sku = i.ProductVariant!.Sku ?? "",
                    Qty = (decimal)i.Quantity,
                    LineCost = (decimal)(i.Quantity * i.CostPriceAtTimeOfSale),
                    LineRevenue = (decimal)i.LineTotal
                })
                .ToListAsync().ConfigureAwait(false);

            // Returns are selected by return date, not by their sale's date. Their values are
            // negated, so 2 units returned at unit price 10 give Qty -2 and revenue -20.
            var returnLines = await db.SaleReturnItems.AsNoTracking()
                .Where(r =>
                    r.SaleReturn != null &&
                    r.SaleItem != null &&
                    r.SaleItem.ProductVariant != null &&
                    r.SaleReturn.ReturnDate >= startDate &&
                    r.SaleReturn.ReturnDate <= endDate)
                .Select(r => new
                {
                    ProductId = (int)r.SaleItem!.ProductVariant!.ProductId,
                    ProductName = r.SaleItem!.ProductVariant!.Product != null
                        ? r.SaleItem.ProductVariant.Product.Name
                        : "",
                    VariantName = r.SaleItem!.ProductVariant!.Name ?? "",
                    Sku = r.SaleItem!.ProductVariant!.Sku ?? "",
                    Qty = (decimal)-r.QuantityReturned,
                    LineCost = (decimal)-(r.QuantityReturned * r.CostPriceAtTimeOfSale),
                    LineRevenue = (decimal)-(r.QuantityReturned * r.UnitPriceAtTimeOfSale)
                })
                .ToListAsync().ConfigureAwait(false);

            // A shared tuple shape lets the two anonymous result types be merged into one list.
            var allRaw = new List<(int ProductId, string ProductName, string VariantName, string Sku, decimal Qty, decimal LineCost, decimal LineRevenue)>();
            allRaw.AddRange(saleLines.Select(s => ((int)s.ProductId, (string)s.ProductName, (string)s.VariantName, (string)s.Sku, (decimal)s.Qty, (decimal)s.LineCost, (decimal)s.LineRevenue)));
            allRaw.AddRange(returnLines.Select(r => ((int)r.ProductId, (string)r.ProductName, (string)r.VariantName, (string)r.Sku, (decimal)r.Qty, (decimal)r.LineCost, (decimal)r.LineRevenue)));

            // Names loaded here replace the names gathered above; any id missing from this lookup
            // is shown as "Unknown".
            var productNames = await db.Products.AsNoTracking()
                .Where(p => allRaw.Select(x => x.ProductId).Contains(p.Id))
                .Select(p => new { p.Id, p.Name })
                .ToDictionaryAsync(p => p.Id, p => p.Name).ConfigureAwait(false);

            // For example, sales of 5 units with revenue 50 and cost 30, plus a 1-unit return at
            // 10 costing 6, give QtySold 4, revenue 40, cost 24, NetProfit 16, ReturningCount 1
            // and ReturnAmt 10.
            var results = allRaw
                .GroupBy(x => new { x.ProductId, ProductName = productNames.TryGetValue(x.ProductId, out var n) ? n : "Unknown", x.VariantName, x.Sku })
                .Select(g => new
                {
                    g.Key.ProductId,
                    g.Key.ProductName,
                    g.Key.VariantName,
                    g.Key.Sku,
                    QtySold = g.Sum(x => x.Qty),
                    TotalRevenue = g.Sum(x => x.LineRevenue),
                    TotalCost = g.Sum(x => x.LineCost),
                    NetProfit = g.Sum(x => x.LineRevenue) - g.Sum(x => x.LineCost),
                    ReturningCount = g.Count(x => x.Qty < 0),
                    ReturnAmt = Math.Abs(g.Where(x => x.Qty < 0).Sum(x => x.LineRevenue))
                })
                .OrderByDescending(x => x.NetProfit)
                .Select(x => new VariantSalesLineDto(x.ProductId, x.ProductName, x.VariantName, x.Sku, x.QtySold, x.TotalRevenue, x.TotalCost, x.NetProfit, x.ReturningCount, x.ReturnAmt))
                .ToList();

            // The list is already sorted, so callers get the most profitable variants first.
            return results;
        }
    }
}
