/*
 * Each method opens its own short-lived context from the factory, loads one record by id, changes
 * its flags, saves, and only then writes an audit entry; hiding or showing a promotion also calls
 * ProcessAsync for its product afterwards.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task ToggleProductHideDisplayAsync(int id, bool isHidden)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // Product is loaded with the promotion so its name can go into the audit text, which falls
        // back to "-" when there is none.
        var promotion = await context.Promotions.Include(p => p.Product).FirstOrDefaultAsync(p => p.Id == id);
        // A missing promotion or an unchanged state returns here, so nothing is saved, logged or
        // processed.
        if (promotion == null || promotion.IsHiddenFromDisplay == isHidden) return;

        promotion.IsHiddenFromDisplay = isHidden;

        await context.SaveChangesAsync();

        await auditService.LogAsync(AuditActionType.ProductStockUpdate, "Ürün", promotion.Id.ToString(), 
            string.Format(localizer.Get(isHidden ? "PromotionHiddenFromDisplay" : "PromotionShownOnDisplay", "{0}"), promotion.Product?.Name ?? "-"));
        
        // This runs only after the save and the audit entry.
        await ProcessAsync(promotion.ProductId);
    }

    public async Task ToggleProductUnavailabilityAsync(int id, bool isUnavailable)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        var product = await context.Products.FirstOrDefaultAsync(p => p.Id == id);
        // There is no check for an unchanged state, so marking an unavailable product unavailable
        // again resets UnavailableSince and logs again.
        if (product == null || product.IsDeleted) return;

        product.IsUnavailable = isUnavailable;
        product.UnavailableSince = isUnavailable ? DateTime.UtcNow : null;

        await context.SaveChangesAsync();

        await auditService.LogAsync(AuditActionType.ProductStockUpdate, "Ürün", product.Id.ToString(), 
            isUnavailable ? $"Fiziksel depodan tükendi: {product.Name}" : $"Stok durumu düzeltildi (Var): {product.Name}");
    }
}
