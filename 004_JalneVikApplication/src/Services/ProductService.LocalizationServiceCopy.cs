/*
 * Reads and writes catalogue products, creating a new database context from the factory for each
 * call, so no tracked entity or state carries over between methods. Reads load barcodes eagerly,
 * and the detailed barcode lookup also loads promotions. Each write saves its changes first and
 * then records an audit entry with a localized message. Applying promotions deactivates the
 * matching ones, logs the old and new price as JSON, and then calls ProcessAsync. Deletion either
 * archives or removes a product, and barcode generation keeps drawing random numbers until
 * BarcodeExistsAsync reports no clash.
 */
using JalneVik.Application.DTOs;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    /// <summary>
    /// Each method creates and disposes its own context from this factory, so the entities it
    /// returns are no longer tracked once that method ends.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> contextFactory;
    private readonly IAuditService auditService;
    private readonly ILocalizationService localizer;

    public ProductService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService audit,
        ILocalizationService localization)
    {
        this.contextFactory = contextFactory;
        auditService = audit;
        localizer = localization;
    }

    /// <summary>
    /// Products flagged IsDeleted are left out, and the rest come back ordered by name with their
    /// barcodes loaded.
    /// </summary>
    public async Task<List<Product>> GetAllAsync()
    {
        using var db = await contextFactory.CreateDbContextAsync();
        return await db.Products
            .Include(p => p.Barcodes)
            .Where(p => !p.IsDeleted)
            .OrderBy(p => p.Name)
            .ToListAsync();
    }

    /// <summary>
    /// There is no IsDeleted filter here, so an archived product is still returned by its id.
    /// </summary>
    public async Task<Product?> GetByIdAsync(int productId)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        return await db.Products
            .Include(p => p.Barcodes)
            .FirstOrDefaultAsync(p => p.Id == productId);
    }

    public async Task<Product?> GetByBarcodeAsync(string barcode)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        // The search uses only the ProductBarcodes table; a product's BuiltInBarcode is not
        // checked. It returns null when no barcode row matches.
        var pb = await db.ProductBarcodes
            .Include(b => b.Product)
            .FirstOrDefaultAsync(b => b.Barcode == barcode);
        return pb?.Product;
    }

    public async Task<Product?> GetByBarcodeWithDetailsAsync(string barcode)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        // Product is included twice so that both its Barcodes and its Promotions collections are
        // loaded in one query.
        var pb = await db.ProductBarcodes
            .Include(b => b.Product)
                .ThenInclude(p => p!.Barcodes)
            .Include(b => b.Product)
                .ThenInclude(p => p!.Promotions)
            .FirstOrDefaultAsync(b => b.Barcode == barcode);
        return pb?.Product;
    }

    public async Task<Product?> GetByNameAsync(string name)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        // Only the argument is trimmed; case is ignored by lowering both the stored name and the
        // input inside the query.
        var trimmed = name.Trim();
        return await db.Products.FirstOrDefaultAsync(
            p => p.Name.ToLower() == trimmed.ToLower());
    }

    // ── WRITES ────────────────────────────────────────────────────────────────

    public async Task AddAsync(Product product)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        // The database assigns product.Id during SaveChangesAsync, which is why the audit entry is
        // written after the save.
        db.Products.Add(product);
        await db.SaveChangesAsync();

        await auditService.LogAsync(
            AuditActionType.ProductCreated,
            "Product", product.Id.ToString(),
            localizer.Get("log_product_created"));
    }

    public async Task UpdateAsync(Product product)
    {
        using var db = await contextFactory.CreateDbContextAsync();

        // The tracked row is loaded and the editable fields are copied onto it; barcodes and
        // IsDeleted are not copied and keep their stored values.
        var existing = await db.Products
            .FirstOrDefaultAsync(p => p.Id == product.Id);

        // An unknown id returns without saving and without an audit entry.
        if (existing == null) return;

        existing.Name = product.Name;
        existing.StockQuantity = product.StockQuantity;
        existing.MinStockLevel = product.MinStockLevel;
        existing.RetailPrice = product.RetailPrice;
        existing.WholesalePrice = product.WholesalePrice;
        existing.Cost = product.Cost;
        existing.WholesaleThreshold = product.WholesaleThreshold;
        existing.IsActive = product.IsActive;
        existing.IsWholesaleOnly = product.IsWholesaleOnly;
        existing.UpdatedAt = DateTime.UtcNow;

        await db.SaveChangesAsync();

        await auditService.LogAsync(
            AuditActionType.ProductUpdated,
            localizer.Get("entity_product"), product.Id.ToString(),
            string.Format(localizer.Get("log_product_updated"), product.Name));
    }

    public async Task UpdateStockAsync(int productId, int adjustment, string reason)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        var product = await db.Products.FindAsync(productId);
        if (product == null) return;

        // Stock cannot go below zero: with 3 in stock and an adjustment of -5, Math.Max(0, -2)
        // stores 0. The audit message still records the requested -5.
        product.StockQuantity = Math.Max(0, product.StockQuantity + adjustment);
        product.UpdatedAt = DateTime.UtcNow;
        await db.SaveChangesAsync();

        await auditService.LogAsync(
            AuditActionType.StockAdjusted,
            localizer.Get("entity_product"), productId.ToString(),
            string.Format(localizer.Get("log_stock_adjusted"),
                product.Name, adjustment, reason));
    }

    public async Task ApplyPromotionAsync(int productId, int? variantId, PromotionTarget target)
    {
        using var db = await contextFactory.CreateDbContextAsync();

        // When variantId is null, only promotions with no ProductVariantId match. A promotion
        // whose AppliesTo is Both matches either target.
        var promotions = await db.Promotions
            .Where(p => p.ProductId == productId &&
                        p.IsActive                      &&
                        p.ProductVariantId == variantId &&
                         (p.AppliesTo == target         ||
                          p.AppliesTo == PromotionTarget.Both))
            .ToListAsync();

        // With no matching promotion, nothing is saved and ProcessAsync is not called.
        if (!promotions.Any()) return;

        var product = await db.Products.FindAsync(productId);

        foreach (var promo in promotions)
        {
            // Each matched promotion is used only once, because it is deactivated here and the
            // change is saved after the loop.
            promo.IsActive = false;

            // Only WholesalePrice promotions start from the wholesale price; Both and retail
            // promotions use RetailPrice. A missing product gives a base price of 0.
            decimal originalPrice = promo.AppliesTo == PromotionTarget.WholesalePrice
                ? (product?.WholesalePrice ?? 0)
                : (product?.RetailPrice ?? 0);

            // Example: with a retail price of 20 and a Percentage value of 15, the result is 20 -
            // 20 × 0.15 = 17. A fixed value of 5 gives 15.
            decimal discountedPrice = promo.DiscountType == PromotionType.Percentage
                ? originalPrice - (originalPrice * (promo.DiscountValue / 100))
                : originalPrice - promo.DiscountValue;

            // A fixed discount larger than the price, such as 25 off 20, is clamped to 0 instead
            // of going negative.
            if (discountedPrice < 0) discountedPrice = 0;

            var logData = JsonSerializer.Serialize(new
            {
                ProductName = product?.Name ?? "status_unknown",
                DiscountType = promo.DiscountType.ToString(),
                promo.DiscountValue,
                Target = promo.AppliesTo.ToString(),
                OldPrice = originalPrice,
                NewPrice = discountedPrice,
                promo.StartDate,
                promo.EndDate,
                IsPermanent = promo.EndDate == null,
                IsDelete = true
            });

            await auditService.LogAsync(
                AuditActionType.PromotionApplied,
                "entity_promotion", promo.Id.ToString(),
                string.Format(localizer.Get("log_promotion_applied"), product?.Name ?? "status_unknown"),
                logData);
        }

        // The deactivations are saved only after every audit entry has been written, and
        // ProcessAsync runs after that save.
        await db.SaveChangesAsync();
        await ProcessAsync(productId);
    }

    public async Task<bool> DeleteAsync(int productId)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        var product = await db.Products
            .Include(p => p.Barcodes)
            .FirstOrDefaultAsync(p => p.Id == productId);
        if (product == null) return false;

        // This result decides between archiving the product and removing it completely.
        var hasSales = await IsProductInUseAsync(db, productId);

        // The snapshot is serialized before any change, so the log shows the product as it was; it
        // takes only the first barcode, or "status_na" when there is none.
        var logData = JsonSerializer.Serialize(new
        {
            product.Name,
            Barcode = product.Barcodes.FirstOrDefault()?.Barcode ?? "status_na",
            product.RetailPrice,
            product.IsActive
        });

        // An archived product keeps its row but is hidden from GetAllAsync and marked inactive.
        if (hasSales)
        {
            product.IsDeleted = true;
            product.IsActive = false;
            product.UpdatedAt = DateTime.UtcNow;
        }
        else
        {
            // Quick buttons pointing to the product are removed in the same save as the product
            // itself.
            var quickButtons = await db.QuickButtons
                .Where(q => q.ProductId == productId)
                .ToListAsync();

            db.QuickButtons.RemoveRange(quickButtons);
            db.Products.Remove(product);
        }

        await db.SaveChangesAsync();

        // The audit action records whether the product was archived or permanently removed.
        await auditService.LogAsync(
            hasSales
                ? AuditActionType.ProductDeleted
                : AuditActionType.ProductPermanentlyDeleted,
            "log_target_product", productId.ToString(),
            localizer.Get("log_msg_product_deleted"),
            logData);

        return true;
    }

    public async Task<string> GenerateBarcodeAsync()
    {
        var random = new Random();
        string barcode;
        do
        {
            // The upper bound of Random.Next is exclusive, so the values run from 10000000 to
            // 99999998 and always have eight digits.
            barcode = random.Next(10000000, 99999999).ToString();
        } while (await BarcodeExistsAsync(barcode));

        return barcode;
    }

    public async Task<bool> BarcodeExistsAsync(string barcode, int? excludeProductId = null)
    {
        using var db = await contextFactory.CreateDbContextAsync();

        var query = db.ProductBarcodes
            .Where(b => b.Barcode == barcode);

        // excludeProductId lets a product being edited keep its own barcode without it counting as
        // a clash.
        if (excludeProductId.HasValue)
            query = query.Where(b => b.ProductId != excludeProductId.Value);

        bool inBarcodes = await query.AnyAsync();
        if (inBarcodes) return true;

        // A barcode counts as taken if it is either in the barcode table or another product's
        // BuiltInBarcode, with the same exclusion applied.
        if (excludeProductId.HasValue)
            return await db.Products.AnyAsync(p => p.BuiltInBarcode == barcode
                                                    && p.Id != excludeProductId.Value);
        return await db.Products.AnyAsync(p => p.BuiltInBarcode == barcode);
    }

    public async Task<List<Promotion>> GetActivePromotionsAsync(int productId)
    {
        using var db = await contextFactory.CreateDbContextAsync();

        // Every active promotion for the product is returned, whatever its variant or target.
        return await db.Promotions
            .Where(p => p.ProductId == productId
                     && p.IsActive)
            .ToListAsync();
    }
}
