/*
 * Runs three product operations, and each one opens its own short-lived database context from the
 * factory. When a product changes, its matching active promotions are switched off and each
 * deactivation is audited with a price snapshot. Repricing is triggered only after that save. A
 * deleted product is kept as a flagged row when invoices reference it, and is otherwise removed
 * together with its quick buttons. Barcode generation draws random eight-digit numbers until one
 * is unused.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Text.Json;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _audit;
    private readonly ILocalizationService _localization;

    public ProductService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService audit, ILocalizationService localization)
    {
        _contextFactory = contextFactory;
        _audit = audit;
        _localization = localization;
    }

    public async Task ApplyActivePromotionsAsync(int productId, int? variantId, PromotionTarget target)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // A promotion matches only when its variant equals variantId exactly, so a null variantId
        // selects product-level promotions only. Its target must be the given tier or AllTiers.
        var activePromotions = await context.Promotions
            .Where(p => p.ProductId == productId && p.IsActive && p.ProductVariantId == variantId && (p.AppliesTo == target || p.AppliesTo == JalneVik.Core.Enums.PromotionTarget.AllTiers))
            .ToListAsync();

        if (activePromotions.Any())
        {
            // If the product is missing, prices fall back to 0 and the name falls back to the
            // localized unknown text.
            var product = await context.Products.FindAsync(productId);
            foreach (var promo in activePromotions)
            {
                promo.IsActive = false;

                // WholesaleOnly promotions are priced from WholesalePrice; every other target,
                // AllTiers included, is priced from RetailPrice.
                decimal originalPrice = promo.AppliesTo == PromotionTarget.WholesaleOnly
                    ? product?.WholesalePrice ?? 0m
                    : product?.RetailPrice ?? 0m;

                // For a price of 20.00, a 15 percent promotion gives 20 − 3 = 17.00, while a fixed
                // 25 gives −5, which the next line clamps to 0.
                decimal discountedPrice = promo.DiscountType == JalneVik.Core.Enums.PromotionType.Percentage
                    ? originalPrice - (originalPrice * (promo.DiscountValue / 100m))
                    : originalPrice - promo.DiscountValue;

                if (discountedPrice < 0) discountedPrice = 0;

                await _audit.LogAsync(
                    JalneVik.Core.Enums.AuditActionType.PromotionDeactivated,
                    _localization.Get("Audit_PromotionDeactivated_Action", "Promotion Deactivated: Product Edited"),
                    promo.Id.ToString(),
                    string.Format(_localization.Get("Audit_PromotionAutoInvalidated"), product?.Name ?? _localization.Get("Common_Unknown")),
                    JsonSerializer.Serialize(new
                    {
                        ProductName = product?.Name ?? _localization.Get("Common_Unknown"),
                        DiscountType = promo.DiscountType.ToString(),
                        DiscountValue = promo.DiscountValue,
                        AppliesTo = promo.AppliesTo.ToString(),
                        OriginalPrice = originalPrice,
                        DiscountedPrice = discountedPrice,
                        StartDate = promo.StartDate,
                        EndDate = promo.EndDate,
                        IsOpenEnded = !promo.EndDate.HasValue,
                        AutoDeactivatedAsOfProductChange = true
                    }));
            }

            // All deactivations are saved at once, after every audit entry is logged; repricing
            // runs only when at least one promotion matched.
            await context.SaveChangesAsync();
            await TriggerProductRepricedAsync(productId);
        }
    }

    public async Task<bool> DeleteProductAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var product = await context.Products.Include(p => p.Barcodes).FirstOrDefaultAsync(p => p.Id == id);
        if (product == null) return false;

        // The snapshot is captured before any removal, so the audit entry keeps the name, first
        // barcode and price even after the row is gone.
        var snapshot = JsonSerializer.Serialize(new
        {
            product.Name,
            Barcode = product.Barcodes.FirstOrDefault()?.Barcode ?? _localization.Get("Common_NoBarcode"),
            product.RetailPrice,
            product.IsActive
        });

        // Products referenced by invoices become inactive, soft-deleted rows; the rest are removed
        // outright, with their quick buttons removed in the same save.
        bool hasInvoices = await CheckIfProductExistsInInvoicesAsync(context, id);

        if (hasInvoices)
        {
            product.IsDeleted = true;
            product.IsActive = false;
            product.UpdatedAt = DateTime.UtcNow;
        }
        else
        {
            var quickButtons = await context.QuickButtons.Where(q => q.ProductId == id).ToListAsync();
            context.QuickButtons.RemoveRange(quickButtons);
            context.Products.Remove(product);
        }

        await context.SaveChangesAsync();

        // This audit entry is written only after the save succeeds, so an exception from
        // SaveChangesAsync skips it.
        await _audit.LogAsync(hasInvoices ? AuditActionType.ProductSoftDeleted : AuditActionType.ProductHardDeleted,
            _localization.Get("Audit_Product_Action"), id.ToString(), _localization.Get("Log_Audit_ProductDeleted_For_TheUser"), snapshot);

        return true;
    }

    public async Task<string> GeneratePrimaryBarcodeAsync()
    {
        var random = new Random();
        string barcode;

        while (true)
        {
            // The upper bound of Random.Next is exclusive, so values run from 10000000 to 99999998
            // and always have eight digits. The loop has no attempt limit.
            barcode = random.Next(10000000, 99999999).ToString();
            bool exists = await BarcodeExistsAsync(barcode);
            if (!exists) break;
        }
        return barcode;
    }
}
