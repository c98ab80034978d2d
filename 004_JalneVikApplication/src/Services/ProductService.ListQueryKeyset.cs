/*
 * Builds one page of the back-office product list from the database. QueryProductsAsync filters
 * non-deleted products by search text, brand and category, and BuildSortedProducts orders the
 * result. It then reads the rows after the caller's last row in that order and adds category and
 * brand names. For that page it loads current promotions and open bulk items to work out final
 * prices and opened grams. ComputeTotalsAsync sums quantities and values over the whole filtered
 * query, so the totals do not depend on paging.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;
using System.Linq.Expressions;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Localization;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    /// <summary>
    /// Applies the sort list in order: the first entry is the primary key and each later one breaks
    /// ties. Name and then Id are always appended, so rows with equal keys keep a fixed order. An
    /// empty list yields Name, then Id.
    /// </summary>
    private static IOrderedQueryable<Product> BuildSortedProducts(JalneVikDbContext licenseContext, IQueryable<Product> query, List<ProductSort> sorts)
    {
        IOrderedQueryable<Product>? orderedQuery = null;

        // Reads the captured orderedQuery. While it is null, ordering starts from query with
        // OrderBy; after that, ThenBy extends it. This only works because the loop assigns every
        // result back to orderedQuery.
        IOrderedQueryable<Product> ApplyOrder<TKey>(Expression<Func<Product, TKey>> keySelector, bool descending)
        {
            if (orderedQuery != null)
            {
                return descending
                    ? orderedQuery.ThenByDescending(keySelector)
                    : orderedQuery.ThenBy(keySelector);
            }

            return descending
                ? query.OrderByDescending(keySelector)
                : query.OrderBy(keySelector);
        }

        foreach (ProductSort sort in sorts)
        {
            string sortKey = sort.Key;

            // Each key is compared with a value from Messages, and any key that matches none of
            // them, including the default "name", sorts by Name. The brand case looks up each
            // product's brand name in a subquery. Products without a matching brand sort under the
            // Messages.cr() value instead of null.
            orderedQuery = sortKey switch
            {
                _ when sortKey == Messages.Et() => ApplyOrder<decimal>(p => p.RetailPrice, sort.Descending),
                _ when sortKey == Messages.EU() => ApplyOrder<decimal>(p => p.PurchasePrice, sort.Descending),
                _ when sortKey == Messages.Eu() => ApplyOrder<decimal>(p => p.Quantity, sort.Descending),
                _ when sortKey == Messages.EV() => ApplyOrder<decimal>(p => p.MinStockLevel, sort.Descending),
                _ when sortKey == Messages.CT() => ApplyOrder(p => p.CreatedAt, sort.Descending),
                _ when sortKey == Messages.Ev() =>
                    ApplyOrder(
                        p => licenseContext.Brands
                            .Where(b => (int?)b.Id == p.BrandId)
                            .Select(b => b.Name)
                            .FirstOrDefault() ?? Messages.cr(),
                        sort.Descending),
                _ => ApplyOrder(p => p.Name, sort.Descending)
            };
        }

        // When no sort was applied, orderedQuery is null, so ordering falls back to OrderBy Name;
        // Id is always the last key.
        return (orderedQuery?.ThenBy(p => p.Name) ?? query.OrderBy(p => p.Name))
            .ThenBy(p => p.Id);
    }

    public async Task<ProductListPage> QueryProductsAsync(ProductListQuery q)
    {
        // A missing LastId becomes 0, which matches no row, so the first call starts at the first
        // row.
        int lastId = q.LastId ?? 0;
        // Clamps the page size to 1..50: 0 becomes 1, 200 becomes 50, and 20 stays 20.
        int effectivePageSize = Math.Min(Math.Max(q.PageSize, 1), 50);

        // A null or whitespace-only search becomes empty and turns every search step off.
        string normSearch = (q.Search ?? "").Trim();

        List<int>? searchedUnitIds = null;
        if (normSearch.Length > 0)
        {
            // Finds matching units by barcode or name first; their Ids are loaded into memory and
            // then used inside the product filter.
            searchedUnitIds = await context.ProductUnits.AsNoTracking()
                .Where(u => !u.IsDeleted &&
                    ((u.Barcode != null && EF.Functions.Like(u.Barcode, "%" + normSearch + "%")) ||
                     (u.Name != null && EF.Functions.Like(u.Name, "%" + normSearch + "%"))))
                .Select(u => u.Id)
                .ToListAsync();
        }

        IQueryable<Product> query = context.Products.Where(p => !p.IsDeleted);

        if (normSearch.Length > 0)
        {
            // When no unit matched, the unit clause is left out and only the product's own fields
            // are searched.
            if (searchedUnitIds is { Count: > 0 })
            {
                query = query.Where(p =>
                    EF.Functions.Like(p.Name ?? "", "%" + normSearch + "%") ||
                    (p.Barcode != null && EF.Functions.Like(p.Barcode, "%" + normSearch + "%")) ||
                    (p.SupplierCode != null && EF.Functions.Like(p.SupplierCode, "%" + normSearch + "%")) ||
                    (p.RetailPrice.ToString().Contains(normSearch)) ||
                    context.ProductUnits.AsNoTracking().Any(u => !u.IsDeleted && u.ProductId == p.Id && searchedUnitIds.Contains(u.Id)));
            }
            else
            {
                query = query.Where(p =>
                    EF.Functions.Like(p.Name ?? "", "%" + normSearch + "%") ||
                    (p.Barcode != null && EF.Functions.Like(p.Barcode, "%" + normSearch + "%")) ||
                    (p.SupplierCode != null && EF.Functions.Like(p.SupplierCode, "%" + normSearch + "%")) ||
                    (p.RetailPrice.ToString().Contains(normSearch)));
            }
        }

        // Any BrandId value filters, including 0, while CategoryId filters only when it is above
        // 0.
        if (q.BrandId.HasValue)
        {
            query = query.Where(p => p.BrandId == q.BrandId!.Value);
        }

        if (q.CategoryId.HasValue && q.CategoryId.Value > 0)
        {
            query = query.Where(p => p.CategoryId == q.CategoryId!.Value);
        }

        // With no sorts given, a single "name" entry is used, which reaches the Name branch of the
        // sort switch.
        List<ProductSort> normalizedSorts = q.Sorts is { Count: > 0 }
            ? q.Sorts
            : new List<ProductSort> { new() { Key = "name", Descending = false } };

        IOrderedQueryable<Product> orderedQuery = BuildSortedProducts(context, query, normalizedSorts);

        // Skips the rows up to and including the row with Id lastId in the sort order (none when no
        // listed row has that Id), then takes at most one page.
        List<int> orderedIds = await orderedQuery.Select(p => p.Id).ToListAsync();
        IQueryable<Product> pagedQuery = orderedQuery.Skip(orderedIds.IndexOf(lastId) + 1);

        var products = await pagedQuery
            .Take(effectivePageSize)
            .Select(p => new
            {
                Product = p,
                CategoryName = p.CategoryId != null
                    ? context.Categories.Where(c => c.Id == p.CategoryId)
                        .Select(c => c.Name)
                        .FirstOrDefault()
                    : null,
                BrandName = p.BrandId != null
                    ? context.Brands.Where(b => b.Id == p.BrandId)
                        .Select(b => b.Name)
                        .FirstOrDefault()
                    : null
            })
            .AsNoTracking()
            .ToListAsync();

        // An empty page still carries totals for the whole filtered query, with HasMore false and
        // no NextLastId.
        if (products.Count == 0)
        {
            return new ProductListPage
            {
                Items = new List<ProductListItemDto>(),
                HasMore = false,
                NextLastId = null,
                Totals = await ComputeTotalsAsync(query, normSearch.Length > 0)
            };
        }

        var productIds = products.Select(p => p.Product.Id).ToList();

        // Keeps retail (or both-tier) promotions on this page's products that are active now
        // (start at or before the current UTC time and have no end or end at or after it), as the
        // final price is the retail one. Each one must either have no variant or point at an
        // existing unit.
        var promotionsData = await context.Promotions.Where(p =>
            productIds.Contains(p.ProductId) &&
            p.IsActive &&
            (p.AppliesTo == PromotionTarget.Retail || p.AppliesTo == PromotionTarget.Both) &&
            p.StartDate <= DateTime.UtcNow &&
            (p.EndDate == null || p.EndDate >= DateTime.UtcNow) &&
            (p.ProductVariantId == null || context.ProductUnits.Any(pu => pu.Id == p.ProductVariantId))
        ).ToListAsync();

        // Where several promotions share a product and variant, the one with the latest CreatedAt
        // is kept, so ToDictionary sees no duplicate keys.
        var promoDict = promotionsData
            .GroupBy(p => (p.ProductId, p.ProductVariantId))
            .Select(g => g.OrderByDescending(p => p.CreatedAt).First())
            .ToDictionary(p => (p.ProductId, p.ProductVariantId));

        var openedItems = await context.OpenedProductItems.AsNoTracking()
            .Where(o => !o.IsClosed && productIds.Contains(o.Product.Id))
            .Select(o => new
            {
                o.Product.Id,
                o.RemainingWeight
            })
            .ToListAsync();

        // Adds up RemainingWeight over all open items of a product; products with none get 0 in
        // the DTO.
        var openedGramsDict = openedItems
            .GroupBy(o => o.Id)
            .ToDictionary(g => g.Key, g => g.Sum(x => x.RemainingWeight));

        var productDtos = new List<ProductListItemDto>();

        foreach (var item in products)
        {
            var p = item.Product;

            decimal finalPrice = p.RetailPrice;
            // Only product-wide promotions (variant null) change the price. A 15 percent promotion
            // on 20 gives 20 - 20*15/100 = 17, and a fixed promotion of 3 on 20 also gives 17.
            if (promoDict.TryGetValue((p.Id, null), out var pr))
            {
                finalPrice = Math.Max(0m, pr.Type == JalneVik.Core.Enums.PromotionType.Percentage
                    ? p.RetailPrice - p.RetailPrice * pr.Value / 100
                    : p.RetailPrice - pr.Value);
            }

            // Bulk products get the "weight" unit. RowVersion takes the first four bytes of the
            // stored version as a uint and falls back to the product Id when no version bytes
            // exist.
            productDtos.Add(new ProductListItemDto
            {
                Id = p.Id,
                Name = p.Name,
                Barcode = p.Barcode,
                SupplierCode = p.SupplierCode,
                RetailPrice = p.RetailPrice,
                PurchasePrice = p.PurchasePrice,
                TaxRate = p.TaxRate,
                Quantity = p.Quantity,
                MinStockLevel = p.MinStockLevel,
                VatSale = p.VATRate,
                CategoryName = item.CategoryName,
                BrandName = item.BrandName,
                Unit = p.ProductType == ProductType.Bulk ? "weight" : "unit",
                OpenedGrams = openedGramsDict.GetValueOrDefault(p.Id, 0m),
                BaseRetailPrice = p.RetailPrice,
                FinalRetailPrice = finalPrice,
                PromoColor = null,
                IsBulk = p.ProductType == ProductType.Bulk,
                RowVersion = p.RowVersion != null && p.RowVersion.Length > 0
                    ? BitConverter.ToUInt32(p.RowVersion)
                    : (uint?)p.Id
            });
        }

        // NextLastId is the Id of this page's last row in the sort order, to be passed back as LastId.
        int? nextLastId = productDtos.Count > 0 ? productDtos[^1].Id : null;
        // A full page reports more rows. If exactly 50 rows remain, HasMore is true and the next
        // call returns an empty page.
        bool hasMore = productDtos.Count == effectivePageSize;

        ProductListTotals? totals = await ComputeTotalsAsync(query, normSearch.Length > 0);

        return new ProductListPage
        {
            Items = productDtos,
            HasMore = hasMore,
            NextLastId = nextLastId,
            Totals = totals
        };
    }

    /// <summary>
    /// Runs separate sum queries over the filtered, unpaged product query.
    /// </summary>
    private static async Task<ProductListTotals?> ComputeTotalsAsync(IQueryable<Product> query, bool includeStockValueTotal)
    {
        // The nullable cast and the ?? 0 turn a null sum into 0.
        int totalQuantity = (int)(await query.Select(p => (decimal?)p.Quantity).SumAsync() ?? 0m);
        decimal totalPurchaseAmount = await query.Select(p => p.PurchasePrice * p.Quantity).SumAsync();
        decimal totalRetailAmount = await query.Select(p => p.RetailPrice * p.Quantity).SumAsync();

        ProductListTotals totals = new()
        {
            TotalQuantity = totalQuantity,
            TotalPurchaseAmount = totalPurchaseAmount,
            TotalRetailAmount = totalRetailAmount,
            ExpiringInMonthCount = null
        };

        // With a search active, TotalStockValue repeats the purchase-price-times-quantity sum;
        // otherwise it stays unset.
        if (includeStockValueTotal)
        {
            totals.TotalStockValue = await query.Select(p => p.PurchasePrice * p.Quantity).SumAsync();
        }

        return totals;
    }
}
