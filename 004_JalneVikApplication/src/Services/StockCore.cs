using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

/// <summary>
/// Centralizes every rule for movements on stock, kept in one place to avoid duplicated
/// logic in each operation (entry, exit, transfer). These are pure EF Core operations
/// (no network, no UI): the caller decides what goes to SyncQueue and how to broadcast.
/// </summary>
internal static class StockCore
{
    /// <summary>
    /// Rebuilds Product.Quantity from the non-deleted variants (balance = sum of variants).
    /// </summary>
    public static void RecalculateQuantity(Product product, IEnumerable<ProductVariant> variants)
    {
        // Deleted variants are ignored, and an empty sequence gives 0.
        product.Quantity = variants.Where(v => !v.IsDeleted).Sum(v => v.Quantity);
    }

    /// <summary>
    /// Fetches a variant by id among the product's variants queried from the DB.
    /// </summary>
    public static async Task<ProductVariant?> GetVariantAsync(
        JalneVikDbContext context, Product product, int variantId)
    {
        // Loads every variant of the product and filters in memory; an id belonging to another
        // product returns null.
        return (await context.ProductVariants
            .Where(v => v.ProductId == product.Id)
            .ToListAsync())
            .FirstOrDefault(v => v.Id == variantId);
    }

    /// <summary>
    /// Registers a movement for an ALREADY loaded and tracked variant — zero queries.
    /// Applies the quantity, recalculates the product's quantity from the tracked variants
    /// and creates the movement.
    /// </summary>
    public static StockMovement AddStockMovementForVariant(
        JalneVikDbContext context, Product product, ProductVariant variant,
        decimal quantity, MovementType type, string reason, string? reference, int? userId)
    {
        var balanceBefore = variant.Quantity;

        // The quantity is signed, so a balance of 10 with -3 becomes 7.
        variant.Quantity += quantity;
        variant.UpdatedAt = DateTime.UtcNow;

        // Sums only variants already tracked by this context, so every variant of the product must
        // be loaded first or Product.Quantity is understated.
        RecalculateQuantity(product, context.ProductVariants.Local.Where(v => v.ProductId == product.Id));
        product.UpdatedAt = DateTime.UtcNow;

        // Adjustment preserves the signed delta; every other type stores |delta| with its
        // direction carried solely by Type.
        var movement = new StockMovement
        {
            ProductId = product.Id,
            ProductVariantId = variant.Id,
            UserId = userId,
            Type = type,
            Quantity = type == MovementType.Adjustment ? quantity : Math.Abs(quantity),
            BalanceBefore = balanceBefore,
            BalanceAfter = variant.Quantity,
            Reason = reason,
            Reference = reference,
            Date = DateTime.UtcNow
        };

        // Only added to the context; the caller must call SaveChanges.
        context.StockMovements.Add(movement);
        return movement;
    }
}
