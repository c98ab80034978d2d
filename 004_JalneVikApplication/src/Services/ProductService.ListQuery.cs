/*
 * Lists catalogue products page by page and applies product rules for this part of ProductService.
 * QueryProductsAsync filters, counts, sorts and pages products from a fresh context, loading related
 * collections and optional totals. SaveProductAsync normalises the scale code and checks it is
 * unique, and IsProductInUseAsync reports whether any record refers to a product.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    private async Task SaveProductAsync(JalneVikDbContext db, Product product)
    {
        // Blank codes become null and others are trimmed, so " 12 " and "12" count as the same
        // code.
        product.ScaleCode = string.IsNullOrWhiteSpace(product.ScaleCode) ? null : product.ScaleCode.Trim();
        if (product.ScaleCode == null) return;

        var scaleCode = product.ScaleCode;
        // Excluding the product's own Id lets a saved product keep its unchanged code.
        var exists = await db.Products.AnyAsync(x =>
            x.ScaleCode == scaleCode && x.Id != product.Id);

        if (exists)
        {
            throw new ValidationException(new[]
            {
                new FluentValidation.Results.ValidationFailure(nameof(Product.ScaleCode), _localizer.Get("product.scaleCodeInUse"))
            });
        }
    }

    public async Task<ProductListPage> QueryProductsAsync(ProductListQuery query)
    {
        using var db = await _contextFactory.CreateDbContextAsync();

        var q = ProductFilter(db, query);

        // For example, Page 0 with PageSize 500 becomes page 1 of 200 items.
        var page = Math.Max(1, query.Page);
        var pageSize = Math.Clamp(query.PageSize, 1, 200);

        // The count is taken before paging, so TotalCount covers every matching product.
        var total = await q.CountAsync();

        var ordered = BuildSortedProducts(db, q, query.Sorts);

        var pageItems = await ordered
            .Include(x => x.Barcodes)
            .Include(x => x.Units)
            .Include(x => x.Promotions)
            .Include(x => x.OpenedItems)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();

        var result = new ProductListPage { Items = pageItems, TotalCount = total };

        if (query.IncludeTotals)
        {
            // Totals use the filtered query, not the page, so they span all matches.
            result.Totals = await ComputeTotalsAsync(q, query.WholesaleCalculation);
        }

        return result;
    }

    /// <summary>
    /// Checks each table in turn and stops at the first reference found.
    /// </summary>
    private static async Task<bool> IsProductInUseAsync(JalneVikDbContext db, int productId)
    {
        if (await db.InvoiceItems.AnyAsync(x => x.ProductId == productId || x.SourceProductId == productId))
            return true;

        if (await db.PurchaseOrderItems.AnyAsync(x => x.ProductId == productId))
            return true;

        if (await db.StockMovements.AnyAsync(x => x.ProductId == productId))
            return true;

        if (await db.OpenedProductItems.AnyAsync(x => x.ProductId == productId))
            return true;

        return false;
    }

    /// <summary>
    /// The query runs here, loading every matching product with its promotions and opened items,
    /// and all totals are then computed in memory.
    /// </summary>
    private static async Task<ProductListTotals> ComputeTotalsAsync(
      IQueryable<Product> query,
      bool isWholesale)
    {
        List<Product> items = await query.Include(pr => pr.Promotions).Include(pr => pr.OpenedItems).ToListAsync(default);
        decimal totalInv = 0M;
        decimal totalSales = 0M;
        decimal totalRemnants = 0M;
        int lowStockCount = 0;
        foreach (Product p in items)
        {
            // Stock equal to the minimum level also counts as low.
            if (p.Quantity <= p.MinStockLevel)
                lowStockCount++;
            // Remnant weight counts only for breakable bulk products; for any other product it is
            // zero.
            decimal remnantWeight = p.OpenedItems != null && p.IsBreakableBulk
                ? p.OpenedItems.Sum(o => o.RemainingWeight) : 0M;
            totalRemnants += remnantWeight;

            // For wholesale, the retail price is used whenever the wholesale price is zero or
            // less.
            decimal effectivePriceForInfo = isWholesale
                ? (p.EffectiveWholesalePrice > 0 ? p.EffectiveWholesalePrice : p.EffectiveRetailPrice)
                : p.EffectiveRetailPrice;

            decimal investment = p.Quantity * p.PurchasePrice;
            decimal salesValue = p.Quantity * effectivePriceForInfo;

            // Remnants count as fractions of a unit by product weight. For example, 2 units of
            // 1000 g with 500 g left gives 2.5 units, and a purchase price of 4 gives an
            // investment of 10.
            if (p.IsBreakableBulk && (p.WeightInGrams ?? 0m) > 0)
            {
                decimal remainingUnits = remnantWeight / (p.WeightInGrams ?? 1m);
                investment += remainingUnits * p.PurchasePrice;
                salesValue += remainingUnits * effectivePriceForInfo;
            }
            totalInv += investment;
            totalSales += salesValue;
        }
        // Money figures are rounded to 2 decimals only after summing, and profit uses the
        // unrounded totals. Remnants are grams divided by 1000, so 2500 g gives 2.5 kg.
        return new ProductListTotals()
        {
            TotalInvestment = Math.Round(totalInv, 2),
            TotalSalesValue = Math.Round(totalSales, 2),
            NetProfit = Math.Round(totalSales - totalInv, 2),
            LowStockCount = lowStockCount,
            WeightRemnantsKg = totalRemnants / 1000m
        };
    }
}
