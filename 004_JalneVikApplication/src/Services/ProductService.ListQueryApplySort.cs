/*
 * Builds one page of the product list from a filter object. QueryProductsAsync narrows a
 * no-tracking product query by category, brand, unit, free text, barcodes, active promotions,
 * stock state, item type and orphaned unit barcodes. It then orders the query with ApplySort,
 * counts it, and takes one page. Optionally it loads the page's variants, and their active variant
 * promotions, into a map keyed by product id. The same ordered query, before paging, also feeds
 * ComputeProductListTotalsAsync, so totals and count cover every matching product, not just the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    /// <summary>
    /// Turns the requested sort keys into one ordering, in list order. The first key uses OrderBy
    /// and each later key uses ThenBy. Name and then Id are always appended as tie-breakers, so
    /// equal keys still page in a stable order. For example, [cost desc, quantity asc] becomes
    /// OrderByDescending(RetailPrice).ThenBy(Quantity).ThenBy(Name).ThenBy(Id).
    /// </summary>
    private static IOrderedQueryable<Product> ApplySort(JalneVikDbContext dbContext, IQueryable<Product> baseQuery, List<ProductSort> sort)
    {
        // Stays null until the first key is handled; OrderStep reads it to choose between starting
        // an ordering and extending it.
        IOrderedQueryable<Product>? ordered = null;

        // A local function that captures ordered and baseQuery, so every call after the first
        // chains onto the ordering the loop has built so far.
        IOrderedQueryable<Product> OrderStep<TKey>(Expression<Func<Product, TKey>> keySelector, bool descending)
        {
            if (ordered != null)
                return descending ? ordered.ThenByDescending(keySelector) : ordered.ThenBy(keySelector);
            return descending ? baseQuery.OrderByDescending(keySelector) : baseQuery.OrderBy(keySelector);
        }

        foreach (var key in sort)
        {
            switch (key.Key)
            {
                // The key "cost" sorts by RetailPrice, not by PurchasePrice.
                case "cost":
                    ordered = OrderStep(p => p.RetailPrice, key.Descending);
                    break;
                case "purchasePrice":
                    ordered = OrderStep(p => p.PurchasePrice, key.Descending);
                    break;
                case "quantity":
                    ordered = OrderStep(p => p.Quantity, key.Descending);
                    break;
                case "threshold":
                    ordered = OrderStep(p => p.MinStockLevel, key.Descending);
                    break;
                case "createdAt":
                    ordered = OrderStep(p => p.CreatedAt, key.Descending);
                    break;
                case "brand":
                    // Sorts by the brand name found through a correlated subquery on BrandId. A
                    // missing name becomes U+FFFF, which sorts after ordinary text under ordinal
                    // comparison.
                    ordered = OrderStep(
                        p =>
                            (from b in dbContext.Brands
                             where (int?)b.Id == p.BrandId
                             select b.Name).FirstOrDefault() ?? "\uffff",
                        key.Descending);
                    break;
                default:
                    // Any key not matched above, including "name" and unknown strings, falls back
                    // to sorting by Name.
                    ordered = OrderStep(p => p.Name, key.Descending);
                    break;
            }
        }

        // When the list was empty, Name alone starts the ordering; otherwise Name follows the
        // requested keys. Id comes last either way.
        return (ordered != null ? ordered.ThenBy(p => p.Name) : baseQuery.OrderBy(p => p.Name)).ThenBy(p => p.Id);
    }

    public async Task<ProductListPage> QueryProductsAsync(ProductListQuery q)
    {
        // The context comes from the factory and is disposed when the method returns, so every
        // query below must be materialized inside this method.
        await using var dbContext = await _contextFactory.CreateDbContextAsync();
        IQueryable<Product> query = dbContext.Products
            .AsNoTracking()
            .Include(p => p.Brand)
            .Include(p => p.Unit);

        // Drops all of the context's global query filters for this query, not only one of them.
        if (q.IncludeDeleted)
            query = query.IgnoreQueryFilters();

        if (q.CategoryId.HasValue)
            query = query.Where(p => p.CategoryId == q.CategoryId.Value);

        if (q.BrandId.HasValue)
            query = query.Where(p => p.BrandId == q.BrandId.Value);

        if (q.UnitId.HasValue)
            query = query.Where(p => p.UnitId == q.UnitId.Value);

        // Whitespace-only search text is ignored. Both sides are lower-cased, so the match ignores
        // case. A product matches if the term occurs in its name, its optional text fields, any of
        // its barcodes, or the barcode or unit name of any non-deleted product unit.
        if (!string.IsNullOrWhiteSpace(q.Search))
        {
            var term = q.Search.Trim().ToLower();
            query = query.Where(p =>
                p.Name.ToLower().Contains(term) ||
                (p.DescriptionEn != null && p.DescriptionEn.ToLower().Contains(term)) ||
                (p.ItemNumber != null && p.ItemNumber.ToLower().Contains(term)) ||
                (p.Origin != null && p.Origin.ToLower().Contains(term)) ||
                (p.Location != null && p.Location.ToLower().Contains(term)) ||
                p.ProductBarcodes.Any(bc => bc.Barcode != null && bc.Barcode.ToLower().Contains(term)) ||
                (p.ProductUnits != null && p.ProductUnits.Any(u =>
                    !u.IsDeleted && (
                        u.Barcode.ToLower().Contains(term) ||
                        u.Unit.Name.ToLower().Contains(term)
                    )))
            );
        }

        // Keeps products that have no barcode row with non-blank text, so a product with only
        // empty or whitespace barcodes counts as having none.
        if (q.NoBarcode)
        {
            query = query.Where(p =>
                !p.ProductBarcodes.Any(bc =>
                    bc.Barcode != null && bc.Barcode.Trim().Length > 0));
        }

        // A missing target means Any, which takes the widest branch in both promotion filters
        // below.
        var promoTarget = q.PromotionTarget ?? PromotionTarget.Any;
        var now = DateTime.UtcNow;

        // Active promotions are those flagged active whose start and end dates enclose the current
        // UTC time, with both ends inclusive. Their ids are loaded into memory once and then used
        // as Contains lists in the product predicates. When both flags are set, both filters apply
        // and their conditions are ANDed.
        if (q.PromotionOnly || q.NotInPromotion)
        {
            var activePromoRows = await dbContext.Promotions.AsNoTracking()
                .Where(pr => pr.IsActive && now >= pr.StartDate && now <= pr.EndDate)
                .Select(pr => new
                {
                    pr.CategoryId,
                    pr.ProductId,
                    pr.ProductVariantId
                })
                .ToListAsync();

            var promoCategoryIds = activePromoRows
                .Where(r => r.CategoryId.HasValue)
                .Select(r => r.CategoryId!.Value)
                .Distinct()
                .ToList();

            var promoProductIds = new HashSet<int>();
            var promoVariantIds = new HashSet<int>();
            foreach (var r in activePromoRows)
            {
                if (r.ProductId.HasValue)
                    promoProductIds.Add(r.ProductId.Value);
                if (r.ProductVariantId.HasValue)
                    promoVariantIds.Add(r.ProductVariantId.Value);
            }

            var selectedProductId = q.PromotionProductId;
            var selectedVariantId = q.PromotionVariantId;

            // An explicit variant selection wins over a product selection. If neither narrows the
            // result, the filter falls back to the target-based branches.
            if (q.PromotionOnly)
            {
                var exactMode = false;
                Expression<Func<Product, bool>>? exactFilter = null;
                if (selectedVariantId.HasValue)
                {
                    var selectedVariant = await dbContext.ProductVariants.AsNoTracking()
                        .Where(v => v.Id == selectedVariantId.Value)
                        .Select(v => new
                        {
                            v.Id,
                            v.ProductId,
                            v.Weight,
                            v.PurchasePrice,
                            v.Quantity,
                            v.MinStockLevel
                        })
                        .FirstOrDefaultAsync();

                    if (selectedVariant != null)
                    {
                        // Collects every variant of the same product that has identical weight,
                        // purchase price, quantity and minimum stock. Such a group is treated as
                        // one selection.
                        var sameGroupVariantIds = await dbContext.ProductVariants.AsNoTracking()
                            .Where(v =>
                                v.ProductId == selectedVariant.ProductId &&
                                v.Weight == selectedVariant.Weight &&
                                v.PurchasePrice == selectedVariant.PurchasePrice &&
                                v.Quantity == selectedVariant.Quantity &&
                                v.MinStockLevel == selectedVariant.MinStockLevel)
                            .Select(v => v.Id)
                            .ToListAsync();

                        // Append makes sure the selected id is in the set. Because the selected
                        // variant exists, exactMode always ends up true here. If the id matches no
                        // variant, exactMode stays false and the target branches run.
                        var selectedIdSet = sameGroupVariantIds
                            .Append(selectedVariant.Id)
                            .ToHashSet();
                        var selectedVariantIds = selectedIdSet.ToList();
                        exactMode = selectedVariantIds.Count > 0;
                        if (exactMode)
                        {
                            exactFilter = p => p.ProductVariants.Any(v => selectedVariantIds.Contains(v.Id));
                        }
                    }
                }
                else if (selectedProductId.HasValue)
                {
                    exactMode = true;
                    var pid = selectedProductId.Value;
                    // Example with pid 5: under Any, product 5 matches, and so does any product
                    // with a promoted variant. Under Item, only product 5 matches, because the
                    // variant branch requires the variant to belong to 5. Under Variant, only
                    // products with a promoted variant match, including 5 only if it has one.
                    exactFilter = p =>
                        (p.Id == pid && promoTarget != PromotionTarget.Variant) ||
                        p.ProductVariants.Any(v =>
                            promoVariantIds.Contains(v.Id) &&
                            (promoTarget != PromotionTarget.Item || v.ProductId == pid));
                }

                if (exactMode && exactFilter != null)
                {
                    query = query.Where(exactFilter);
                }
                else if (promoTarget == PromotionTarget.Category)
                {
                    query = query.Where(p => p.CategoryId.HasValue && promoCategoryIds.Contains(p.CategoryId.Value));
                }
                else if (promoTarget == PromotionTarget.Item)
                {
                    // For the Item target, FilterType picks category promotions, product
                    // promotions, or either one when it is neither value.
                    var filterType = q.FilterType;
                    if (filterType == PromotionFilterType.Category)
                    {
                        query = query.Where(p => p.CategoryId.HasValue && promoCategoryIds.Contains(p.CategoryId.Value));
                    }
                    else if (filterType == PromotionFilterType.Item)
                    {
                        query = query.Where(p => promoProductIds.Contains(p.Id));
                    }
                    else
                    {
                        query = query.Where(p =>
                            (p.CategoryId.HasValue && promoCategoryIds.Contains(p.CategoryId.Value)) ||
                            promoProductIds.Contains(p.Id));
                    }
                }
                else if (promoTarget == PromotionTarget.Variant)
                {
                    query = query.Where(p => p.ProductVariants.Any(v => promoVariantIds.Contains(v.Id)));
                }
                else
                {
                    query = query.Where(p =>
                        (p.CategoryId.HasValue && promoCategoryIds.Contains(p.CategoryId.Value)) ||
                        promoProductIds.Contains(p.Id) ||
                        p.ProductVariants.Any(v => promoVariantIds.Contains(v.Id)));
                }
            }

            // Each branch here is the negation of the matching PromotionOnly branch. Products with
            // no category pass the category test. A selected product or variant has no effect on
            // this filter.
            if (q.NotInPromotion)
            {
                if (promoTarget == PromotionTarget.Category)
                {
                    query = query.Where(p => p.CategoryId == null || !promoCategoryIds.Contains(p.CategoryId.Value));
                }
                else if (promoTarget == PromotionTarget.Item)
                {
                    var filterType = q.FilterType;
                    if (filterType == PromotionFilterType.Category)
                    {
                        query = query.Where(p => p.CategoryId == null || !promoCategoryIds.Contains(p.CategoryId.Value));
                    }
                    else if (filterType == PromotionFilterType.Item)
                    {
                        query = query.Where(p => !promoProductIds.Contains(p.Id));
                    }
                    else
                    {
                        query = query.Where(p =>
                            (p.CategoryId == null || !promoCategoryIds.Contains(p.CategoryId.Value)) &&
                            !promoProductIds.Contains(p.Id));
                    }
                }
                else if (promoTarget == PromotionTarget.Variant)
                {
                    query = query.Where(p => !p.ProductVariants.Any(v => promoVariantIds.Contains(v.Id)));
                }
                else
                {
                    query = query.Where(p =>
                        (p.CategoryId == null || !promoCategoryIds.Contains(p.CategoryId.Value)) &&
                        !promoProductIds.Contains(p.Id) &&
                        !p.ProductVariants.Any(v => promoVariantIds.Contains(v.Id)));
                }
            }
        }

        // A tolerance that treats tiny decimal remainders as zero. For example, a quantity of
        // 0.0000005 counts as out of stock and not as available.
        const decimal lowTol = 0.000001m;

        if (q.Availability != StockAvailability.Any)
        {
            switch (q.Availability)
            {
                case StockAvailability.Available:
                    // When negative stock counts as available, only quantities within ±lowTol of
                    // zero are excluded, unless the product has unlimited stock.
                    if (q.TreatNegativeStockAsAvailable)
                    {
                        query = query.Where(p =>
                            p.Quantity > lowTol
                            || p.Quantity < -lowTol
                            || p.HasUnlimitedStock
                        );
                    }
                    else
                    {
                        query = query.Where(p =>
                            p.Quantity > lowTol || p.HasUnlimitedStock);
                    }
                    break;
                case StockAvailability.UnlimitedStock:
                    query = query.Where(p => p.HasUnlimitedStock);
                    break;
                case StockAvailability.OutOfStock:
                    // Negative quantities also count as out of stock here, because the only test
                    // is being below lowTol.
                    query = query.Where(p => !p.HasUnlimitedStock && p.Quantity < lowTol);
                    break;
                case StockAvailability.NegativeStock:
                    // Uses a fixed -0.01 cutoff instead of lowTol. A product also qualifies when
                    // any of its variants is below the cutoff, even if its own quantity is not.
                    query = query.Where(p =>
                        !p.HasUnlimitedStock &&
                        (
                            p.Quantity < -0.01m ||
                            p.ProductVariants.Any(v => v.Quantity < -0.01m)
                        )
                    );
                    break;
                case StockAvailability.LowStock:
                    // Needs a positive minimum and a stock level from zero up to the minimum
                    // inclusive. With a minimum of 5, quantity 5 is included, but 0 and negative
                    // quantities are not.
                    query = query.Where(p =>
                        !p.HasUnlimitedStock &&
                        p.MinStockLevel > 0 &&
                        p.Quantity >= lowTol &&
                        p.Quantity <= p.MinStockLevel + lowTol
                    );
                    break;
                case StockAvailability.MinStockLevel:
                    // Same as LowStock but without the lower bound, so zero and negative
                    // quantities at or under a positive minimum are included.
                    query = query.Where(p =>
                        !p.HasUnlimitedStock &&
                        p.MinStockLevel > 0 &&
                        p.Quantity <= p.MinStockLevel + lowTol);
                    break;
                case StockAvailability.RunningOut:
                    // Same shape as LowStock, but measured against LowStockThreshold instead of
                    // MinStockLevel.
                    query = query.Where(p =>
                        !p.HasUnlimitedStock &&
                        p.LowStockThreshold > 0 &&
                        p.Quantity >= lowTol &&
                        p.Quantity <= p.LowStockThreshold + lowTol
                    );
                    break;
            }
        }

        if (q.ItemType != ItemTypeFilter.Any)
        {
            switch (q.ItemType)
            {
                case ItemTypeFilter.Weight:
                    query = query.Where(p => p.IsWeightItem);
                    break;
                case ItemTypeFilter.Item:
                    query = query.Where(p => !p.IsWeightItem);
                    break;
                // These two filter values give an always-false predicate, so the page is empty and
                // the count is zero.
                case ItemTypeFilter.Weighted:
                case ItemTypeFilter.Custom:
                    query = query.Where(_ => false);
                    break;
            }
        }

        // Guids of every non-deleted product unit. The orphan join below excludes deleted units
        // whose guid also appears here.
        var activeGuids = await dbContext.ProductUnits.AsNoTracking()
            .Where(pu => !pu.IsDeleted)
            .Select(pu => pu.Guid)
            .ToListAsync();
        var activeGuidsSet = activeGuids.ToHashSet(StringComparer.OrdinalIgnoreCase);
        // The join starts from the deleted units, so a barcode of a deleted unit whose guid no
        // active unit holds marks its product as orphaned.
        var orphanProductIds = await dbContext.ProductUnits.AsNoTracking()
            .Where(pu => pu.IsDeleted)
            .Join(dbContext.ProductBarcodes.AsNoTracking(),
                pu => pu.Guid,
                pb => pb.Barcode,
                (pu, pb) => new { pu.Guid, pb.ProductId })
            .Where(x => !activeGuidsSet.Contains(x.Guid))
            .Select(x => x.ProductId)
            .Distinct()
            .ToListAsync();
        // Products reached through such an orphaned barcode are removed from the list whatever the
        // other filters say.
        query = query.Where(p => !orphanProductIds.Contains(p.Id));

        var page = q.Page < 1 ? 1 : q.Page;
        // Page numbers below 1 become 1. A page size below 1 becomes 10, and larger sizes are
        // capped at 100, so 250 yields 100.
        var pageSize = q.PageSize < 1 ? 10 : Math.Min(100, Math.Max(1, q.PageSize));

        // With no sort keys given, the list sorts by name ascending.
        var sortParts = (q.Sort != null && q.Sort.Count > 0)
            ? q.Sort
            : new List<ProductSort> { new ProductSort { Key = "name", Descending = false } };
        var orderedQuery = ApplySort(dbContext, query, sortParts);

        // The count runs on the unpaged query, so it reports all matching products for the pager.
        var totalCount = await orderedQuery.CountAsync();
        var items = await orderedQuery
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();

        var outVariants = new Dictionary<int, ProductVariant[]>();

        // Variants are loaded only for products on this page, and only when asked for. Otherwise
        // the map stays empty.
        if (q.ExpandVariants)
        {
            var pagedProductIds = items.Select(p => p.Id).ToList();
            if (pagedProductIds.Count > 0)
            {
                // With the soft-opened exclusion on, a variant is kept here if it is weighted or
                // if a closed open-packing record uses it as its source. The returned price is the
                // tiered price when the variant's unit has tiered pricing and a tiered price is
                // set; otherwise it is the sell price.
                var variantRows = await dbContext.ProductVariants.AsNoTracking()
                    .Include(v => v.Unit)
                    .Where(v =>
                        pagedProductIds.Contains(v.ProductId) &&
                        (!q.ExcludeSoftOpenedWeightVariants ||
                            v.IsWeighted ||
                            dbContext.OpenPackings.Any(op => op.HasClosed && op.SourceVariantId == v.Id)))
                    .Select(v => new
                    {
                        v.Id,
                        v.Name,
                        v.ProductId,
                        v.Weight,
                        v.UnitId,
                        v.PurchasePrice,
                        RetailPrice = v.Unit != null && v.Unit.HasTieredPricing && v.TieredPrice.HasValue
                            ? v.TieredPrice.Value
                            : v.SellPrice,
                        v.Quantity,
                        v.MinStockLevel,
                        v.IsWeighted
                    })
                    .ToListAsync();

                const int stockEps = 0;
                // A second, in-memory pass keeps a non-weighted variant only if its weight,
                // quantity and minimum stock are all zero. Such a variant must also have passed
                // the packing check above.
                if (q.ExcludeSoftOpenedWeightVariants && variantRows.Count > 0)
                    variantRows = variantRows
                        .Where(v =>
                            v.IsWeighted ||
                            (v.Weight == stockEps && v.Quantity == stockEps && v.MinStockLevel == stockEps))
                            .ToList();

                foreach (var grp in variantRows.GroupBy(v => v.ProductId))
                {
                    // false sorts before true, so variants with a non-zero weight come first in
                    // ascending weight, and zero-weight variants come last. Names break ties.
                    // Weights 0, 2 and 1 come out as 1, 2, 0.
                    var mapped = grp
                        .OrderBy(v => v.Weight == stockEps)
                        .ThenBy(v => v.Weight)
                        .ThenBy(v => v.Name)
                        .Select(v => new ProductVariant
                        {
                            Id = v.Id,
                            ProductId = v.ProductId,
                            Weight = v.Weight,
                            UnitId = v.UnitId,
                            Name = v.Name,
                            PurchasePrice = v.PurchasePrice,
                            SellPrice = v.RetailPrice,
                            Quantity = v.Quantity,
                            MinStockLevel = v.MinStockLevel,
                            IsWeighted = v.IsWeighted
                        })
                        .ToArray();
                    outVariants[grp.Key] = mapped;
                }
            }
        }

        // Attaches active promotions that target one variant. A promotion qualifies if its variant
        // belongs to a paged product or is the source of a closed open-packing. Promotions are
        // attached only to variants already in outVariants, so nothing is attached unless variants
        // were expanded.
        if (q.ExcludeSoftOpenedWeightVariants)
        {
            var pagedProductIds = items.Select(p => p.Id).ToList();
            if (pagedProductIds.Count > 0)
            {
                var variantPromos = await dbContext.Promotions.AsNoTracking()
                    .Where(pr =>
                        pr.IsActive &&
                        now >= pr.StartDate &&
                        now <= pr.EndDate &&
                        pr.ProductVariantId.HasValue &&
                        (dbContext.ProductVariants.Any(v => v.Id == pr.ProductVariantId!.Value && pagedProductIds.Contains(v.ProductId)) ||
                         dbContext.OpenPackings.Any(op => op.HasClosed && op.SourceVariantId == pr.ProductVariantId)))
                    .Select(pr => new ProductPromotion
                    {
                        Id = pr.Id,
                        Name = pr.Name,
                        ProductVariantId = pr.ProductVariantId,
                        TargetScope = pr.Offer.Apply.TargetScope,
                        OfferType = pr.Offer.Discount.OfferType,
                        DiscountType = pr.Offer.Discount.DiscountType,
                        DiscountValue = pr.Offer.Discount.DiscountValue,
                        RedeemQuantity = pr.Free.FreeQuantity
                    })
                    .ToListAsync();

                if (variantPromos.Count > 0)
                {
                    var promoMap = new Dictionary<int, List<ProductPromotion>>();
                    // Grouping by variant id lets a variant with several active promotions receive
                    // all of them as one list.
                    foreach (var group in variantPromos.GroupBy(pr => pr.ProductVariantId!.Value))
                    {
                        promoMap[group.Key] = group.ToList();
                    }

                    foreach (var kv in outVariants)
                    {
                        for (int i = 0; i < kv.Value.Length; i++)
                        {
                            if (promoMap.TryGetValue(kv.Value[i].Id, out var pList))
                            {
                                kv.Value[i].Promotions = pList;
                            }
                        }
                    }
                }
            }
        }

        items = await MaterializeWeightVariantAverageCostsAsync(dbContext, items);

        // Totals use the unpaged ordered query, the same one behind totalCount.
        var totals = await ComputeProductListTotalsAsync(orderedQuery, q.IncludeMonetaryListTotals);

        return new ProductListPage
        {
            Items = items,
            TotalCount = totalCount,
            PageNumber = page,
            PageSize = pageSize,
            VariantsByProduct = outVariants,
            Totals = totals
        };
    }

    /// <summary>
    /// Sums purchase price, retail price and average cost over every product the filtered query
    /// returns. Each sum is cast to nullable, so an empty set gives 0 instead of null. The sums run
    /// in all cases, and null is returned when monetary totals were not requested.
    /// </summary>
    private static async Task<ProductListTotals?> ComputeProductListTotalsAsync(IQueryable<Product> filteredQuery, bool includeMonetary)
    {
        var sumNpr = await filteredQuery.SumAsync(p => (decimal?)p.PurchasePrice) ?? 0m;
        var sumNsv = await filteredQuery.SumAsync(p => (decimal?)p.RetailPrice) ?? 0m;
        var sumNaq = await filteredQuery.SumAsync(p => (decimal?)p.AverageCost) ?? 0m;

        if (!includeMonetary)
            return null;

        return new ProductListTotals
        {
            SumPurchasePrice = sumNpr,
            SumRetailPrice = sumNsv,
            SumAverageCost = sumNaq
        };
    }
}
