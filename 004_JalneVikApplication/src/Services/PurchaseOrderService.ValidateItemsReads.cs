/*
 * Checks purchase order lines against their products and variants, and reads purchase orders back
 * from the database. ValidateAndSnapshotItemsAsync edits each line in place: it queries the
 * product or variant and copies the variant's size and colour names onto the line. It throws on
 * the first invalid line. Each read method opens its own short-lived context and returns untracked
 * entities.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Services;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    /// <summary>
    /// Loops all items, validates them, and backfills denormalized snapshot columns.
    /// </summary>
    private static async Task ValidateAndSnapshotItemsAsync(
        IEnumerable<PurchaseOrderItem> items,
        JalneVikDbContext context)
    {
        // Validation stops at the first failing line, but earlier lines have already been changed
        // in place.
        foreach (var item in items)
        {
            // With the navigation cleared, only ProductVariantId decides which variant the line
            // refers to.
            item.ProductVariant = null;

            // Null, zero and negative ids all count as no variant, and each is stored as null.
            if (item.ProductVariantId is not > 0)
            {
                item.ProductVariantId = null;

                var productHasVariants = await context.Products
                    .AnyAsync(p => p.Id == item.ProductId && p.HasVariants);

                // A product that has variants needs one chosen, so such a line is rejected.
                if (productHasVariants)
                    throw UserErrors.WithText(
                        new ArgumentException(UserErrors.Get("purchase.error.missing_variant")),
                        "purchase.error.missing_variant"
                    );
            }
            else
            {
                // The variant must belong to the line's product and not be soft-deleted. For
                // example, variant 7 of product 3 is not found for a line on product 4.
                var variant = await context.ProductVariants
                    .Include(v => v.Size)
                        .Include(v => v.Size2)
                        .Include(v => v.Size3)
                        .Include(v => v.Color)
                        .FirstOrDefaultAsync(v =>
                            v.Id == item.ProductVariantId.Value &&
                            v.ProductId == item.ProductId &&
                            !v.IsDeleted);

                if (variant == null)
                    throw new ArgumentException(
                        $"Variant {item.ProductVariantId} not found for product {item.ProductId}.");

                // An empty size name is stored as null, not as an empty string.
                item.VariantSizeName = string.IsNullOrEmpty(variant.SizeName)
                    ? null
                    : variant.SizeName;

                item.VariantColorName = variant.Color?.Name;

                // Variant lines are set to the base unit with a conversion factor of 1.
                item.ProductUnitId = null;
                item.ConversionFactor = 1m;
            }
        }
    }

    public async Task<IEnumerable<PurchaseOrder>> GetAllPurchaseOrdersAsync()
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // Sorted by OrderDate, newest first. Entities are untracked because the context is
        // disposed on return.
        return await context.PurchaseOrders
            .AsNoTracking()
            .Include(po => po.Supplier)
            .Include(po => po.Items)
            .OrderByDescending(po => po.OrderDate)
            .ToListAsync();
    }

    public async Task<PurchaseOrder> GetPurchaseOrderByIdAsync(int id)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // Only the order row is loaded; Supplier and Items are not included.
        var purchaseOrder = await context.PurchaseOrders.AsNoTracking().FirstOrDefaultAsync(p => p.Id == id);
        if (purchaseOrder == null)
        {
            throw new InvalidOperationException($"Purchase order with ID {id} not found");
        }

        return purchaseOrder;
    }
}
