/*
 * Applies a stock change to one product variant, re-derives the product's quantity from its
 * variants and adds a movement record to the context. Saving is left to the caller.
 * RecordStockMovement sums only the variants the context already tracks, so calling
 * FindVariantAsync first brings every sibling variant into that set.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace Validation;

internal static class StockHelper
{
    public static async Task<ProductVariant?> FindVariantAsync(JalneVikDbContext context, Product product, int variantId)
    {
        // Loads every variant of the product instead of querying one id; gives null when the id
        // belongs to a different product.
        var variants = await context.ProductVariants
            .Where(v => v.ProductId == product.Id)
            .ToListAsync();

        return variants.FirstOrDefault(v => v.Id == variantId);
    }

    /// <summary>
    /// Derives parent stock from the sum of all active variants.
    /// </summary>
    public static void RecalculateQuantity(Product product, IEnumerable<ProductVariant> variants) =>
        product.Quantity = variants.Where(v => !v.IsDeleted).Sum(v => v.Quantity);

    public static StockMovement RecordStockMovement(
        JalneVikDbContext context,
        Product product,
        ProductVariant variant,
        decimal quantityDelta,
        MovementType type,
        string reason,
        string? reference,
        int? userId)
    {
        var balanceBefore = variant.Quantity;
        // The delta is signed: -3 on a balance of 10 gives 7, recorded as BalanceBefore 10 and
        // BalanceAfter 7.
        variant.Quantity += quantityDelta;
        variant.UpdatedAt = DateTime.UtcNow;

        // The local cache already holds the updated variant, so the sum includes its new quantity;
        // RecalculateQuantity skips deleted variants.
        var activeVariants = context.ProductVariants
            .Local.Where(v => v.ProductId == product.Id);
        RecalculateQuantity(product, activeVariants);
        product.UpdatedAt = DateTime.UtcNow;

        // Damage keeps the signed delta, while every other type stores its size, so a -3 sale is
        // saved as 3 and its direction shows only in the balances.
        var movement = new StockMovement
        {
            ProductId = product.Id,
            ProductVariantId = variant.Id,
            UserId = userId,
            Type = type,
            Quantity = type == MovementType.Damage ? quantityDelta : Math.Abs(quantityDelta),
            BalanceBefore = balanceBefore,
            BalanceAfter = variant.Quantity,
            Reason = reason,
            Reference = reference,
            Date = DateTime.UtcNow,
        };

        context.StockMovements.Add(movement);
        return movement;
    }
}
