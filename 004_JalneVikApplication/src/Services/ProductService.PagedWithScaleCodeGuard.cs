/*
 * Returns one page of filtered, sorted products with optional totals, and holds private helpers
 * for checking scale codes, notifying promotion changes and detecting transaction history. The
 * paging method filters first, counts that filtered query, then sorts and pages it. Totals reuse
 * the unsorted filtered query, so they cover every match rather than just the page.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<ProductListPage> GetProductsPagedAsync(ProductListQuery query)
    {
        using var db = await _dbFactory.CreateDbContextAsync();

        var baseQuery = ApplyFilters(db, query);

        // Page is floored at 1 and size clamped to 1..200, e.g. Page 0 with PageSize 500 becomes
        // page 1 of 200 and skips (1-1)*200 = 0 rows.
        var page = Math.Max(1, query.Page);
        var pageSize = Math.Clamp(query.PageSize, 1, 200);

        // The count runs before Skip/Take, so TotalCount covers all filtered rows.
        var totalCount = await baseQuery.CountAsync();

        var ordered = ApplySorting(db, baseQuery, query.Sorts);

        var items = await ordered
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.Promotions)
            .Include(p => p.OpenedItems)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();

        var result = new ProductListPage { Items = items, TotalCount = totalCount };

        if (query.IncludeTotals)
        {
            result.Totals = await ComputeTotalsAsync(baseQuery, query.WholesaleCalculation);
        }

        return result;
    }

    private async Task EnsureScaleCodeUniqueAsync(JalneVikDbContext db, Product p)
    {
        // A blank code becomes null, which skips the duplicate check; trimming makes " 123 "
        // compare equal to "123".
        p.ScaleCode = string.IsNullOrWhiteSpace(p.ScaleCode) ? null : p.ScaleCode.Trim();
        const string errScaleCode = "Mã cân phải duy nhất trên toàn hệ thống (không trùng mã EAN hoặc mã khác).";
        const string msgDuplicateScale = "Mã cân đã được sử dụng cho sản phẩm khác.";
        // Excluding the product's own Id lets it be saved again with its unchanged code.
        if (p.ScaleCode is { } c0 && await db.Products.AnyAsync(x => x.ScaleCode == c0 && x.Id != p.Id))
            throw new ValidationException(new[] { new FluentValidation.Results.ValidationFailure(errScaleCode, _localizer.Get(msgDuplicateScale)) });
    }

    private async Task NotifyProductPromotionsChangedSafeAsync(int productId)
    {
        try
        {
            // Any failure here is swallowed, so the caller continues.
            await _promotionService.NotifyProductPromotionsChangedAsync(productId);
        }
        catch { }
    }

    private static async Task<bool> ProductHasTransactionHistoryAsync(JalneVikDbContext db, int productId)
    {
        // Each check returns on its first hit. Invoice lines count when the product is either the
        // sold item or its source.
        if (await db.InvoiceItems.AnyAsync(x => x.ProductId == productId || x.SourceProductId == productId)) return true;
        if (await db.PurchaseOrderItems.AnyAsync(x => x.ProductId == productId)) return true;
        if (await db.StockMovements.AnyAsync(x => x.ProductId == productId)) return true;
        return await db.OpenedProductItems.AnyAsync(x => x.ProductId == productId);
    }
}
