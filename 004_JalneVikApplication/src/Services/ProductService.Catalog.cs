/*
 * Serves the product catalog: reading products with their barcodes, units, promotions and opened
 * items, searching and paging them, creating, updating, archiving, restoring or deleting them,
 * managing promotions, and changing stock. Each data-access method opens its own context from the
 * injected factory and disposes it on return, so no tracked entities carry over between calls.
 * Most reads use AsNoTracking. Most writes are saved first and then recorded through the audit
 * service with JSON snapshots. Deletion chooses between archiving and removal depending on whether
 * invoices, purchase orders, stock movements or opened items reference the product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;
using FluentValidation;
using System.Text.Json;
using JalneVik.Core.Enums;

using JalneVik.Application.Helpers;


namespace JalneVik.Application.Services
{
    public partial class ProductService : IProductService
    {
        /// <summary>
        /// Builds audit descriptions, mostly requested with the "en" culture, so those texts are in
        /// English; BreakBulkAsync also uses it for an exception message, without a culture
        /// argument.
        /// </summary>
        private readonly IStringLocalizer _localizer;

        /// <summary>
        /// Every data-access method creates a separate context from this factory, and that context
        /// lives only for the one call. Entities returned by UpdateAsync or RestoreAsync are
        /// therefore no longer tracked once the method ends.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;
        /// <summary>
        /// Consulted only by BreakBulkAsync, and only when no positive user id is passed to it.
        /// </summary>
        private readonly IAuthService _authService;
        /// <summary>
        /// Run by CreateAsync and UpdateAsync before any database work. A failure throws
        /// ValidationException, so nothing is written.
        /// </summary>
        private readonly IValidator<Product> _validator;

        public ProductService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IAuthService authService, IValidator<Product> validator, IStringLocalizer localizer)
        {
            _localizer = localizer;
            
            _contextFactory = contextFactory;
            _auditService = auditService;
            _authService = authService;
            _validator = validator;
        }

        /// <summary>
        /// Returns only active products, sorted by name, with barcodes, units, promotions and
        /// opened items loaded and not tracked.
        /// </summary>
        public async Task<List<Product>> GetAllAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Products
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.Promotions) // Eager load promotions
                .Include(p => p.OpenedItems)
                .AsNoTracking()
                .Where(p => p.IsActive)
                .OrderBy(p => p.Name)
                .ToListAsync();
        }

        /// <summary>
        /// Looks up by primary key with no IsActive condition, so inactive products are returned
        /// too. Gives null when no row matches.
        /// </summary>
        public async Task<Product> GetByIdAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Products
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.Promotions) // Eager load promotions
                .Include(p => p.OpenedItems)
                .AsNoTracking()
                .FirstOrDefaultAsync(p => p.Id == id);
        }

        /// <summary>
        /// Lookup runs in two stages: product barcodes first, then unit barcodes. In both cases
        /// only the found row's ProductId is read, and the product is then reloaded with all four
        /// collections.
        /// </summary>
        public async Task<Product> GetByBarcodeAsync(string barcode)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var barcodeEntry = await context.ProductBarcodes.AsNoTracking()
                .Include(pb => pb.Product)
                .FirstOrDefaultAsync(pb => pb.Barcode == barcode);

            // When the same barcode exists in both tables, the product barcode row decides the
            // result.
            if (barcodeEntry != null)
            {
                return await context.Products
                    .Include(p => p.Barcodes)
                    .Include(p => p.Units)
                    .Include(p => p.Promotions)
                    .Include(p => p.OpenedItems)
                    .AsNoTracking()
                    .FirstOrDefaultAsync(p => p.Id == barcodeEntry.ProductId);
            }

            // Also check ProductUnits (a unit removed in the product form stays stored, marked deleted)
            var unit = await context.ProductUnits.AsNoTracking()
                .Include(u => u.Product)
                .FirstOrDefaultAsync(u => u.Barcode == barcode && !u.IsDeleted);

            // Unit rows flagged IsDeleted are excluded from the query above, so a barcode freed by
            // removing a unit no longer resolves here.
            if (unit != null)
            {
                return await context.Products
                    .Include(p => p.Barcodes)
                    .Include(p => p.Units)
                    .Include(p => p.Promotions)
                    .Include(p => p.OpenedItems)
                    .AsNoTracking()
                    .FirstOrDefaultAsync(p => p.Id == unit.ProductId);
            }
            
            // Returned when neither table matches. Neither branch checks IsActive, so an inactive
            // product can still be found by barcode.
            return null;
        }

        /// <summary>
        /// Finds a soft-deleted product whose product barcode or unit barcode equals the trimmed
        /// input. Null or blank input returns null before any context is opened.
        /// </summary>
        public async Task<Product> GetArchivedByBarcodeAsync(string barcode)
        {
            if (string.IsNullOrWhiteSpace(barcode))
                return null;

            var normalizedBarcode = barcode.Trim();
            using var context = await _contextFactory.CreateDbContextAsync();
            // IgnoreQueryFilters lifts any global filters on the context so that rows they hide
            // can match, and the IsDeleted condition then limits results to archived products. A
            // unit barcode matches here whatever that unit's own IsDeleted flag is.
            return await context.Products
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .AsNoTracking()
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(p => p.IsDeleted
                    && (p.Barcodes.Any(pb => pb.Barcode == normalizedBarcode)
                        || p.Units.Any(u => u.Barcode == normalizedBarcode)));
        }

        /// <summary>
        /// Builds the query step by step, each optional filter narrowing it. Example: term "12",
        /// onlyDiscounted true, take 10 gives active products whose name, reference, any barcode or
        /// any non-null unit barcode contains "12" and that have a running promotion, first ten by
        /// name.
        /// </summary>
        public async Task<List<Product>> SearchAsync(string term, bool onlyDiscounted = false, bool includeInactive = false, bool includeDeleted = false, int? take = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var query = context.Products.AsQueryable();
            
            // With includeDeleted, any global query filters are lifted, so rows they would hide
            // can appear in the results.
            if (includeDeleted)
                query = query.IgnoreQueryFilters();

            // Products whose Reference is exactly "+OTHER" are excluded whatever flags are passed.
            query = query
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.Promotions)
                .Include(p => p.OpenedItems)
                .AsNoTracking()
                .Where(p => p.Reference != "+OTHER");

            if (!includeInactive)
                query = query.Where(p => p.IsActive);

            // The term is placed untrimmed inside a contains pattern, so leading or trailing
            // spaces must also match.
            if (!string.IsNullOrWhiteSpace(term))
            {
                query = query.Where(p => EF.Functions.Like(p.Name, $"%{term}%") || 
                                         (p.Reference != null && EF.Functions.Like(p.Reference, $"%{term}%")) ||
                                         p.Barcodes.Any(b => EF.Functions.Like(b.Barcode, $"%{term}%")) ||
                                         p.Units.Any(u => u.Barcode != null && EF.Functions.Like(u.Barcode, $"%{term}%")));
            }

            // A promotion counts as running when it is active, has started, and has no end date or
            // has not yet ended, all compared in UTC.
            if (onlyDiscounted)
            {
                var now = DateTime.UtcNow;
                query = query.Where(p => p.Promotions.Any(pr => pr.IsActive && pr.StartDate <= now && (pr.EndDate == null || pr.EndDate >= now)));
            }

            // Sorting happens before Take, so the limit keeps the alphabetically first names.
            query = query.OrderBy(p => p.Name);
            if (take.HasValue)
                query = query.Take(take.Value);
            return await query.ToListAsync();
        }

        /// <summary>
        /// page is one-based: page 3 with pageSize 20 skips 40 rows and returns rows 41 to 60 of
        /// the name-sorted result.
        /// </summary>
        public async Task<(List<Product> Items, int TotalCount)> GetPagedProductsAsync(string? search, int page, int pageSize)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            var query = context.Products
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.Promotions)
                .Include(p => p.OpenedItems)
                .AsNoTracking()
                .Where(p => p.IsActive);

            if (!string.IsNullOrWhiteSpace(search))
            {
                // Unlike SearchAsync, the search text is trimmed before it is placed in the
                // patterns.
                var term = search.Trim();
                query = query.Where(p =>
                    EF.Functions.Like(p.Name, $"%{term}%") ||
                    (p.Reference != null && EF.Functions.Like(p.Reference, $"%{term}%")) ||
                    p.Barcodes.Any(b => EF.Functions.Like(b.Barcode, $"%{term}%")) ||
                    p.Units.Any(u => u.Barcode != null && EF.Functions.Like(u.Barcode, $"%{term}%")));
            }

            // The count is taken from the filtered query before paging, so it covers all matches.
            // For example, 45 matches with pageSize 20 means three pages.
            var totalCount = await query.CountAsync();

            var items = await query
                .OrderBy(p => p.Name)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            return (items, totalCount);
        }

        /// <summary>
        /// Validates first, then saves, then audits. The entity passed in is the one added, so it
        /// comes back with its generated Id.
        /// </summary>
        public async Task<Product> CreateAsync(Product product)
        {
            var validationResult = await _validator.ValidateAsync(product);
            if (!validationResult.IsValid)
            {
                throw new ValidationException(validationResult.Errors);
            }

            using var context = await _contextFactory.CreateDbContextAsync();
            // CreatedAt and IsActive are overwritten whatever the caller set.
            product.CreatedAt = DateTime.UtcNow;
            product.IsActive = true;
            context.Products.Add(product);
            // The save comes before the audit so product.Id holds the generated key used as the
            // audit entity id.
            await context.SaveChangesAsync();

            // The snapshot records only the first barcode, or an empty string when there is none,
            // plus the number of units.
            var newValues = JsonSerializer.Serialize(new
            {
                product.Name,
                Barcode = product.Barcodes.FirstOrDefault()?.Barcode ?? "",
                product.RetailPrice,
                product.WholesalePrice,
                product.PurchasePrice,
                product.Quantity,
                product.Units.Count,
                product.IsActive
            });
            await _auditService.LogAsync(AuditActionType.Create, "Product", product.Id.ToString(), _localizer.Get("Product_Legacy_090", "en"), null, newValues);
            return product;
        }

        /// <summary>
        /// Applies an edited product onto the stored one inside a single context, then saves once
        /// and audits the computed differences.
        /// </summary>
        public async Task<Product> UpdateAsync(Product product)
        {
            var validationResult = await _validator.ValidateAsync(product);
            if (!validationResult.IsValid)
            {
                throw new ValidationException(validationResult.Errors);
            }

            using var context = await _contextFactory.CreateDbContextAsync();
            // Loaded with tracking, unlike the read methods, so SaveChangesAsync detects the edits
            // made below.
            var existingProduct = await context.Products
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == product.Id);
            
            // An unknown id throws a general Exception instead of returning null.
            if (existingProduct == null) throw new Exception($"Product with ID {product.Id} not found");

            // Differences are taken before SetValues, because afterwards the stored entity already
            // holds the incoming values and no change would show.
            var (oldValues, newValues) = AuditHelper.GetChanges(existingProduct, product);

            // SetValues copies only scalar properties. The barcode and unit collections are
            // reconciled by hand below.
            context.Entry(existingProduct).CurrentValues.SetValues(product);
            existingProduct.UpdatedAt = DateTime.UtcNow;

            // Update Barcodes
            context.ProductBarcodes.RemoveRange(existingProduct.Barcodes);
            // All stored barcodes are removed and each incoming one is re-added as a new row, so
            // barcode ids sent by the caller are not kept.
            foreach (var barcode in product.Barcodes)
            {
                existingProduct.Barcodes.Add(new ProductBarcode 
                { 
                    Barcode = barcode.Barcode, 
                    IsDefault = barcode.IsDefault, 
                    ProductUnitId = barcode.ProductUnitId,
                    ProductId = existingProduct.Id
                });
            }

            // Update Units
            System.Console.WriteLine($"[TRACE] ProductService.UpdateAsync - Incoming UI Units: {product.Units.Count}");
            
            // Mark deleted units (Soft Delete to preserve history integrity)
            var deletedUnits = existingProduct.Units.Where(u => !u.IsDeleted).ToList();
            // Each stored unit that is not yet deleted and whose Id is absent from the incoming
            // list is flagged IsDeleted instead of being removed. Example: stored units 4, 5, 6
            // and incoming 4, 6 plus one with Id 0 means unit 5 is flagged, 4 and 6 are updated,
            // and a new unit is inserted.
            foreach (var existingUnit in deletedUnits)
            {
                if (!product.Units.Any(u => u.Id == existingUnit.Id && existingUnit.Id != 0))
                {
                    System.Console.WriteLine($"[TRACE] Marking existing unit as deleted (ID: {existingUnit.Id}, Name: {existingUnit.UnitName}) to maintain history integrity.");
                    existingUnit.IsDeleted = true;
                }
            }

            // Add or update incoming units
            foreach (var unit in product.Units)
            {
                System.Console.WriteLine($"[TRACE] Processing incoming unit (ID: {unit.Id}, Name: {unit.UnitName}).");
                // Id 0 marks a new unit. A fresh entity is built field by field and tied to this
                // product, so the incoming object itself is never attached.
                if (unit.Id == 0)
                {
                    var newUnit = new ProductUnit
                    {
                        UnitName = unit.UnitName,
                        UnitNameAr = unit.UnitNameAr,
                        UnitNameFr = unit.UnitNameFr,
                        ConversionFactor = unit.ConversionFactor,
                        RetailPrice = unit.RetailPrice,
                        WholesalePrice = unit.WholesalePrice,
                        PurchasePrice = unit.PurchasePrice,
                        IsBaseUnit = unit.IsBaseUnit,
                        IsRetailActive = unit.IsRetailActive,
                        IsWholesaleActive = unit.IsWholesaleActive,
                        Barcode = unit.Barcode,
                        ProductId = existingProduct.Id
                    };
                    existingProduct.Units.Add(newUnit);
                    System.Console.WriteLine($"[TRACE] Added new unit to existingProduct.Units.");
                }
                else
                {
                    // An incoming non-zero Id that is not among this product's loaded units is
                    // ignored.
                    var existingUnit = existingProduct.Units.FirstOrDefault(u => u.Id == unit.Id);
                    if (existingUnit != null)
                    {
                        context.Entry(existingUnit).CurrentValues.SetValues(unit);
                    }
                }
            }

            // One save writes the product fields, the barcode replacement and the unit changes
            // together.
            await context.SaveChangesAsync();

            // The description is formatted with the product's name as it stands after the update.
            await _auditService.LogAsync(AuditActionType.Update, "Product", existingProduct.Id.ToString(),
                string.Format(_localizer.Get("Audit_ModifyProductFormat", "en"), existingProduct.Name), oldValues, newValues);
            return existingProduct;
        }

        /// <summary>
        /// Returns false when no product has this id. Otherwise it archives or removes the product
        /// and returns true.
        /// </summary>
        public async Task<bool> DeleteAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var product = await context.Products.Include(p => p.Barcodes).FirstOrDefaultAsync(p => p.Id == id);
            if (product == null) return false;

            // The snapshot is taken before any change, so it shows the product as it was. It is
            // passed in the audit call's old-values position.
            var snapshotJson = JsonSerializer.Serialize(new
            {
                product.Name,
                Barcode = product.Barcodes.FirstOrDefault()?.Barcode ?? "",
                product.RetailPrice,
                product.IsActive
            });

            // When any history references the product, it is archived with flags so those rows
            // keep a valid product id. Otherwise it is removed.
            var hasHistory = await HasHistoricalReferencesAsync(context, id);
            if (hasHistory)
            {
                // Soft Delete: Preserve FK references to historical records
                product.IsDeleted = true;
                product.IsActive = false;
                product.UpdatedAt = DateTime.UtcNow;
            }
            else
            {
                // Hard Delete: Safe to remove as no historical records exist
                var quickButtons = await context.QuickButtons
                    .Where(q => q.ProductId == id)
                    .ToListAsync();
                // Quick buttons pointing at the product are removed in the same save as the
                // product itself.
                context.QuickButtons.RemoveRange(quickButtons);

                context.Products.Remove(product);
            }

            // One save applies whichever branch was taken.
            await context.SaveChangesAsync();
            // The action type follows the branch: SoftDelete for archiving, Delete for removal.
            await _auditService.LogAsync(
                hasHistory ? AuditActionType.SoftDelete : AuditActionType.Delete,
                "Product",
                id.ToString(),
                _localizer.Get("Product_Legacy_206", "en"),
                snapshotJson);
            return true;
        }

        /// <summary>
        /// Reports which mode DeleteAsync would choose, using the same check, without changing
        /// anything. The answer can differ from DeleteAsync's choice if references are added
        /// between the two calls.
        /// </summary>
        public async Task<ProductDeletionMode> GetDeletionModeAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var hasHistory = await HasHistoricalReferencesAsync(context, id);
            return hasHistory ? ProductDeletionMode.Archive : ProductDeletionMode.Permanent;
        }

        /// <summary>
        /// Checks four tables in order. The || operator short-circuits, so each later query runs
        /// only when the earlier ones found nothing. For example, a product with stock movements
        /// but no invoice or purchase order lines costs three queries.
        /// </summary>
        private static async Task<bool> HasHistoricalReferencesAsync(JalneVikDbContext context, int productId)
        {
            return await context.InvoiceItems.AnyAsync(i => i.ProductId == productId) ||
                   await context.PurchaseOrderItems.AnyAsync(i => i.ProductId == productId) ||
                   await context.StockMovements.AnyAsync(m => m.ProductId == productId) ||
                   await context.OpenedProductItems.AnyAsync(i => i.ProductId == productId);
        }

        /// <summary>
        /// Reverses an archive by setting IsDeleted false and IsActive true. Only rows already
        /// flagged IsDeleted match, so an unknown id or a product that is not archived throws
        /// InvalidOperationException.
        /// </summary>
        public async Task<Product> RestoreAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var product = await context.Products
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(p => p.Id == id && p.IsDeleted);

            if (product == null)
                throw new InvalidOperationException($"Archived product with ID {id} was not found.");

            product.IsDeleted = false;
            product.IsActive = true;
            product.UpdatedAt = DateTime.UtcNow;

            // Saved before auditing. The audit carries only new values: the name and the two
            // flags.
            await context.SaveChangesAsync();
            await _auditService.LogAsync(
                AuditActionType.Restore,
                "Product",
                product.Id.ToString(),
                "Restored archived product '" + product.Name + "'",
                null,
                JsonSerializer.Serialize(new
                {
                    product.Name,
                    product.IsActive,
                    product.IsDeleted
                }));

            return product;
        }

        /// <summary>
        /// True when the barcode appears among product barcodes or unit barcodes of any product
        /// other than excludeProductId, so a product's own barcodes do not count against it. The
        /// unit query adds no IsDeleted condition.
        /// </summary>
        public async Task<bool> BarcodeExistsAsync(string barcode, int? excludeProductId = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var query = context.ProductBarcodes.AsQueryable();
            var queryUnits = context.ProductUnits.AsQueryable();

            if (excludeProductId.HasValue)
            {
                query = query.Where(pb => pb.ProductId != excludeProductId);
                queryUnits = queryUnits.Where(pu => pu.ProductId != excludeProductId);
            }

            // Both queries always run, and each compares the barcode exactly, without trimming.
            var existsInBarcodes = await query.AnyAsync(pb => pb.Barcode == barcode);
            var existsInUnits = await queryUnits.AnyAsync(pu => pu.Barcode == barcode);

            return existsInBarcodes || existsInUnits;
        }

        /// <summary>
        /// Draws random eight-digit numbers until BarcodeExistsAsync reports one unused. Next
        /// excludes its upper bound, so values run from 10000000 to 99999998. Each check opens a
        /// new context.
        /// </summary>
        public async Task<string> GenerateBarcodeAsync()
        {
            // Simple 8-digit barcode generation
            string barcode;
            var random = new Random();
            do
            {
                barcode = random.Next(10000000, 99999999).ToString();
            } while (await BarcodeExistsAsync(barcode));
            return barcode;
        }

        /// <summary>
        /// Before adding the promotion, deactivates active promotions of the same product and
        /// variant whose target overlaps the new one.
        /// </summary>
        public async Task<Promotion> AddPromotionAsync(Promotion promotion)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // Deactivate existing active promotions for the same product, variant and target
            var existingPromotions = await context.Promotions
                .Where(p => p.ProductId == promotion.ProductId && 
                       p.ProductVariantId == promotion.ProductVariantId &&
                       p.IsActive && 
                       (p.AppliesTo == promotion.AppliesTo || p.AppliesTo == PromotionTarget.Both || promotion.AppliesTo == PromotionTarget.Both))
                .ToListAsync();

            // Targets overlap when they are equal or either one is Both. Example: a new Retail
            // promotion deactivates active Retail and Both ones but leaves Wholesale; a new Both
            // deactivates all three.
            foreach (var existing in existingPromotions)
            {
                existing.IsActive = false;
            }

            // The deactivations and the new row are saved together, so promotion.Id is assigned by
            // the time it is audited.
            context.Promotions.Add(promotion);
            await context.SaveChangesAsync();

            // If no product is found, the original price becomes 0 and the name is recorded as
            // "Unknown".
            var product = await context.Products.FindAsync(promotion.ProductId);
            // A Wholesale target is priced from the wholesale price. Retail and Both use the
            // retail price.
            decimal originalPrice = promotion.AppliesTo == PromotionTarget.Wholesale ? product?.WholesalePrice ?? 0 : product?.RetailPrice ?? 0;
            // Percentage example: 200 at 15 gives 200 - 30 = 170. Fixed example: 200 minus 250
            // gives -50, which the next line clamps to 0.
            decimal calculatedPromoPrice = promotion.DiscountType == PromotionType.Percentage 
                ? originalPrice - (originalPrice * (promotion.DiscountValue / 100)) 
                : originalPrice - promotion.DiscountValue;
            if (calculatedPromoPrice < 0) calculatedPromoPrice = 0;

            // IsFlashSale is recorded as true exactly when the promotion has no end date.
            var newValues = JsonSerializer.Serialize(new
            {
                ProductName = product?.Name ?? "Unknown",
                DiscountType = promotion.DiscountType.ToString(),
                promotion.DiscountValue,
                AppliesTo = promotion.AppliesTo.ToString(),
                OriginalPrice = originalPrice,
                PromotionalPrice = calculatedPromoPrice,
                promotion.StartDate,
                promotion.EndDate,
                IsFlashSale = !promotion.EndDate.HasValue,
                IsDaily = false
            });
            await _auditService.LogAsync(AuditActionType.Update, "Promotion", promotion.Id.ToString(), _localizer.Get("Product_Legacy_207", "en"), null, newValues);
            
            return promotion;
        }

        /// <summary>
        /// Returns active products with at least one running promotion, unordered. The Include
        /// loads all of each product's promotions, not only the running ones, along with variant
        /// sizes and colors.
        /// </summary>
        public async Task<List<Product>> GetProductsWithActivePromotionsAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var now = DateTime.UtcNow;
            return await context.Products
                .Include(p => p.Promotions)
                .Include(p => p.Barcodes)
                .Include(p => p.Variants).ThenInclude(v => v.Size)
                .Include(p => p.Variants).ThenInclude(v => v.Color)
                .AsNoTracking()
                .Where(p => p.IsActive && p.Promotions.Any(pr => pr.IsActive && pr.StartDate <= now && (pr.EndDate == null || pr.EndDate >= now)))
                .ToListAsync();
        }

        /// <summary>
        /// Uses the same running window as the other promotion queries: active, started, and either
        /// open-ended or not yet ended, in UTC.
        /// </summary>
        public async Task<List<Promotion>> GetActivePromotionsForProductAsync(int productId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Promotions.AsNoTracking()
                .Where(p => p.ProductId == productId && p.IsActive && p.StartDate <= DateTime.UtcNow && (p.EndDate == null || p.EndDate >= DateTime.UtcNow))
                .ToListAsync();
        }

        /// <summary>
        /// The comparison is inclusive, so quantity 5 with a minimum of 5 counts as low stock.
        /// </summary>
        public async Task<List<Product>> GetLowStockAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Products
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .AsNoTracking()
                .Where(p => p.IsActive && p.Quantity <= p.MinStockLevel)
                .OrderBy(p => p.Name)
                .ToListAsync();
        }

        /// <summary>
        /// Deactivates active promotions whose target equals the given one or is Both. A null
        /// variantId matches every variant. Example: Retail with no variant deactivates Retail and
        /// Both promotions across all variants and leaves Wholesale ones untouched.
        /// </summary>
        public async Task DeactivatePromotionsAsync(int productId, PromotionTarget target, int? variantId = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var activePromotions = await context.Promotions
                .Where(p => p.ProductId == productId && p.IsActive && (p.AppliesTo == target || p.AppliesTo == PromotionTarget.Both)
                    && (variantId == null || p.ProductVariantId == variantId))
                .ToListAsync();

            // Returns early, with no product load and no audit, when nothing matches.
            if (!activePromotions.Any())
                return;

            var product = await context.Products.FindAsync(productId);

            // Each promotion gets its own audit entry, whose old values show the promotional price
            // it gave, computed with the same formula as AddPromotionAsync.
            foreach (var p in activePromotions)
            {
                p.IsActive = false;

                decimal originalPrice = p.AppliesTo == PromotionTarget.Wholesale ? product?.WholesalePrice ?? 0 : product?.RetailPrice ?? 0;
                decimal calculatedPromoPrice = p.DiscountType == PromotionType.Percentage
                    ? originalPrice - (originalPrice * (p.DiscountValue / 100))
                    : originalPrice - p.DiscountValue;
                if (calculatedPromoPrice < 0) calculatedPromoPrice = 0;

                var oldValues = JsonSerializer.Serialize(new
                {
                    ProductName = product?.Name ?? "Unknown",
                    DiscountType = p.DiscountType.ToString(),
                    p.DiscountValue,
                    AppliesTo = p.AppliesTo.ToString(),
                    OriginalPrice = originalPrice,
                    PromotionalPrice = calculatedPromoPrice,
                    p.StartDate,
                    p.EndDate,
                    IsFlashSale = !p.EndDate.HasValue,
                    IsDaily = true
                });
                // These audit entries are written inside the loop, before the SaveChangesAsync
                // below.
                await _auditService.LogAsync(AuditActionType.Update, "Promotion", p.Id.ToString(),
                    string.Format(_localizer.Get("Product_Legacy_208", "en"), product?.Name ?? "Unknown"), oldValues, null);
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Opens one closed box of a breakable bulk product. It lowers the closed count by one,
        /// adds a full opened item, and logs a stock movement and an audit under the resolved user.
        /// </summary>
        public async Task BreakBulkAsync(int productId, int userId)
        {
            // Ensure we are writing as the requesting cashier, not the Admin session
            if (userId <= 0)
            {
                // A userId of 0 or below is replaced by the signed-in user. With no signed-in
                // user, UnauthorizedAccessException is thrown before any database work.
                var currentUser = _authService.CurrentUser;
                if (currentUser == null)
                    throw new UnauthorizedAccessException(_localizer.Get("Product_Legacy_209"));
                userId = currentUser.Id;
            }

            using var context = await _contextFactory.CreateDbContextAsync();
            var product = await context.Products
                .Include(p => p.Units)
                .FirstOrDefaultAsync(p => p.Id == productId);

            // The checks run in order: missing product, product not set as breakable bulk, then
            // fewer than one closed box. Each throws before anything changes.
            if (product == null)
                throw new ArgumentException("Product not found");

            if (!product.IsBreakableBulk)
                throw new InvalidOperationException("This product is not configured for breakable bulk inventory.");

            if (product.Quantity < 1)
                throw new InvalidOperationException("Not enough closed units to unbox.");

            decimal previousBalance = product.Quantity;

            // Decrease closed units by exactly one box
            product.Quantity -= 1;
            
            // Sync units display summary
            if (product.Units != null)
            {
                // Each unit's InStock is the closed quantity divided by its ConversionFactor.
                // Example: quantity 5 drops to 4, and a unit with factor 2 shows 2.
                foreach (var unit in product.Units)
                {
                    unit.InStock = product.Quantity / unit.ConversionFactor;
                }
            }
            
            product.UpdatedAt = DateTime.UtcNow;

            // Create a new weighted open item with the weight of exactly 1 box
            var openedItem = new OpenedProductItem
            {
                ProductId = product.Id,
                InitialWeight = product.WeightInGrams ?? 1000m,
                RemainingWeight = product.WeightInGrams ?? 1000m,
                OpenedAt = DateTime.UtcNow
            };
            // The opened item starts full: initial and remaining weight both equal the product's
            // weight in grams, or 1000 when that is unset.
            context.OpenedProductItems.Add(openedItem);

            // Log Stock Movement
            var movement = new StockMovement
            {
                ProductId = product.Id,
                Type = MovementType.Adjustment,
                Quantity = -1,
                BalanceBefore = previousBalance,
                BalanceAfter = product.Quantity,
                Reason = _localizer.Get("Product_Legacy_210", "en"),
                Date = DateTime.UtcNow,
                UserId = userId,
                Reference = "MANUAL-UNBOX"
            };
            // The movement records -1 with the balances before and after, under reference
            // "MANUAL-UNBOX".
            context.StockMovements.Add(movement);

            // One save writes the product, its units, the opened item and the movement together.
            await context.SaveChangesAsync();

            var auditMessage = System.Text.Json.JsonSerializer.Serialize(new { Product = product.Name, OldBalance = previousBalance, NewBalance = product.Quantity, BoxWeight = openedItem.InitialWeight });
            // LogExplicitAsync attributes the entry to the resolved userId instead of whoever is
            // signed in.
            await _auditService.LogExplicitAsync(userId, "User", AuditActionType.Update, "Product", product.Id.ToString(), _localizer.Get("Product_Legacy_211", "en"), null, auditMessage);
        }

        /// <summary>
        /// amount is signed and added to Quantity. Example: 10 plus -3 gives 7, and a unit with
        /// ConversionFactor 0.5 then shows InStock 14.
        /// </summary>
        public async Task AdjustStockAsync(int productId, decimal amount, string reason, int userId, string reference = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var product = await context.Products.Include(p => p.Units).FirstOrDefaultAsync(p => p.Id == productId);
            if (product == null) throw new ArgumentException("Product not found");

            decimal previousBalance = product.Quantity;
            decimal newBalance = previousBalance + amount;
            product.Quantity = newBalance;
            
            // Sync units
            if (product.Units != null)
            {
                foreach (var unit in product.Units)
                {
                    unit.InStock = product.Quantity / unit.ConversionFactor;
                }
            }
            
            product.UpdatedAt = DateTime.UtcNow;

            // The movement's Quantity is the signed amount, and the reference defaults to
            // "MANUAL-ADJ" when none is given.
            var movement = new StockMovement
            {
                ProductId = product.Id,
                Type = MovementType.Adjustment,
                Quantity = amount,
                BalanceBefore = previousBalance,
                BalanceAfter = newBalance,
                Reason = reason,
                Date = DateTime.UtcNow,
                UserId = userId,
                Reference = reference ?? "MANUAL-ADJ"
            };
            context.StockMovements.Add(movement);

            // Saved before auditing. The caller's reason is passed to the audit as well as stored
            // on the movement.
            await context.SaveChangesAsync();

            var auditMessage = System.Text.Json.JsonSerializer.Serialize(new { Product = product.Name, Previous = previousBalance, New = newBalance, Adjustment = amount, Reference = movement.Reference });
            await _auditService.LogExplicitAsync(userId, "User", AuditActionType.StockAdjustment, "Product", product.Id.ToString(), string.Format(_localizer.Get("Product_Legacy_212", "en"), product.Name), null, auditMessage, reason);
        }
        /// <summary>
        /// Rescales products sold by weight that are not breakable bulk, together with their stock
        /// movements, between kilograms and grams inside one transaction.
        /// </summary>
        public async Task ConvertProductWeightsAsync(string oldUnit, string newUnit)
        {
            // Identical units return at once. Any pair other than kg to g or g to kg still loads
            // the products but changes nothing.
            if (oldUnit == newUnit) return;

            using var context = await _contextFactory.CreateDbContextAsync();
            // The transaction covers the whole save. Any exception rolls it back and is rethrown.
            using var transaction = await context.Database.BeginTransactionAsync();
            try
            {
                var products = await context.Products
                    .Where(p => p.IsSoldByWeight && !p.IsBreakableBulk)
                    .ToListAsync();

                foreach (var p in products)
                {
                    // kg to g multiplies quantities by 1000 and divides per-unit prices by 1000.
                    // Example: 2.5 kg at 40 per kg becomes 2500 g at 0.04 per g, so stock value
                    // stays 100.
                    if (oldUnit == "kg" && newUnit == "g")
                    {
                        p.Quantity *= 1000;
                        p.MinStockLevel *= 1000;
                        p.PurchasePrice /= 1000;
                        p.RetailPrice /= 1000;
                        if (p.WholesalePrice != null) p.WholesalePrice /= 1000;
                    }
                    else if (oldUnit == "g" && newUnit == "kg")
                    {
                        p.Quantity /= 1000;
                        p.MinStockLevel /= 1000;
                        p.PurchasePrice *= 1000;
                        p.RetailPrice *= 1000;
                        if (p.WholesalePrice != null) p.WholesalePrice *= 1000;
                    }
                }

                var productIds = products.Select(p => p.Id).ToList();
                // Movements are converted only for the selected products, keeping their quantities
                // and balances in the same unit as the product quantities.
                if (productIds.Any())
                {
                    // Convert historical stock movements
                    var movements = await context.StockMovements
                        .Where(m => productIds.Contains(m.ProductId))
                        .ToListAsync();
                        
                    foreach (var m in movements)
                    {
                        if (oldUnit == "kg" && newUnit == "g")
                        {
                            m.Quantity *= 1000;
                            m.BalanceBefore *= 1000;
                            m.BalanceAfter *= 1000;
                        }
                        else if (oldUnit == "g" && newUnit == "kg")
                        {
                            m.Quantity /= 1000;
                            m.BalanceBefore /= 1000;
                            m.BalanceAfter /= 1000;
                        }
                    }
                }

                // A single save followed by commit makes product and movement changes visible
                // together.
                await context.SaveChangesAsync();
                await transaction.CommitAsync();
            }
            catch
            {
                await transaction.RollbackAsync();
                throw;
            }
        }
    }
}
