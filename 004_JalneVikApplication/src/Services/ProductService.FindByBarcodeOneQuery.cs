/*
 * Looks up one non-deleted product whose own barcode or one of its units' barcodes matches the
 * trimmed input, loading both collections.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Options;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<Product?> FindByBarcodeAsync(string barcode)
    {
        // Null or blank input returns null before any context is opened.
        if (string.IsNullOrWhiteSpace(barcode)) return null;
        var target = barcode.Trim();
        using var db = await _factory.CreateDbContextAsync();
        // Global query filters are bypassed, so deletion is rechecked explicitly; the untracked
        // result stays usable after the context is disposed.
        return await db.Products.AsNoTracking().IgnoreQueryFilters()
            .Include(p => p.Barcodes).Include(p => p.Units)
            .FirstOrDefaultAsync(p => !p.IsDeleted
                && (p.Barcodes.Any(x => x.Barcode == target)
                 || p.Units.Any(u => u.Barcode == target)));
    }
}
