/*
 * Restores a soft-deleted product and checks whether a scale code is already used by another
 * product; each method opens and disposes its own context from the factory.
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
    public async Task<Product> RestoreAsync(int id)
    {
        using var context = await factory.CreateDbContextAsync();

        // IgnoreQueryFilters lets the lookup reach rows that filters would hide; requiring
        // IsDeleted makes a live or missing id throw instead of being restored.
        var product = await context.Products
            .IgnoreQueryFilters()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .FirstOrDefaultAsync(p => p.Id == id && p.IsDeleted)
            ?? throw new InvalidOperationException($"Silinmiş ürün bulunamadı (Id: {id}).");

        // Restoring also reactivates the product, whatever its earlier IsActive value was.
        product.IsDeleted = false;
        product.IsActive = true;
        product.UpdatedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();

        // The audit entry is written only after the save succeeds.
        await auditService.LogAsync(
            AuditActionType.ProductRestored,
            AuditCategory.Product,
            entityId: product.Id.ToString(),
            entityDisplayValue: $"Ürün '{product.Name}' geri yüklendi",
            newValues: JsonSerializer.Serialize(new { product.Name, product.IsActive, product.IsDeleted })
        );

        return product;
    }

    // Helper method to check if a Scale Code is taken by another product
    private async Task<bool> IsScaleCodeTakenAsync(string? scaleCode, int? excludeProductId = null)
    {
        // Null, empty or whitespace codes never count as taken.
        if (string.IsNullOrWhiteSpace(scaleCode))
        {
            return false;
        }

        var code = scaleCode.Trim();
        using var context = await factory.CreateDbContextAsync();

        // With excludeProductId 7, product 7's own code is no conflict, so an update can keep its
        // code.
        return await context.Products.AnyAsync(p => p.ScaleCode == code && (excludeProductId == null || p.Id != excludeProductId));
    }
}
