/*
 * Lists catalogue products page by page and applies product rules for this part of ProductService.
 * GetPagedAsync filters, counts, sorts and pages products from a fresh context, loading related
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
    private async Task ProcessAsync(int productId)
    {
        try
        {
            await changeNotifier.NotifyProductPromotionsChangedAsync(productId);
        }
        catch
        {
            // Do not block the write flow if the notification fails.
        }
    }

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
                new FluentValidation.Results.ValidationFailure(nameof(Product.ScaleCode), localizer.Get("product.scaleCodeInUse"))
            });
        }
    }

    public async Task<ProductListPage> GetPagedAsync(ProductListQuery query)
    {
        using var db = await contextFactory.CreateDbContextAsync();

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
}
