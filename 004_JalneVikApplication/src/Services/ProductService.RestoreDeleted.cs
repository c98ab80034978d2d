/*
 * Restores a soft-deleted product and records an audit entry, and checks whether a scale code is
 * already used by another product, each call opening its own short-lived database context.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Text.Json;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    /// <summary>
    /// Reactivates a soft-deleted product. Clears IsDeleted and sets IsActive so the product
    /// becomes visible in active lists again, then saves and writes an audit entry.
    /// </summary>
    public async Task<Product> RestoreDeletedProductAsync(int productId)
    {
        await using var db = await contextFactory.CreateDbContextAsync();

        // Bypass global filter to load the soft-deleted entity with its nav collections
        var product = await db.Products
            .IgnoreQueryFilters()
            .Include(x => x.Barcodes)
            .Include(x => x.Units)
            .FirstOrDefaultAsync(x => x.Id == productId && x.IsDeleted);

        // Products that exist but are not soft-deleted also land here, so restoring an active
        // product throws.
        if (product is null)
            throw UserErrors.WithText(
                new InvalidOperationException($"Cannot restore product {productId}: record not found or not soft-deleted."),
                global::Localization.Messages.lF());

        product.IsDeleted = false;
        product.IsActive = true;
        product.UpdatedAt = DateTime.UtcNow;
        // Do NOT change Code, ScaleCode, RowVersion, or any other identity field.

        await db.SaveChangesAsync();

        // The audit entry is written only after the save succeeds; if logging then fails, the
        // restore stays committed.
        await auditService.LogAsync(
            AuditActionType.Updated,
            "Product",
            product.Id.ToString(),
            $"Restored soft-deleted product: '{product.Name}'",
            newValueJson: JsonSerializer.Serialize(new { product.Name, product.IsActive, product.IsDeleted }));

        return product;
    }

    /// <summary>
    /// Returns true when another product with the given scale code already exists.
    /// </summary>
    public async Task<bool> IsScaleCodeTakenAsync(string scaleCode, int? excludeProductId = null)
    {
        // Null, empty or whitespace codes count as free without querying.
        if (string.IsNullOrWhiteSpace(scaleCode)) return false;
        // Only the input is trimmed, so " 123 " matches a stored "123" but not a stored " 123".
        var trimmed = scaleCode.Trim();
        await using var db = await contextFactory.CreateDbContextAsync();
        // Unlike the restore query, the global query filter applies here; excludeProductId lets an
        // edit skip the product's own code.
        return await db.Products.AnyAsync(x =>
            x.ScaleCode == trimmed &&
            (excludeProductId == null || x.Id != excludeProductId));
    }
}
