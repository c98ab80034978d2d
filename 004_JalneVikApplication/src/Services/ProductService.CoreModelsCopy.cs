/*
 * Reads and writes products, their barcodes, variants and promotions, and their stock, through
 * Entity Framework Core. Every public method opens its own short-lived context from the factory,
 * does its query or change, and disposes the context, so returned entities are no longer tracked
 * and callers must pass them back to UpdateAsync to persist edits. Soft deletion is done with the
 * IsDeleted flag, and reads exclude deleted rows through explicit IsDeleted filters or
 * IgnoreQueryFilters. After a save that changes what customers can see, the shared change notifier
 * is bumped. Stock changes also write an inventory transaction, plus stock-ledger lines when a
 * ledger logger can be resolved.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Core.Models;
using FluentValidation;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class ProductService : IProductService
{
    /// <summary>
    /// Source of a fresh context per call; no context is kept between calls, so no method depends
    /// on state left by another.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IAuthService _authService;
    private readonly IValidator<Product> _validator;
    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// Its BumpVersionAsync is called only after a successful SaveChangesAsync, so listeners never
    /// see a revision for data that was not stored.
    /// </summary>
    private readonly INetworkChangeNotifier _changeNotifier;

    public ProductService(
        IDbContextFactory<JalneVikDbContext> contextFactory, 
        IAuditService auditService, 
        IAuthService authService,
        IValidator<Product> validator,
        IStringLocalizer localizer,
        INetworkChangeNotifier changeNotifier)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _authService = authService;
        _validator = validator;
        _changeNotifier = changeNotifier;
    }

    /// <summary>
    /// Related collections are eager-loaded because the context is disposed before the caller uses
    /// the list, and unloaded navigations would stay empty.
    /// </summary>
    public async Task<List<Product>> GetAllAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // Only return products that are NOT soft-deleted (IsDeleted = false or null)
        return await context.Products
            .Where(p => p.IsDeleted != true)
            .OrderBy(p => p.Name)
            .Include(p => p.Barcodes)
            .Include(p => p.Promotions)
            .Include(p => p.Category)
            .Include(p => p.SubCategory)
            .Include(p => p.Variants.Where(v => v.IsDeleted != true))
            .ToListAsync();
    }

    /// <summary>
    /// Unlike GetAllAsync, no IsDeleted condition is added to the product itself, so a soft-deleted
    /// product can still be returned by id; only its deleted variants are left out of the loaded
    /// Variants.
    /// </summary>
    public async Task<Product?> GetByIdAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products
            .Include(p => p.Barcodes)
            .Include(p => p.Promotions)
            .Include(p => p.Category)
            .Include(p => p.SubCategory)
            .Include(p => p.Variants.Where(v => v.IsDeleted != true))
            .FirstOrDefaultAsync(p => p.Id == id);
    }

    /// <summary>
    /// Matches the exact stored barcode string; the first product whose Barcodes contain it is
    /// returned with the same related data as GetByIdAsync.
    /// </summary>
    public async Task<Product?> GetByBarcodeAsync(string barcode)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products
            .Include(p => p.Barcodes)
            .Include(p => p.Promotions)
            .Include(p => p.Category)
            .Include(p => p.SubCategory)
            .Include(p => p.Variants.Where(v => v.IsDeleted != true))
            .FirstOrDefaultAsync(p => p.Barcodes.Any(b => b.Barcode == barcode));
    }

    /// <summary>
    /// Returns the bare product row: no navigation collections are included, so Barcodes, Variants
    /// and Promotions are not loaded on the result.
    /// </summary>
    public async Task<Product?> GetByScaleCodeAsync(string scaleCode)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products.FirstOrDefaultAsync(p => p.ScaleCode == scaleCode);
    }

    /// <summary>
    /// excludeProductId lets an edit form check uniqueness while ignoring the product being edited,
    /// so its own scale code does not count as a clash.
    /// </summary>
    public async Task<bool> ScaleCodeExistsAsync(string scaleCode, int? excludeProductId = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products.AnyAsync(p => p.ScaleCode == scaleCode && p.Id != excludeProductId);
    }

    /// <summary>
    /// Queues removal of stored barcodes whose text is absent from the incoming list; nothing is
    /// saved here, so the removals only reach the database through the later SaveChangesAsync in
    /// UpdateAsync. A new product (Id 0) has no stored barcodes, so it returns at once.
    /// </summary>
    private async Task EnsureSingleBarcodePerProductAsync(JalneVikDbContext context, Product product)
    {
        if (product.Id == 0) return;

        // Load all existing barcodes for this product that are NOT in the new list
        var barcodesToRemove = await context.ProductBarcodes
            .Where(b => b.ProductId == product.Id && !product.Barcodes.Select(nb => nb.Barcode).Contains(b.Barcode))
            .ToListAsync();

        if (barcodesToRemove.Any())
        {
            context.ProductBarcodes.RemoveRange(barcodesToRemove);
        }
    }

    /// <summary>
    /// IgnoreQueryFilters lets soft-deleted rows be found, and the IsDeleted == true condition then
    /// returns only those, so an active product with the same barcode is never matched.
    /// </summary>
    public async Task<Product?> GetArchivedByBarcodeAsync(string barcode)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products
            .IgnoreQueryFilters()
            .Include(p => p.Barcodes)
            .Include(p => p.Category)
            .Include(p => p.SubCategory)
            .Include(p => p.Variants)
            .FirstOrDefaultAsync(p => p.IsDeleted == true && p.Barcodes.Any(b => b.Barcode == barcode));
    }

    /// <summary>
    /// Server-side search across name / barcode / scale code / SKU, including variant SKUs and
    /// variant barcodes. Returns an optionally capped result so the picker can search the full
    /// catalog without shipping every row to the UI up front.
    /// </summary>
    public async Task<List<Product>> SearchAsync(
        string term,
        bool onlyDiscounted = false,
        bool includeInactive = false,
        bool includeDeleted = false,
        int? take = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // includeDeleted switches to deleted rows only, not deleted plus live; for example, true
        // with term "milk" returns only archived products that match "milk".
        IQueryable<Product> query = includeDeleted
            ? context.Products.IgnoreQueryFilters().Where(p => p.IsDeleted == true)
            : context.Products.Where(p => p.IsDeleted != true);

        // Both filters are applied before the text filter and before Take, so a cap of 20 counts
        // only rows that pass every filter.
        if (!includeInactive)
        {
            query = query.Where(p => p.IsActive);
        }

        if (onlyDiscounted)
        {
            query = query.Where(p => p.RawDiscountPercentage > 0);
        }

        // Normalize the bound value in C# rather than interpolating inside the SQL — keeps the
        // query parameterized.
        var t = (term ?? string.Empty).Trim();
        // A null or blank term skips the text filter, so the call lists every product that passes
        // the other filters, in name order and capped by take.
        if (!string.IsNullOrWhiteSpace(t))
        {
            // Each condition is a substring match through LIKE; variant SKUs and variant barcodes
            // count only when the variant is not deleted.
            query = query.Where(p =>
                EF.Functions.Like(p.Name, "%" + t + "%") ||
                (p.SKU != null && EF.Functions.Like(p.SKU, "%" + t + "%")) ||
                (p.ScaleCode != null && EF.Functions.Like(p.ScaleCode, "%" + t + "%")) ||
                p.Barcodes.Any(b => EF.Functions.Like(b.Barcode, "%" + t + "%")) ||
                p.Variants.Any(v => !v.IsDeleted && v.SKU != null && EF.Functions.Like(v.SKU, "%" + t + "%")) ||
                p.Variants.Any(v => !v.IsDeleted && v.Barcodes.Any(b => EF.Functions.Like(b.Barcode, "%" + t + "%"))));
        }

        // Includes and ordering are added after filtering, and OrderBy comes before Take so the
        // cap keeps the first names alphabetically rather than an arbitrary subset.
        query = query
            .Include(p => p.Barcodes)
            .Include(p => p.Promotions)
            .Include(p => p.Category)
            .Include(p => p.SubCategory)
            .Include(p => p.Variants.Where(v => v.IsDeleted != true))
            .OrderBy(p => p.Name);

        if (take.HasValue)
        {
            query = query.Take(take.Value);
        }

        return await query.ToListAsync();
    }

    /// <summary>
    /// page is 1-based: page 3 with pageSize 20 skips 40 rows and returns rows 41 to 60, and page 1
    /// skips none.
    /// </summary>
    public async Task<(List<Product> Items, int TotalCount)> GetPagedProductsAsync(string? search, int page, int pageSize)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var query = context.Products.Where(p => p.IsDeleted != true);
        
        if (!string.IsNullOrWhiteSpace(search))
        {
            // Uses the same match fields as SearchAsync, with the raw search text placed inside
            // the pattern.
            query = query.Where(p => 
                EF.Functions.Like(p.Name, $"%{search}%") || 
                (p.SKU != null && EF.Functions.Like(p.SKU, $"%{search}%")) ||
                (p.ScaleCode != null && EF.Functions.Like(p.ScaleCode, $"%{search}%")) ||
                p.Barcodes.Any(b => EF.Functions.Like(b.Barcode, $"%{search}%")) ||
                p.Variants.Any(v => !v.IsDeleted && v.SKU != null && EF.Functions.Like(v.SKU, $"%{search}%")) ||
                p.Variants.Any(v => !v.IsDeleted && v.Barcodes.Any(b => EF.Functions.Like(b.Barcode, $"%{search}%"))));
        }
        
        // The count is taken from the filtered query before Skip and Take, so TotalCount covers
        // every matching product and lets the caller work out the page count.
        var totalCount = await query.CountAsync();
        var items = await query.OrderBy(p => p.Name)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .Include(p => p.Barcodes)
            .Include(p => p.Promotions)
            .Include(p => p.Category)
            .Include(p => p.SubCategory)
            .Include(p => p.Variants.Where(v => v.IsDeleted != true))
            .ToListAsync();
            
        return (items, totalCount);
    }

    /// <summary>
    /// Validation runs before the product is added, so an invalid product throws and nothing is
    /// written.
    /// </summary>
    public async Task<Product> CreateAsync(Product product)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        ValidateProductVariantBarcodes(product, null);
        // Visibility is captured before saving; a new product counts as customer-visible only when
        // it is both active and currently discounted.
        var wasActive = product.IsActive;
        var wasDiscounted = product.IsCurrentlyDiscounted;

        var validationResult = await _validator.ValidateAsync(product);
        if (!validationResult.IsValid)
        {
            throw UserErrors.FromFluentValidation(validationResult.Errors);
        }
        
        // A category id of 0 is stored as null, so "no category" never becomes a foreign key to a
        // category row.
        if (product.CategoryId == null || product.CategoryId == 0) product.CategoryId = null;
        if (product.SubCategoryId == null || product.SubCategoryId == 0) product.SubCategoryId = null;
        
        context.Products.Add(product);
        await context.SaveChangesAsync();

        // Bump the module-wide revision only when the row became customer-visible.
        if (wasActive && wasDiscounted)
        {
            await _changeNotifier.BumpVersionAsync();
        }

        return product;
    }

    /// <summary>
    /// Keeps the stored row and applies the incoming values to it, with barcodes and promotions
    /// handled one by one. If no row has the id, the incoming object is returned without being
    /// saved.
    /// </summary>
    public async Task<Product> UpdateAsync(Product product)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        ValidateProductVariantBarcodes(product, null);
        // This runs before the tracked row is loaded, so barcode removals it queues can later be
        // undone by the barcode loop below when the same entity comes back.
        await EnsureSingleBarcodePerProductAsync(context, product);
        
        // Ensure relationship objects don't clash with foreign keys
        product.Category = null;
        product.SubCategory = null;
        
        var validationResult = await _validator.ValidateAsync(product);
        if (!validationResult.IsValid)
        {
            throw UserErrors.FromFluentValidation(validationResult.Errors);
        }
        
        var current = await context.Products.FindAsync(product.Id);
        if (current != null)
        {
            // Old visibility and price are read from the stored row before SetValues overwrites
            // them, because the notification checks after the save compare old with new.
            var wasActive = current.IsActive;
            var wasDiscounted = current.IsCurrentlyDiscounted;
            var oldRawPrice = current.RawPrice;

            context.Entry(current).CurrentValues.SetValues(product);
            current.CategoryId = product.CategoryId == 0 ? null : product.CategoryId;
            current.SubCategoryId = product.SubCategoryId == 0 ? null : product.SubCategoryId;
            
            // EF Core SetValues doesn't automatically convert empty collections in the passed object
            // to deletions in the target collection, so we must manage the Barcodes explicitly.
            
            // Delete missing barcodes
            var incomingIds = product.Barcodes.Select(b => b.Id).ToList();
            // Matching is by barcode Id, so an incoming barcode with Id 0 never matches a stored
            // one and is added as new in the loop below.
            var toDelete = current.Barcodes.Where(b => !incomingIds.Contains(b.Id)).ToList();
            foreach (var item in toDelete)
            {
                context.ProductBarcodes.Remove(item);
            }
            
            // Apply Promotion changes
            await ApplyPromotionChangesAsync(context, product.Id, product.Promotions);

            // Add/Update remaining or new barcodes
            foreach (var incomingBarcode in product.Barcodes)
            {
                var existing = current.Barcodes.FirstOrDefault(b => b.Id == incomingBarcode.Id);
                if (existing != null)
                {
                    // A barcode queued for deletion earlier in this call but still in the incoming
                    // list is set back to Unchanged before its values are copied, so it is kept.
                    if (context.Entry(existing).State == EntityState.Deleted)
                    {
                        context.Entry(existing).State = EntityState.Unchanged;
                    }
                    context.Entry(existing).CurrentValues.SetValues(incomingBarcode);
                }
                else
                {
                    current.Barcodes.Add(incomingBarcode);
                }
            }
            
            await context.SaveChangesAsync();

            // Bump when the row's visibility changed (active or discounted toggled), or when a
            // visible row's price moved by more than 10%.
            var nowActive = product.IsActive;
            var nowDiscounted = product.IsCurrentlyDiscounted;
            // Any change to active or discounted state bumps; for example, deactivating a
            // discounted product moves it from visible to hidden.
            if (wasActive != nowActive || wasDiscounted != nowDiscounted)
            {
                Console.WriteLine($"[ProductService.UpdateAsync] Bumping revision: id={product.Id} wasActive={wasActive} nowActive={nowActive} wasDiscounted={wasDiscounted} nowDiscounted={nowDiscounted} rawDiscountPct={product.RawDiscountPercentage}");
                await _changeNotifier.BumpVersionAsync();
            }
            else if (product.IsActive && product.IsCurrentlyDiscounted && product.RawPrice > 0)
            {
                // Avoids firing on every random Save.
                var threshold = oldRawPrice * 0.1m;
                var delta = product.RawPrice - oldRawPrice;
                if (Math.Abs(delta) > threshold)
                {
                    Console.WriteLine($"[ProductService.UpdateAsync] Bumping revision (RawPrice threshold): id={product.Id} oldPrice={oldRawPrice} newPrice={product.RawPrice} threshold={threshold}");
                    await _changeNotifier.BumpVersionAsync();
                }
            }

            return current;
        }
        
        return product;
    }

    /// <summary>
    /// Never removes the row: the product is flagged deleted, deactivated and stamped, whatever
    /// GetDeletionModeAsync would report. Returns false only when the id is not found.
    /// </summary>
    public async Task<bool> DeleteAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var product = await context.Products.FindAsync(id);
        if (product == null) return false;

        // Capture pre-delete visibility: only deleting a visible row needs a revision bump.
        var wasReadable = product.IsActive && product.IsCurrentlyDiscounted;

        // Check references
        var hasSales = await context.SaleItems.AnyAsync(si => si.ProductId == id);

        // Just flag the product as deleted instead of physical deletion
        product.IsDeleted = true;
        product.IsActive = false;
        product.DeletedAt = DateTime.UtcNow;

        await context.SaveChangesAsync();

        // The bump depends on state before the delete, because afterwards IsActive is always
        // false.
        if (wasReadable)
        {
            Console.WriteLine($"[ProductService.DeleteAsync] Bumping revision: id={id} hadSales={hasSales}");
            await _changeNotifier.BumpVersionAsync();
        }

        return true;
    }

    /// <summary>
    /// Any sale line for the product gives Archived; a product never sold gives Deactivated. The
    /// product's existence is not checked, so an unknown id gives Deactivated.
    /// </summary>
    public async Task<ProductDeletionMode> GetDeletionModeAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var hasTransactions = await context.SaleItems.AnyAsync(si => si.ProductId == id);
        return hasTransactions ? ProductDeletionMode.Archived : ProductDeletionMode.Deactivated;
    }

    public async Task<Product?> RestoreAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // Only soft-deleted rows match, so an active or unknown id returns null. Restoring bumps
        // the revision when the product comes back discounted.
        var product = await context.Products
            .IgnoreQueryFilters()
            .FirstOrDefaultAsync(p => p.Id == id && p.IsDeleted == true);
        if (product == null) return null;

        // Restoring always makes the product active again, even if it was inactive before
        // deletion.
        product.IsDeleted = false;
        product.IsActive = true;
        product.DeletedAt = null;
        product.UpdatedAt = DateTime.UtcNow;

        await context.SaveChangesAsync();
        if (product.IsCurrentlyDiscounted)
        {
            await _changeNotifier.BumpVersionAsync();
        }
        return product;
    }

    /// <summary>
    /// Returns at once for products without variants. Otherwise throws the first of the product's
    /// barcodes that is also in alreadyOnProduct, compared ignoring case; a null alreadyOnProduct
    /// is treated as empty.
    /// </summary>
    private static void ValidateProductVariantBarcodes(Product product, IEnumerable<ProductBarcode>? alreadyOnProduct)
    {
        if (!product.HasVariants)
        {
            return;
        }

        // Case-insensitive comparison of the product's barcodes against those already in use.
        var existingBarcodes = new HashSet<string>((alreadyOnProduct ?? Enumerable.Empty<ProductBarcode>()).Select(b => b.Barcode), System.StringComparer.OrdinalIgnoreCase);
        var duplicate = product.Barcodes
            .Select(b => b.Barcode)
            .FirstOrDefault(b => existingBarcodes.Contains(b));
        if (duplicate != null)
        {
            throw UserErrors.WithText<System.ArgumentException>(new System.ArgumentException($"Product '{product.Name}' already has variant barcode '{duplicate}'."),
                "ProductService.Barcode.Error.DuplicateWithinProduct",
                product.Name,
                duplicate);
        }
    }

    /// <summary>
    /// The barcode is normalized before lookup, so it must match the normalized form in storage. A
    /// blank result returns false without querying, and an exclude id of 0 is treated as no
    /// exclusion, since unsaved products have Id 0.
    /// </summary>
    public async Task<bool> BarcodeExistsAsync(string barcode, int? excludeProductId = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var normalized = barcode.NormalizeBarcode();
        if (string.IsNullOrWhiteSpace(normalized)) return false;
        var query = context.Products.Where(p => p.Barcodes.Any(b => b.Barcode == normalized));
        if (excludeProductId.HasValue && excludeProductId.Value != 0)
        {
            query = query.Where(p => p.Id != excludeProductId.Value);
        }
        return await query.AnyAsync();
    }

    /// <summary>
    /// Loads every product barcode into a set, then draws eight random decimal digits until a
    /// string not in the set appears. There are 100,000,000 possible strings, and leading zeros are
    /// kept, as in "00412345".
    /// </summary>
    public async Task<string> GenerateBarcodeAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var allBarcodes = await context.Products.AsNoTracking().Select(p => p.Barcodes.Select(b => b.Barcode)).ToListAsync();
        var flatSet = new HashSet<string>(allBarcodes.SelectMany(x => x));
        
        Random random = new Random();
        string newBarcode;
        do
        {
            var chars = "0123456789";
            newBarcode = new string(Enumerable.Repeat(chars, 8)
                .Select(s => s[random.Next(s.Length)]).ToArray());
        } while (flatSet.Contains(newBarcode));

        return newBarcode;
    }

    /// <summary>
    /// Only stamps CreatedAt and saves; no revision bump is made here.
    /// </summary>
    public async Task<Promotion> AddPromotionAsync(Promotion promotion)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        promotion.CreatedAt = DateTime.UtcNow;

        context.Promotions.Add(promotion);
        await context.SaveChangesAsync();
        return promotion;
    }

    /// <summary>
    /// Returns deleted-or-not products as the context query gives them, each with its Promotions
    /// replaced by the promotions in effect now. The replacement collection is not saved, because
    /// this context is disposed without SaveChangesAsync.
    /// </summary>
    public async Task<List<Product>> GetProductsWithActivePromotionsAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var now = DateTime.UtcNow;

        // Load the candidate set: any non-deleted product that carries at least one currently-active promotion.
        // The variant-aware expiry filter is applied in C# below because a single product can carry
        // one promotion that has already ended and another (newer/longer) that is still in effect;
        // a single-bound SQL filter would either hide the row entirely or expose the dead discount.
        var products = await context.Products
            .Include(p => p.Promotions)
            .Include(p => p.Barcodes)
            .Include(p => p.Variants)
            .Where(p => p.Promotions.Any(pr => pr.IsActive))
            .ToListAsync();

        foreach (var product in products)
        {
            // Keep only product-level promotions and Variant-targeted promotions whose backing
            // variant is still active. Variant promotions tied to deleted/retired variants would
            // otherwise produce a phantom discounted row in the UI with no corresponding item.
            var keep = product.Promotions
                .Where(pr => pr.IsActive
                          && (pr.StartDate == null || pr.StartDate <= now)
                          && (pr.EndDate == null || pr.EndDate >= now)
                          && (pr.Target == PromotionTarget.Product
                              || (pr.VariantId != null
                                  && product.Variants.Any(v => v.Id == pr.VariantId && !v.IsDeleted))))
                .ToList();
            product.Promotions = new System.Collections.ObjectModel.ObservableCollection<Promotion>(keep);
        }

        // The filter above can strip a product's only valid promotion, in which case we drop it
        // from the result rather than emit a row with no discount.
        return products.Where(p => p.Promotions.Any()).ToList();
    }

    /// <summary>
    /// The result is ordered by Priority descending, so a promotion with priority 5 comes before
    /// one with 1 and callers can take the first as the winner.
    /// </summary>
    public async Task<List<Promotion>> GetActivePromotionsForProductAsync(int productId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var now = DateTime.UtcNow;

        // Load every active, in-range promotion for the product, then decide reachability in C#: a Product-target row
        // is always eligible, and a Variant-target row is only eligible when its target Variant is still live.
        var promotions = await context.Promotions
            .Where(pr => pr.ProductId == productId && pr.IsActive
                         && (pr.StartDate == null || pr.StartDate <= now)
                         && (pr.EndDate == null || pr.EndDate >= now))
            .ToListAsync();

        // Resolve the set of active Variant ids once for the product.
        var activeVariantIds = await context.Variants
            .Where(v => v.ProductId == productId && !v.IsDeleted)
            .Select(v => (int?)v.Id)
            .ToListAsync();

        return promotions
            .Where(pr => pr.Target == PromotionTarget.Product
                      || (pr.VariantId != null && activeVariantIds.Contains(pr.VariantId)))
            .OrderByDescending(pr => pr.Priority)
            .ToList();
    }

    /// <summary>
    /// Uses less-than-or-equal, so a product with stock 3 and an alert level of 3 is already
    /// listed. Deleted products are not filtered out here.
    /// </summary>
    public async Task<List<Product>> GetLowStockAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products
            .Where(p => p.CurrentStock <= p.LowStockAlert)
            .ToListAsync();
    }

    /// <summary>
    /// Ends active promotions by clearing IsActive and setting EndDate to now, rather than deleting
    /// them. With the Variant target and no variantId, every active variant promotion of the
    /// product is ended; with the Product target, variantId is ignored.
    /// </summary>
    public async Task DeactivatePromotionsAsync(int productId, PromotionTarget target, int? variantId = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        var query = context.Promotions
            .Where(p => p.ProductId == productId && p.IsActive && p.Target == target);
        
        if (target == PromotionTarget.Variant && variantId.HasValue)
            query = query.Where(p => p.VariantId == variantId.Value);
            
        var actives = await query.ToListAsync();
        foreach (var p in actives)
        {
            p.IsActive = false;
            p.EndDate = DateTime.UtcNow;
        }
        
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// An unknown product id does nothing, with no save and no bump; a found product always bumps,
    /// even if the flag already had that value.
    /// </summary>
    public async Task SetSoldOutTodayAsync(int productId, bool soldOut)
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        var product = await context.Products.FirstOrDefaultAsync(p => p.Id == productId);
        if (product != null)
        {
            product.SoldOutToday = soldOut;
            product.UpdatedAt = DateTime.UtcNow;
            await context.SaveChangesAsync();
            await _changeNotifier.BumpVersionAsync();
        }
    }

    /// <summary>
    /// Same pattern as SetSoldOutTodayAsync: a missing promotion is ignored, and a found one is
    /// saved and then bumped.
    /// </summary>
    public async Task SetPromotionHiddenFromDisplayAsync(int promotionId, bool hidden)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        var promotion = await context.Promotions.FirstOrDefaultAsync(p => p.Id == promotionId);
        if (promotion != null)
        {
            promotion.IsHiddenFromDisplay = hidden;
            await context.SaveChangesAsync();
            await _changeNotifier.BumpVersionAsync();
        }
    }

    /// <summary>
    /// Opens one package: the bulk parent loses one package and its linked split product gains
    /// BaseUnitsPerPackage base units, with at least 1 used when that value is not positive. The
    /// shop configuration row must exist, because FirstAsync throws when there is none.
    /// </summary>
    public async Task BreakBulkAsync(int productId, int userId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var config = await context.ShopConfigurations.FirstAsync();

        var product = await context.Products.FindAsync(productId);
        if (product == null) throw UserErrors.WithText<NotFoundException>(new NotFoundException($"Product {productId} not found"), oa.ud.du(), productId);
        
        if (!product.IsBulkParent) throw UserErrors.WithText<System.ArgumentException>(new System.ArgumentException($"Product is not a bulk package"), oa.ud.dv());

        // Determine step size (target stock increase)
        var stepSize = product.BaseUnitsPerPackage > 0 ? product.BaseUnitsPerPackage : 1;

        // Decrement bulk parent by exactly 1
        decimal oldPackageStock = product.CurrentStock;
        product.CurrentStock -= 1;
        product.UpdatedAt = DateTime.UtcNow;

        // Increment locker by exactly `stepSize` to preserve fractions
        var bulkSplit = await context.BulkSplits.FirstOrDefaultAsync(bs => bs.BulkProductId == productId);
        if (bulkSplit != null)
        {
            var locker = await context.Products.FindAsync(bulkSplit.SplitProductId);
            if (locker != null)
            {
                // A split product with InventoryMode None keeps its stock figure, but its
                // UpdatedAt still changes.
                if (locker.InventoryMode != InventoryMode.None)
                {
                    locker.CurrentStock += stepSize;
                }

                locker.UpdatedAt = DateTime.UtcNow;
            }
        }

        // Create InventoryTransaction for the bulk package decrement
        var invTx = new InventoryTransaction
        {
            ProductId = productId,
            Amount = -1,
            Reason = "Break Bulk (-1 and releases units)",
            UserId = userId,
            Timestamp = DateTime.UtcNow,
            Location = _localizer["ProductsPage.BreakBulk.Location"]
        };
        context.InventoryTransactions.Add(invTx);

        // The stock changes and the transaction are saved together in one SaveChangesAsync; the
        // ledger lines below come after it, so a failed save writes no ledger line.
        await context.SaveChangesAsync();

        // Write Stock Ledger AFTER success
        var logger = App.RootServices?.GetService<IStockLedgerLogger>();
        var lockerIdForLedger = bulkSplit?.SplitProductId;

        // Ledger line 1 (BULK): the package decrement, expressed in base units.
        if (product.InventoryMode == InventoryMode.Bulk &&
            product.BaseUnitsPerPackage > 0)
        {
            var unitsPerBulk = product.BaseUnitsPerPackage;
            if (product.CurrentStock != oldPackageStock && logger != null)
            {
                await logger.LogStockChangeAsync(
                    eventType: "BreakBulk_Bulk",
                    trigger: "Break Bulk",
                    productId: productId,
                    productName: product.Name,
                    barcode: product.SKU,
                    productTypeAtTime: product.InventoryMode.ToString(),
                    deltaStock: (product.CurrentStock - oldPackageStock) * unitsPerBulk,
                    stockBefore: oldPackageStock * unitsPerBulk,
                    stockAfter: product.CurrentStock * unitsPerBulk,
                    userId: userId,
                    referenceType: "BulkDelta",
                    referenceId: productId);
            }

            // Ledger line 2: [LOCKER] release of +stepSize units.
            if (lockerIdForLedger != null && logger != null)
            {
                var locker = await context.Products.FindAsync(lockerIdForLedger.Value);
                if (locker != null)
                {
                    // The split product's "before" figure is rebuilt by subtracting stepSize from
                    // its saved stock, since it was not captured before the increment.
                    var lockerStockBeforeUnits = locker.CurrentStock - stepSize;
                    var packageStockBeforeUnits = product.CurrentStock + 1; // pre-decrement
                    var packageStockAfterUnits = product.CurrentStock;      // post-decrement

                    await logger.LogStockChangeAsync(
                        eventType: "BreakBulk_Locker",
                        trigger: "Break Bulk",
                        productId: locker.Id,
                        productName: locker.Name,
                        barcode: locker.SKU,
                        productTypeAtTime: locker.InventoryMode.ToString(),
                        deltaStock: stepSize,
                        stockBefore: lockerStockBeforeUnits,
                        stockAfter: locker.CurrentStock,
                        userId: userId,
                        referenceType: "BreakBulk",
                        referenceId: locker.Id,
                        traceGuid: null,
                        notes: $"Released {stepSize} units from packet {productId}. Packet: {packageStockBeforeUnits} → {packageStockAfterUnits} units.");
                }
            }
        }
    }

    /// <summary>
    /// For bulk products the split record and the split product must both exist, otherwise it
    /// throws before any stock is changed. The inventory transaction records amount as passed,
    /// whichever branch ran.
    /// </summary>
    public async Task AdjustStockAsync(int productId, decimal amount, string reason, int userId, string? reference = null)
    {
        var logger = App.RootServices?.GetService<IStockLedgerLogger>();
        
        using var context = await _contextFactory.CreateDbContextAsync();
        var product = await context.Products.FindAsync(productId);
        if (product == null) throw UserErrors.WithText<NotFoundException>(new NotFoundException($"Product {productId} not found"), oa.ud.du(), productId);

        bool isBulk = product.InventoryMode == InventoryMode.Bulk;
        int? relatedLockerId = null;
        decimal oldPackageStock = 0;

        if (isBulk)
        {
            var bulkSplit = await context.BulkSplits.FirstOrDefaultAsync(bs => bs.BulkProductId == productId)
                ?? throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException($"Bulk package {productId} does not have a configured split."), oa.ud.dw());

            var locker = await context.Products.FindAsync(bulkSplit.SplitProductId)
                ?? throw UserErrors.WithText<NotFoundException>(new NotFoundException($"Locker product {bulkSplit.SplitProductId} not found"), oa.ud.dx());

            // The full amount is added to the split product when it tracks stock; the package
            // itself is adjusted below after its old stock has been captured for the ledger.
            if (locker.InventoryMode != InventoryMode.None)
            {
                locker.CurrentStock += amount;
            }

            locker.UpdatedAt = DateTime.UtcNow;
            relatedLockerId = locker.Id;
            oldPackageStock = product.CurrentStock;
            product.CurrentStock += (int)amount;
        }
        else
        {
            product.CurrentStock += amount;
        }

        product.UpdatedAt = DateTime.UtcNow;
        context.InventoryTransactions.Add(new InventoryTransaction
        {
            ProductId = productId,
            Amount = amount,
            Reason = reason,
            UserId = userId,
            Timestamp = DateTime.UtcNow,
            Location = _localizer["ProductsPage.StockAdjustment.Location"]
        });

        await context.SaveChangesAsync();

        // Write Stock Ledger AFTER success
        if (isBulk && oldPackageStock != product.CurrentStock && logger != null)
        {
            await logger.LogStockChangeAsync(
                eventType: "ManualAdjustment_Package",
                trigger: "Manual Adjustment",
                productId: productId,
                productName: product.Name,
                barcode: product.SKU,
                productTypeAtTime: product.InventoryMode.ToString(),
                deltaStock: product.CurrentStock - oldPackageStock,
                stockBefore: oldPackageStock,
                stockAfter: product.CurrentStock,
                userId: userId,
                traceGuid: null, 
                referenceType: "ManualAdjustment",
                referenceId: productId,
                notes: $"{reason} | {reference ?? ""}");
        }
        else if (!isBulk && product.CurrentStock != (product.CurrentStock - amount) && logger != null)
        {
            await logger.LogStockChangeAsync(
                eventType: "ManualAdjustment",
                trigger: "Manual Adjustment",
                productId: productId,
                productName: product.Name,
                barcode: product.SKU,
                productTypeAtTime: product.InventoryMode.ToString(),
                deltaStock: amount,
                stockBefore: product.CurrentStock - amount,
                stockAfter: product.CurrentStock,
                userId: userId,
                referenceType: "ManualAdjustment",
                referenceId: productId,
                notes: $"{reason} | {reference ?? ""}");
        }
    }
    
    /// <summary>
    /// Rescales RawPrice and CostPrice of weighted products when the weight unit changes: Kg to
    /// 100g divides by 10 (25.00 per kg becomes 2.50 per 100g), and 100g to Kg multiplies by 10.
    /// Blank or equal units return at once; any other unit pair changes no prices.
    /// </summary>
    public async Task ConvertProductWeightsAsync(string oldUnit, string newUnit)
    {
        if (string.IsNullOrWhiteSpace(oldUnit) || string.IsNullOrWhiteSpace(newUnit) || oldUnit == newUnit) return;
        using var context = await _contextFactory.CreateDbContextAsync();
        var weightedProducts = await context.Products.Where(p => p.IsWeighted).ToListAsync();
        if (!weightedProducts.Any()) return;
        foreach (var p in weightedProducts)
        {
            if (oldUnit == "Kg" && newUnit == "100g")
            {
                // Zero or negative prices are left as they are, so only positive prices are
                // rescaled.
                if (p.RawPrice > 0) p.RawPrice /= 10m;
                if (p.CostPrice > 0) p.CostPrice /= 10m;
            }
            else if (oldUnit == "100g" && newUnit == "Kg")
            {
                if (p.RawPrice > 0) p.RawPrice *= 10m;
                if (p.CostPrice > 0) p.CostPrice *= 10m;
            }
        }
        await context.SaveChangesAsync();
    }
}
