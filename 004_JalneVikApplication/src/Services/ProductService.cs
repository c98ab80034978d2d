/*
 * Serves catalogue reads and writes over Entity Framework Core, each public method opening its own
 * context from the factory and disposing it on return, so no tracked entities carry over between
 * calls and read results come back detached. Writes follow one order: check input, change
 * entities, refresh the sales report snapshot through SalesReportSnapshotSync, save, and only then
 * publish change signals so tills reload committed data. Deletion, its preview and restore share
 * one rule: a product referenced by sale, purchase, expense or restock rows is archived with
 * soft-delete flags rather than removed.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Data;
using FluentValidation;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    /// <summary>
    /// Source of a fresh context per call; the service keeps no context of its own, so concurrent
    /// calls do not share change tracking.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> contextFactory;
    private readonly IAuditService auditService;
    private readonly IAuthService authService;
    private readonly IValidator<Product> validator;
    private readonly IStringLocalizer localizer;
    /// <summary>
    /// Receives an entity-type signal after each successful save; the signals are what make
    /// connected tills refresh their copies.
    /// </summary>
    private readonly INetworkChangeNotifier changeNotifier;

    public ProductService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IAuthService authService, IValidator<Product> validator, IStringLocalizer localizer, INetworkChangeNotifier changeNotifier) {
        this.localizer = localizer;
        this.contextFactory = contextFactory;
        this.auditService = auditService;
        this.authService = authService;
        this.validator = validator;
        this.changeNotifier = changeNotifier;
    }

    public async Task<List<Product>> GetAllAsync() {
        using var context = contextFactory.CreateDbContext();
        // Sorted by name and detached, with only category and supplier loaded, so the list is
        // meant for display rather than editing.
        return await context.Products
            .Include(p => p.Category)
            .Include(p => p.Supplier)
            .AsNoTracking()
            .OrderBy(p => p.Name)
            .ToListAsync();
    }

    public async Task<Product?> GetByIdAsync(int id) {
        using var context = contextFactory.CreateDbContext();
        // AsSingleQuery fetches the whole graph (recipe supplies, variants, barcodes, images and
        // their variants) in one joined statement, so the pieces come from one consistent read.
        return await context.Products
            .Include(p => p.Category)
            .Include(p => p.Supplier)
            .Include(p => p.RecipeItems)
                .ThenInclude(ri => ri.Supply)
            .Include(p => p.Variants)
            .Include(p => p.Barcodes)
            .Include(p => p.Images)
                .ThenInclude(i => i.ProductImageVariants)
            .AsSingleQuery()
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.ProductId == id);
    }

    public async Task<Product?> GetByBarcodeAsync(string barcode) {
        using var context = contextFactory.CreateDbContext();
        // Matches only the product's main Barcode column, exactly; codes held in the barcode or
        // variant tables are not found here, unlike in SearchAsync.
        return await context.Products
            .Include(p => p.Category)
            .Include(p => p.Supplier)
            .Include(p => p.Variants)
            .Include(p => p.Barcodes)
            .Include(p => p.Images)
                .ThenInclude(i => i.ProductImageVariants)
            .AsSingleQuery()
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.Barcode == barcode);
    }

    public async Task<Product?> GetByScaleCodeAsync(string scaleCode) {
        // Blank or whitespace codes return null without touching the database.
        if (string.IsNullOrWhiteSpace(scaleCode)) return null;
        using var context = contextFactory.CreateDbContext();
        return await context.Products
            .Include(p => p.Category)
            .Include(p => p.Supplier)
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.ScaleCode == scaleCode);
    }

    /// <summary>
    /// excludeProductId lets an edit form ignore the product being edited; blank codes count as not
    /// existing, and the default query filters stay on, unlike BarcodeExistsAsync.
    /// </summary>
    public async Task<bool> ScaleCodeExistsAsync(string scaleCode, int? excludeProductId = null) {
        if (string.IsNullOrWhiteSpace(scaleCode)) return false;
        using var context = contextFactory.CreateDbContext();
        var query = context.Products
            .AsNoTracking()
            .Where(p => p.ScaleCode == scaleCode);
        if (excludeProductId.HasValue)
            query = query.Where(p => p.ProductId != excludeProductId.Value);
        return await query.AsNoTracking().AnyAsync();
    }

    /// <summary>
    /// Only guards main barcode uniqueness: it looks across every product, archived ones included
    /// through IgnoreQueryFilters, other than the one with this ProductId, and throws a localized
    /// error on a match. It adds nothing to the context; both CreateAsync and UpdateAsync call it
    /// before validation.
    /// </summary>
    private async Task SaveProductAsync(JalneVikDbContext context, Product product) {
        if (!string.IsNullOrWhiteSpace(product.Barcode)) {
            var exists = await context.Products.IgnoreQueryFilters()
                .AsNoTracking()
                .AnyAsync(p => p.Barcode == product.Barcode && p.ProductId != product.ProductId);
            if (exists)
                throw UserErrors.WithText<InvalidOperationException>(
                    new InvalidOperationException("Duplicate product barcode: " + product.Barcode),
                    localizer["Validation_DuplicateBarcode", product.Barcode]);
        }
    }

    // Soft-delete-aware lookup: surfaces archived products so callers can distinguish "archived" from "really missing".
    public async Task<Product?> GetArchivedByBarcodeAsync(string barcode) {
        // IgnoreQueryFilters is needed here because the match must include rows with IsDeleted
        // set.
        using var context = contextFactory.CreateDbContext();
        return await context.Products.IgnoreQueryFilters()
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.Barcode == barcode && p.IsDeleted);
    }

    /// <summary>
    /// Filters stack: archived rows only with includeDeleted, inactive ones only with
    /// includeInactive, and onlyDiscounted keeps products flagged HasActivePromotion; take of null,
    /// zero or less means no limit.
    /// </summary>
    public async Task<List<Product>> SearchAsync(string term, bool onlyDiscounted = false, bool includeInactive = false, bool includeDeleted = false, int? take = null) {
        using var context = contextFactory.CreateDbContext();
        var query = context.Products.AsNoTracking();
        if (includeDeleted) query = query.IgnoreQueryFilters();
        if (!includeInactive) query = query.Where(p => p.IsActive);
        if (onlyDiscounted) query = query.Where(p => p.HasActivePromotion);

        if (!string.IsNullOrWhiteSpace(term)) {
            var t = term.Trim();
            // An all-digit term may be a code, so it is also compared exactly against main,
            // alternative, scale and variant codes; any other term only matches names. For "8001"
            // a product named "Pack 8001" and one whose scale code is "8001" both come back.
            bool numeric = t.All(char.IsDigit);
            if (numeric)
                query = query.Where(p => p.Name.ILike($"%{t}%") ||
                                         p.Barcode == t ||
                                         p.BarcodeVariants.Any(bv => bv.Barcode == t) ||
                                         p.ScaleCode == t ||
                                         p.Variants.Any(v => v.Variant.Barcode == t || v.Variant.ScaleCode == t));
            else
                query = query.Where(p => p.Name.ILike($"%{t}%"));
        }

        query = query.OrderBy(p => p.Name);
        if (take is > 0) query = query.Take(take.Value);
        return await query.ToListAsync();
    }

    /// <summary>
    /// Page numbers start at 1: page 3 with pageSize 20 skips 40 rows and takes 20.
    /// </summary>
    public async Task<(List<Product> Items, int TotalCount)> GetPagedProductsAsync(string? search, int page, int pageSize) {
        using var context = contextFactory.CreateDbContext();
        var query = context.Products
            .Include(p => p.Category)
            .Include(p => p.Supplier)
            .AsNoTracking();

        if (!string.IsNullOrWhiteSpace(search)) {
            var t = search.Trim();
            bool numeric = t.All(char.IsDigit);
            // Unlike SearchAsync, a non-digit term still matches main, alternative and scale codes
            // exactly; only variant codes need an all-digit term.
            if (numeric)
                query = query.Where(p => p.Name.ILike("%" + t + "%")
                    || p.Barcode == t
                    || p.BarcodeVariants.Any(bv => bv.Barcode == t)
                    || p.ScaleCode == t
                    || p.Variants.Any(v => v.Variant.Barcode == t || v.Variant.ScaleCode == t));
            else
                query = query.Where(p => p.Name.ILike("%" + t + "%")
                    || p.Barcode == t
                    || p.BarcodeVariants.Any(bv => bv.Barcode == t)
                    || p.ScaleCode == t);
        }

        // The count runs on the filtered query before ordering and paging, so TotalCount is the
        // full number of matches across all pages.
        var total = await query.CountAsync();
        var items = await query.OrderBy(p => p.Name)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();
        return (items, total);
    }

    public async Task<Product> CreateAsync(Product product) {
        using var context = contextFactory.CreateDbContext();
        await SaveProductAsync(context, product);
        // A new product has no stored barcodes yet, so an empty list is handed to
        // EnsureUniqueVariantBarcodes as the set it checks against.
        var alreadyOnProduct = new List<ProductBarcode>();
        var result = await validator.ValidateAsync(product);
        // All validator messages are joined with spaces into one user-facing text, while the
        // ValidationException keeps the separate errors.
        if (!result.IsValid)
            throw UserErrors.WithText<ValidationException>(
                new ValidationException(result.Errors),
                string.Join(' ', result.Errors.Select(x => x.ErrorMessage)));

        EnsureUniqueVariantBarcodes(product, alreadyOnProduct);

        // The next code number is one above the highest positive CodeSequence, archived products
        // included. With a highest value of 41 the new product gets 42; with none, MaxAsync yields
        // null, null + 1 stays null and ?? gives 1.
        product.CodeSequence = await context.Products
            .IgnoreQueryFilters()
            .Where(p => p.CodeSequence > 0)
            .Select(p => (int?)p.CodeSequence)
            .MaxAsync() + 1 ?? 1;

        context.Products.Add(product);
        // The snapshot row is queued in the same context so it is written by the same
        // SaveChangesAsync as the product.
        SalesReportSnapshotSync.UpsertRelation(context, product, reason: "product_created");
        await context.SaveChangesAsync();
        // Barcode and variant signals go out only when those collections hold items; the products
        // signal always goes out.
        if (product.Barcodes.Count > 0) await changeNotifier.PublishAsync(ChangeEntityTypes.ProductBarcodes);
        if (product.Variants.Count > 0) await changeNotifier.PublishAsync(ChangeEntityTypes.ProductVariants);
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
        return product;
    }

    public async Task<Product> UpdateAsync(Product product) {
        using var context = contextFactory.CreateDbContext();
        await SaveProductAsync(context, product);
        // Only main barcode rows are loaded, those with no VariantId; barcodes tied to variants
        // are left alone.
        var existingBarcodes = await context.ProductBarcodes
            .AsNoTracking()
            .Where(b => b.ProductId == product.ProductId && b.VariantId == null)
            .ToListAsync();

        // Entries with a blank type count as main barcodes and are normalised to type "Main" and
        // active before the comparison.
        var desired = product.Barcodes.Where(b => string.IsNullOrWhiteSpace(b.BarcodeType) || b.BarcodeType == "Main").ToList();
        foreach (var item in desired) {
            item.BarcodeType = "Main";
            item.IsActive = true;
        }

        // The stored rows and the submitted list are diffed by barcode text in memory, which is
        // case-sensitive: stored {A, B} against submitted {B, C} removes A and adds C, and B is
        // left untouched.
        var toRemove = existingBarcodes.Where(e => !desired.Any(d => d.Barcode == e.Barcode)).ToList();
        var toAdd = desired.Where(d => !existingBarcodes.Any(e => e.Barcode == d.Barcode)).ToList();

        context.ProductBarcodes.RemoveRange(toRemove);
        context.ProductBarcodes.AddRange(toAdd);

        var existingBarcodeVariants = await context.ProductBarcodeVariants
            .AsNoTracking()
            .Where(b => b.ProductId == product.ProductId)
            .ToListAsync();
        var desiredBarcodeVariants = product.BarcodeVariants.Where(b => !string.IsNullOrWhiteSpace(b.Barcode)).ToList();
        var barcodeVariantsToRemove = existingBarcodeVariants.Where(e => !desiredBarcodeVariants.Any(d => d.Barcode == e.Barcode)).ToList();
        var barcodeVariantsToAdd = desiredBarcodeVariants.Where(d => !existingBarcodeVariants.Any(e => e.Barcode == d.Barcode)).ToList();
        context.ProductBarcodeVariants.RemoveRange(barcodeVariantsToRemove);
        context.ProductBarcodeVariants.AddRange(barcodeVariantsToAdd);

        EnsureUniqueVariantBarcodes(product, Enumerable.Empty<ProductBarcode>());

        // Read before Update so that an archived product passes a discontinued time to the
        // snapshot, while a live one passes null.
        var softDeletedNow = product.IsDeleted;
        // Update attaches the detached product graph and marks it modified, so every scalar column
        // is written back, not only changed ones.
        context.Products.Update(product);
        SalesReportSnapshotSync.UpsertRelation(context, product, discontinuedAtUtc: softDeletedNow ? DateTime.UtcNow : null, reason: "product_updated");
        await context.SaveChangesAsync();
        // Barcode and variant signals depend on what changed here; ProductVariants is also sent
        // when HasVariants is set even with no loaded variants.
        if (toRemove.Count > 0 || toAdd.Count > 0) await changeNotifier.PublishAsync(ChangeEntityTypes.ProductBarcodes);
        if (barcodeVariantsToRemove.Count > 0 || barcodeVariantsToAdd.Count > 0) await changeNotifier.PublishAsync(ChangeEntityTypes.ProductBarcodes);
        if (product.Variants.Count > 0 || product.HasVariants) await changeNotifier.PublishAsync(ChangeEntityTypes.ProductVariants);
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);

        return product;
    }

    public async Task<bool> DeleteAsync(int id) {
        using var context = contextFactory.CreateDbContext();
        // This lookup ignores the default query filters so archived products are found, and a
        // product it does not find makes the method return false with nothing changed.
        var product = await context.Products.IgnoreQueryFilters().FirstOrDefaultAsync(p => p.ProductId == id);
        if (product == null) return false;

        // A product counts as referenced when any sale line, purchase order line, expense line or
        // restock order points to it, either as the product or as the suggested product; the
        // checks stop at the first match.
        bool isReferenced = await context.SaleItems.AnyAsync(si => si.ProductId == id)
                            || await context.PurchaseOrderItems.AnyAsync(poi => poi.ProductId == id)
                            || await context.ExpenseItems.AnyAsync(ei => ei.ProductId == id)
                            || await context.RestockOrders.AnyAsync(ro => ro.SuggestedProductId == id)
                            || await context.RestockOrders.AnyAsync(ro => ro.ProductId == id);

        // For a product that is already inactive or archived: referenced ones are archived and
        // attributed to the current user, unreferenced ones are removed outright.
        if (!product.IsActive || product.IsDeleted) {
            if (isReferenced) {
                product.IsDeleted = true;
                product.DeletedAt = DateTime.UtcNow;
                product.DeletedBy = authService.CurrentUser?.UserId;
                product.IsManuallyDeleted = true;
                product.IsActive = false;
                // This branch saves the archive flags at once, before the audit entry; the
                // snapshot upsert after it is written by the final SaveChangesAsync.
                await context.SaveChangesAsync();
                await auditService.LogAsync("Product", id, "SoftDelete", membershipOnly: true);
                SalesReportSnapshotSync.UpsertRelation(context, product, discontinuedAtUtc: DateTime.UtcNow, reason: "product_soft_deleted");
            } else {
                context.Products.Remove(product);
                await auditService.LogAsync("Product", id, "Delete");
            }
        } else {
            // For an active product the referenced case also deactivates promotions linked to it,
            // so an archived product leaves no live discount behind.
            if (isReferenced) {
                var linkedPromotions = await context.Promotions
                    .Where(pr => pr.LinkedProductId == id)
                    .ToListAsync();
                foreach (var pr in linkedPromotions)
                    pr.IsActive = false;

                product.IsDeleted = true;
                product.DeletedAt = DateTime.UtcNow;
                product.DeletedBy = authService.CurrentUser?.UserId;
                product.IsManuallyDeleted = true;
                product.IsActive = false;
                await auditService.LogAsync("Product", id, "SoftDelete", membershipOnly: true);
                SalesReportSnapshotSync.UpsertRelation(context, product, discontinuedAtUtc: DateTime.UtcNow, reason: "product_soft_deleted");
            } else {
                context.Products.Remove(product);
                await auditService.LogAsync("Product", id, "Delete");
            }
        }

        // Writes the hard removal or the active-product archive and any pending snapshot, then
        // tells tills the catalogue changed.
        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
        return true;
    }

    /// <summary>
    /// Previews which path DeleteAsync would take, with the same reference checks: None if the id
    /// is unknown, HardDelete when nothing refers to it, SoftDelete for an inactive or archived
    /// product with references, and LinkedSoftDelete for an active one, whose promotions are also
    /// deactivated.
    /// </summary>
    public async Task<ProductDeletionMode> GetDeletionModeAsync(int id) {
        using var context = contextFactory.CreateDbContext();
        var product = await context.Products
            .IgnoreQueryFilters()
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.ProductId == id);
        if (product == null) return ProductDeletionMode.None;

        bool isReferenced = await context.SaleItems.AnyAsync(si => si.ProductId == id)
                            || await context.PurchaseOrderItems.AnyAsync(poi => poi.ProductId == id)
                            || await context.ExpenseItems.AnyAsync(ei => ei.ProductId == id)
                            || await context.RestockOrders.AnyAsync(ro => ro.SuggestedProductId == id)
                            || await context.RestockOrders.AnyAsync(ro => ro.ProductId == id);

        if (!product.IsActive || product.IsDeleted) {
            return isReferenced ? ProductDeletionMode.SoftDelete : ProductDeletionMode.HardDelete;
        }

        return isReferenced ? ProductDeletionMode.LinkedSoftDelete : ProductDeletionMode.HardDelete;
    }

    /// <summary>
    /// Same five reference checks as the delete paths, stopping at the first match.
    /// </summary>
    private static async Task<bool> IsProductInUseAsync(JalneVikDbContext context, int id) {
        return await context.SaleItems.AnyAsync(si => si.ProductId == id)
               || await context.PurchaseOrderItems.AnyAsync(poi => poi.ProductId == id)
               || await context.ExpenseItems.AnyAsync(ei => ei.ProductId == id)
               || await context.RestockOrders.AnyAsync(ro => ro.SuggestedProductId == id)
               || await context.RestockOrders.AnyAsync(ro => ro.ProductId == id);
    }

    public async Task<Product?> RestoreAsync(int id) {
        using var context = contextFactory.CreateDbContext();
        var product = await context.Products.IgnoreQueryFilters().FirstOrDefaultAsync(p => p.ProductId == id);
        // Unknown ids return null and products that are not archived come back unchanged, so
        // calling this twice does nothing the second time.
        if (product == null || !product.IsDeleted) return product;

        // Name, barcode and scale code are trimmed before comparison, and blank codes become null
        // so they do not narrow the duplicate search.
        var name = (product.Name ?? string.Empty).Trim();
        var barcode = string.IsNullOrWhiteSpace(product.Barcode) ? null : product.Barcode!.Trim();
        var scale = string.IsNullOrWhiteSpace(product.ScaleCode) ? null : product.ScaleCode!.Trim();

        var existingQuery = context.Products
            .IgnoreQueryFilters()
            .Where(p => !p.IsDeleted)
            .Where(p => p.Name == name);

        // The duplicate search is on live products with the same name, narrowed by barcode when
        // there is one, else by scale code, else by name alone. Restoring "Milk" with barcode 123
        // is refused only if a live "Milk" with barcode 123 exists.
        if (barcode != null) {
            existingQuery = existingQuery.Where(p => p.Barcode == barcode);
        } else if (scale != null) {
            existingQuery = existingQuery.Where(p => p.ScaleCode == scale);
        }

        var duplicate = await existingQuery.FirstOrDefaultAsync(p => p.ProductId != id);
        if (duplicate != null) {
            // The message shows the other product's barcode, or its scale code when it has no
            // barcode, or an empty string.
            var duplicateBarcode = string.IsNullOrWhiteSpace(duplicate.Barcode) ? duplicate.ScaleCode : duplicate.Barcode;
            throw UserErrors.WithText<InvalidOperationException>(
                new InvalidOperationException("restore aborted: duplicate name+barcode exists"),
                localizer["Restore_Product_Duplicate", duplicate.Name, duplicateBarcode ?? ""]);
        }

        product.IsDeleted = false;
        product.DeletedAt = null;
        product.DeletedBy = null;
        product.IsManuallyDeleted = false;
        product.IsActive = true;
        // The restored flags are saved first; the audit entry and the snapshot upsert follow, and
        // the snapshot goes out with the second save.
        await context.SaveChangesAsync();

        await auditService.LogAsync("Product", id, "Restore");
        SalesReportSnapshotSync.UpsertRelation(context, product, discontinuedAtUtc: null, reason: "product_restored");
        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
        return product;
    }

    /// <summary>
    /// Only applies to products with variants. It collects the given barcodes into a
    /// case-insensitive set and throws a localized ArgumentException naming the first non-blank
    /// barcode of the product that is also in that set.
    /// </summary>
    private static void EnsureUniqueVariantBarcodes(Product product, IEnumerable<ProductBarcode> alreadyOnProduct) {
        if (!product.HasVariants) return;
        var existingBarcodes = new HashSet<string>(
            (alreadyOnProduct ?? Enumerable.Empty<ProductBarcode>())
                .Select(b => b.Barcode!),
            StringComparer.OrdinalIgnoreCase);

        var variantBarcode = product.Barcodes
            .Select(b => b.Barcode!)
            .FirstOrDefault(b => !string.IsNullOrWhiteSpace(b) && existingBarcodes.Contains(b));
        if (variantBarcode != null)
            throw UserErrors.WithText<ArgumentException>(
                new ArgumentException($"Variant product '{product.Name}' reuses main barcode '{variantBarcode}' already declared on the same product. Variants must use a distinct barcode."),
                "Validation_VariantBarcodeReusesMainBarcode", new object[] { product.Name, variantBarcode });
    }

    /// <summary>
    /// Checks main barcodes of all products, archived included, then alternative barcodes in
    /// ProductBarcodeVariants; the variant query runs only when no main barcode matched.
    /// excludeProductId removes the edited product from both checks.
    /// </summary>
    public async Task<bool> BarcodeExistsAsync(string barcode, int? excludeProductId = null) {
        if (string.IsNullOrWhiteSpace(barcode)) return false;
        using var context = contextFactory.CreateDbContext();
        var query = context.Products.IgnoreQueryFilters().AsNoTracking().Where(p => p.Barcode == barcode);
        if (excludeProductId.HasValue)
            query = query.Where(p => p.ProductId != excludeProductId.Value);
        var exists = await query.AnyAsync();
        if (exists) return true;
        var variantExistsQuery = context.ProductBarcodeVariants.IgnoreQueryFilters().AsNoTracking().Where(pb => pb.Barcode == barcode);
        if (excludeProductId.HasValue)
            variantExistsQuery = variantExistsQuery.Where(pb => pb.ProductId != excludeProductId.Value);
        return await variantExistsQuery.AnyAsync();
    }

    /// <summary>
    /// The statement first adds the sequence row if it is missing, then moves last_value to the
    /// larger of itself and the highest product_id, plus one, and returns the new value. With
    /// last_value 100 and highest product_id 120 it returns 121.
    /// </summary>
    public async Task<string> GenerateBarcodeAsync() {
        using var context = contextFactory.CreateDbContext();
        const string nextIdSql = @"
            INSERT INTO numeric_sequences AS ns (sequence_key, last_value, increment_by)
            VALUES ('Storico Prodotti Aperto', COALESCE((SELECT MAX(p.product_id) FROM products p), 0) + 1, 1)
            ON CONFLICT (sequence_key) DO UPDATE SET last_value =
                GREATEST(ns.last_value, COALESCE((SELECT MAX(p.product_id) FROM products p), 0)) + 1
            RETURNING ns.last_value AS ""Value""";
        var nextId = (await context.Database.SqlQueryRaw<int>(nextIdSql).ToListAsync()).First();
        // The loop takes another value while the candidate equals an existing product id, archived
        // ones included, so the returned code never matches one.
        while (await context.Products.IgnoreQueryFilters().AnyAsync(p => p.ProductId == nextId)) {
            nextId = (await context.Database.SqlQueryRaw<int>(nextIdSql).ToListAsync()).First();
        }
        return nextId.ToString();
    }

    public async Task<Promotion> AddPromotionAsync(Promotion promotion) {
        using var context = contextFactory.CreateDbContext();
        // The promotion is saved as given; HasActivePromotion on the linked product is not set
        // here.
        context.Promotions.Add(promotion);
        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
        return promotion;
    }

    public async Task<List<Product>> GetProductsWithActivePromotionsAsync() {
        using var context = contextFactory.CreateDbContext();
        var now = DateTime.UtcNow;
        // A product needs both the HasActivePromotion flag and a linked promotion that is active
        // and whose window contains the current UTC time; a null start or end date leaves that
        // side open.
        return await context.Products
            .Where(p => p.HasActivePromotion)
            .Where(p => context.Promotions.Any(pr =>
                pr.LinkedProductId == p.ProductId &&
                pr.IsActive &&
                (pr.StartDate == null || pr.StartDate <= now) &&
                (pr.EndDate == null || pr.EndDate >= now)))
            .ToListAsync();
    }

    public async Task<List<Promotion>> GetActivePromotionsForProductAsync(int productId) {
        using var context = contextFactory.CreateDbContext();
        var now = DateTime.UtcNow;
        // Same window rule as above, checked against UTC time; both ends are inclusive.
        return await context.Promotions
            .Where(p => p.LinkedProductId == productId && p.IsActive)
            .Where(p => p.StartDate == null || p.StartDate <= now)
            .Where(p => p.EndDate == null || p.EndDate >= now)
            .ToListAsync();
    }

    public async Task<List<Product>> GetLowStockAsync() {
        using var context = contextFactory.CreateDbContext();
        // Includes products exactly at their minimum, with the lowest stock first.
        return await context.Products
            .Where(p => p.CurrentStock <= p.MinimumStock)
            .OrderBy(p => p.CurrentStock)
            .ToListAsync();
    }

    /// <summary>
    /// With no variantId, every active promotion of the given target on the product is ended; with
    /// one, only those for that variant or for no variant. Promotions that were switched off by
    /// hand are left out.
    /// </summary>
    public async Task DeactivatePromotionsAsync(int productId, PromotionTarget target, int? variantId = null) {
        using var context = contextFactory.CreateDbContext();

        var deactivatedIds = await context.Promotions.IgnoreQueryFilters()
            .Where(p => p.LinkedProductId == productId
                && p.Target == target
                && p.IsActive
                && !p.IsManuallyDeactivated
                && (variantId == null || p.VariantId == null || p.VariantId == variantId))
            .Select(p => p.PromotionId)
            .ToListAsync();
        if (deactivatedIds.Count == 0) return;

        // ExecuteUpdateAsync writes straight to the database at once, outside the change tracker,
        // so these rows are already inactive before the checks below.
        await context.Promotions.IgnoreQueryFilters()
            .Where(p => deactivatedIds.Contains(p.PromotionId))
            .ExecuteUpdateAsync(s => s.SetProperty(p => p.IsActive, false));

        // HasActivePromotion is cleared only when no product-wide promotion is still active;
        // ending a variant promotion alone leaves the flag set if a product-wide one remains.
        var stillProductWide = await context.Promotions.IgnoreQueryFilters()
            .AnyAsync(p => p.LinkedProductId == productId
                && p.Target == PromotionTarget.Product
                && p.IsActive
                && !p.IsManuallyDeactivated);
        if (!stillProductWide) {
            await context.Products.IgnoreQueryFilters()
                .Where(p => p.ProductId == productId)
                .ExecuteUpdateAsync(s => s.SetProperty(p => p.HasActivePromotion, false));
        }

        // Each ended promotion gets a snapshot update, and the final SaveChangesAsync writes them.
        foreach (var affectedId in deactivatedIds) {
            await SalesReportSnapshotSync.UpsertPromotionRelationAsync(
                context, affectedId, reason: "promotion_ended");
        }
        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Promotions);
    }

    public async Task SetSoldOutTodayAsync(int productId, bool soldOut) {
        using var context = contextFactory.CreateDbContext();
        var p = await context.Products.IgnoreQueryFilters().FirstOrDefaultAsync(x => x.ProductId == productId);
        if (p == null) return;
        p.SoldOutToday = soldOut;
        // The timestamp records when the product was marked sold out and is cleared when the mark
        // is removed.
        p.SoldOutSetAt = soldOut ? DateTime.UtcNow : null;
        // Archived products get the flag but no snapshot update.
        if (!p.IsDeleted)
            SalesReportSnapshotSync.UpsertRelation(context, p, reason: "product_sold_out_toggled");
        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
    }

    public async Task SetPromotionHiddenFromDisplayAsync(int promotionId, bool hidden) {
        using var context = contextFactory.CreateDbContext();
        var promotion = await context.Promotions.IgnoreQueryFilters().FirstOrDefaultAsync(x => x.PromotionId == promotionId);
        if (promotion == null) return;
        promotion.HideFromDisplay = hidden;

        Product? product = null;
        // The owning product comes from LinkedProductId for product-wide promotions, and otherwise
        // from the product whose variants include the promotion's VariantId.
        if (promotion.Target == PromotionTarget.Product) {
            if (promotion.LinkedProductId != null) {
                product = await context.Products.IgnoreQueryFilters()
                    .FirstOrDefaultAsync(p => p.ProductId == promotion.LinkedProductId);
            }
        } else if (promotion.VariantId != null) {
            product = await context.Products.IgnoreQueryFilters()
                .AsSplitQuery()
                .Include(p => p.Variants)
                .FirstOrDefaultAsync(p => p.Variants.Any(v => v.VariantId == promotion.VariantId));
        }
        if (product is { IsDeleted: false })
            SalesReportSnapshotSync.UpsertRelation(context, product, reason: "promotion_hidden_toggled");

        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
    }

    public async Task BreakBulkAsync(int productId, int userId) {
        using var context = contextFactory.CreateDbContext();
        var product = await context.Products.FirstOrDefaultAsync(p => p.ProductId == productId)
            ?? throw UserErrors.WithText<InvalidOperationException>(
                new InvalidOperationException($"Product {productId} not found"),
                localizer["Validation_ProductNotFound"]);
        // Non-bulk products are left unchanged, with no movement and no signal.
        if (!product.IsBulkProduct) return;
        var store = await context.Settings.FirstOrDefaultAsync();
        // A zero or negative capacity counts as 1. With the store setting for breaking into
        // cartons on, the units are multiplied by the capacity once more: multiplier 6 and
        // capacity 4 give 6 × 4 × 4 = 96 units; with it off, 24. LockedStock always grows by
        // multiplier × capacity, 24 here.
        var consumptionQty = product.ConsumptionCapacity > 0 ? product.ConsumptionCapacity : 1;
        var breakInCartons = store?.RetailUnitFromDefaultDisplay ?? false;
        var cartons = breakInCartons ? consumptionQty : 1;
        var units = product.PurchaseMultiplier * consumptionQty * cartons;
        product.CurrentStock += units;
        product.LockedStock += product.PurchaseMultiplier * consumptionQty;
        product.BreakStockOperationCount += 1;
        // The movement records the units added and the stock after the break, and its reason text
        // tells which mode was used.
        context.StockMovements.Add(new StockMovement {
            ProductId = product.ProductId,
            MovementType = "Break",
            QuantityChange = units,
            StockAfterMovement = product.CurrentStock,
            OccurredAt = DateTime.UtcNow,
            UserId = userId,
            Reason = breakInCartons ? "Break bulk carton in negozio" : "Break bulk manuale",
            Barcode = product.Barcode
        });
        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
        await changeNotifier.PublishAsync(ChangeEntityTypes.StockMovements);
    }

    public async Task AdjustStockAsync(int productId, decimal amount, string reason, int userId, string? reference = null) {
        using var context = contextFactory.CreateDbContext();
        var product = await context.Products
            .FirstOrDefaultAsync(p => p.ProductId == productId)
            ?? throw UserErrors.WithText<InvalidOperationException>(
                new InvalidOperationException($"Product {productId} not found"),
                localizer["Validation_ProductNotFound"]);

        // amount is the counted stock, not a change: stock 10 counted as 7 gives a delta of -3. A
        // count equal to the current stock returns with no movement.
        var delta = amount - product.CurrentStock;
        if (delta == 0) return;

        // Locked stock moves by the same delta and is clamped between zero and the stock before
        // the change. Locked 5, stock 10, count 7 gives locked 2 and stock 7; locked 2, stock 10,
        // count 15 gives locked 7, not 7 above 10.
        var newLocked = Math.Clamp(product.LockedStock + delta, 0, product.CurrentStock).Round();
        var newStock = (product.CurrentStock + delta).Round();

        product.CurrentStock = newStock;
        product.LockedStock = newLocked;

        // The optional reference is stored in the movement's SaleNumber column.
        context.StockMovements.Add(new StockMovement {
            ProductId = product.ProductId,
            MovementType = "Adjustment",
            QuantityChange = delta,
            StockAfterMovement = newStock,
            OccurredAt = DateTime.UtcNow,
            UserId = userId,
            Reason = reason,
            SaleNumber = reference,
            Barcode = product.Barcode
        });

        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
        await changeNotifier.PublishAsync(ChangeEntityTypes.StockMovements);
    }

    public async Task ConvertProductWeightsAsync(string oldUnit, string newUnit) {
        using var context = contextFactory.CreateDbContext();
        // Materials are changed through tracked entities and written at SaveChangesAsync, while
        // the products statement runs at once when executed.
        var materials = await context.Materials.Where(m => m.MeasurementUnit == oldUnit).ToListAsync();
        foreach (var m in materials) m.MeasurementUnit = newUnit;
        // The {0} and {1} placeholders are passed as parameters by ExecuteSqlRawAsync rather than
        // pasted into the SQL text.
        await context.Database.ExecuteSqlRawAsync("UPDATE products SET unit = {0} WHERE unit = {1}", newUnit, oldUnit);
        await context.SaveChangesAsync();
        await changeNotifier.PublishAsync(ChangeEntityTypes.Products);
    }
}
