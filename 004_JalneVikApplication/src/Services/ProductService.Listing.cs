/*
 * The parts of ProductService that the kept copy (.Catalog) lacks and IProductService names: the filter
 * and the sort order of the paged product list (QueryProductsAsync in .ListQuery), the scale-code lookups
 * and the two display flags. Scale-code bodies as in the .CoreModelsCopy file; the flags write the fields the
 * entities have (Product.IsUnavailable/UnavailableSince, Promotion.IsHiddenFromDisplay).
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    /// <summary>
    /// Applies every switch of the query. Status "Archived" lists archived products only; any
    /// other status lists the ones not archived.
    /// </summary>
    private static IQueryable<Product> ProductFilter(JalneVikDbContext db, ProductListQuery query)
    {
        var q = db.Products.AsNoTracking()
            .Where(p => query.Status == "Archived" ? p.IsDeleted : !p.IsDeleted);

        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            var term = query.Search.Trim();
            q = q.Where(p =>
                EF.Functions.Like(p.Name, $"%{term}%") ||
                (p.Reference != null && EF.Functions.Like(p.Reference, $"%{term}%")) ||
                p.Barcodes.Any(b => EF.Functions.Like(b.Barcode, $"%{term}%")) ||
                p.Units.Any(u => u.Barcode != null && EF.Functions.Like(u.Barcode, $"%{term}%")));
        }

        if (query.TrackedStockOnly) q = q.Where(p => p.TrackStock);
        if (query.LowStockOnly) q = q.Where(p => p.Quantity <= p.MinStockLevel);
        if (query.OutOfStockOnly) q = q.Where(p => p.Quantity <= 0);

        if (query.CategoryId.HasValue) q = q.Where(p => p.CategoryId == query.CategoryId);
        if (query.UncategorizedOnly) q = q.Where(p => p.CategoryId == null);
        if (query.BrandId.HasValue) q = q.Where(p => p.BrandId == query.BrandId);
        if (query.NoBrandOnly) q = q.Where(p => p.BrandId == null);

        if (query.SizeIds.Count > 0)
        {
            var sizeIds = query.SizeIds;
            q = q.Where(p => p.Variants.Any(v => !v.IsDeleted && v.SizeId != null && sizeIds.Contains(v.SizeId.Value)));
        }
        if (query.ColorId.HasValue) q = q.Where(p => p.Variants.Any(v => !v.IsDeleted && v.ColorId == query.ColorId));

        return q;
    }

    /// <summary>
    /// Sort keys are the names of the Product members they sort by ("RetailPrice", "Quantity",
    /// ...; "Brand" sorts by brand name), compared without case. The first sort is the primary key;
    /// an unknown key sorts by Name. Name and then Id always close the order.
    /// </summary>
    private static IOrderedQueryable<Product> BuildSortedProducts(JalneVikDbContext db, IQueryable<Product> query, List<ProductSort> sorts)
    {
        IOrderedQueryable<Product>? ordered = null;

        IOrderedQueryable<Product> ApplyOrder<TKey>(Expression<Func<Product, TKey>> key, bool descending) =>
            ordered == null
                ? (descending ? query.OrderByDescending(key) : query.OrderBy(key))
                : (descending ? ordered.ThenByDescending(key) : ordered.ThenBy(key));

        foreach (var sort in sorts)
        {
            ordered = sort.Key.ToLowerInvariant() switch
            {
                "retailprice" => ApplyOrder(p => p.RetailPrice, sort.Descending),
                "purchaseprice" => ApplyOrder(p => p.PurchasePrice, sort.Descending),
                "quantity" => ApplyOrder(p => p.Quantity, sort.Descending),
                "minstocklevel" => ApplyOrder(p => p.MinStockLevel, sort.Descending),
                "createdat" => ApplyOrder(p => p.CreatedAt, sort.Descending),
                "reference" => ApplyOrder(p => p.Reference, sort.Descending),
                "brand" or "brandid" => ApplyOrder(p => db.Brands.Where(b => b.Id == p.BrandId).Select(b => b.Name).FirstOrDefault(), sort.Descending),
                _ => ApplyOrder(p => p.Name, sort.Descending)
            };
        }

        return (ordered?.ThenBy(p => p.Name) ?? query.OrderBy(p => p.Name)).ThenBy(p => p.Id);
    }

    public async Task<Product?> GetByScaleCodeAsync(string scaleCode)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products.FirstOrDefaultAsync(p => p.ScaleCode == scaleCode);
    }

    public async Task<bool> ScaleCodeExistsAsync(string scaleCode, int? excludeProductId = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // With a null excludeProductId, the inequality holds for every row, so every product is
        // checked.
        return await context.Products.AnyAsync(p => p.ScaleCode == scaleCode && p.Id != excludeProductId);
    }

    public async Task SetSoldOutTodayAsync(int productId, bool soldOut)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var product = await context.Products.FirstOrDefaultAsync(p => p.Id == productId);
        // An unknown id is a silent no-op.
        if (product == null) return;
        product.IsUnavailable = soldOut;
        product.UnavailableSince = soldOut ? DateTime.UtcNow : null;
        product.UpdatedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
    }

    public async Task SetPromotionHiddenFromDisplayAsync(int promotionId, bool hidden)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var promotion = await context.Promotions.FirstOrDefaultAsync(p => p.Id == promotionId);
        if (promotion == null) return;
        promotion.IsHiddenFromDisplay = hidden;
        await context.SaveChangesAsync();
    }
}
