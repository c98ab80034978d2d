/*
 * Toggles one promotion's hidden-from-display flag or one product's unavailability, each through a
 * fresh database context disposed when the method ends, saving the change before writing an audit
 * entry. Both methods return silently when the target is missing.
 */
namespace JalneVik.Application.Services;
using Microsoft.EntityFrameworkCore;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;


public partial class ProductService : IProductService
{
    public async Task ClearPromotionByLabel(int promotionId, bool hidden)
    {
        using JalneVikDbContext context = await czw.CreateDbContextAsync();
        Promotion promotion = await context.Promotions.Include((Promotion p) => p.Product).FirstOrDefaultAsync((Promotion p) => p.Id == promotionId);
        // Returning when the flag already equals the requested value avoids a redundant save,
        // audit entry and the follow-up call.
        if (promotion == null || promotion.IsHiddenFromDisplay == hidden)
        {
            return;
        }

        promotion.IsHiddenFromDisplay = hidden;
        await context.SaveChangesAsync();
        await czx.LogAsync(AuditActionType.BulkUpdated, "Promotions", promotion.Id.ToString(), string.Format(czv.Get(hidden ? "<unreadable>" : "12722", "14298"), promotion.Product?.Name ?? "27800"));
        await A(promotion.ProductId);
    }

    public async Task SetAvailability(int productId, bool unavailable)
    {
        using JalneVikDbContext context = await czw.CreateDbContextAsync();
        Product product = await context.Products.FirstOrDefaultAsync((Product p) => p.Id == productId);
        // Soft-deleted products are skipped as if missing.
        if (product == null || product.IsDeleted)
        {
            return;
        }

        product.IsUnavailable = unavailable;
        // UnavailableSince gets the current UTC time when marking unavailable and is cleared
        // otherwise, so it is set only while IsUnavailable is true.
        product.UnavailableSince = unavailable ? DateTime.UtcNow : null;
        await context.SaveChangesAsync();
        await czx.LogAsync(AuditActionType.BulkUpdated, "Products", product.Id.ToString(), unavailable ? (10067 + product.Name + 26211) : (10067 + product.Name + 22981));
    }
}
