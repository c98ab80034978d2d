/*
 * Reads products through a new database context for each call, always loading barcodes, units,
 * promotions and opened items with tracking off, so callers get detached snapshots. The deletion
 * check runs IsProductInUseAsync on its own context and turns the answer into a deletion mode.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.DTOs.Products;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<Product?> GetByIdAsync(int id)
    {
        // Each call opens and disposes its own context, so no state is shared between calls.
        using var _db = await contextFactory.CreateDbContextAsync();
        return await _db.Products
            .AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.Promotions)
            .Include(p => p.OpenedItems)
            .FirstOrDefaultAsync(p => p.Id == id);
    }

    public async Task<Product?> GetByScaleCodeAsync(string? scaleCode)
    {
        // Null, empty or whitespace codes return null without touching the database.
        if (string.IsNullOrWhiteSpace(scaleCode))
            return null;

        // Trimming lets " 0123 " match a stored "0123"; the stored value is compared as it is.
        var normalized = scaleCode.Trim();
        using var _db = await contextFactory.CreateDbContextAsync();
        return await _db.Products
            .AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.Promotions)
            .Include(p => p.OpenedItems)
            .FirstOrDefaultAsync(p => p.ScaleCode == normalized);
    }

    public async Task<List<Product>> GetAllAsync()
    {
        using var _db = await contextFactory.CreateDbContextAsync();
        // Loads every product with all four collections, with no filter or paging.
        return await _db.Products
            .AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.Promotions)
            .Include(p => p.OpenedItems)
            .ToListAsync();
    }

    public async Task<ProductDeletionMode> GetDeletionModeAsync(int id)
    {
        using var _db = await contextFactory.CreateDbContextAsync();
        // The check runs on this call's context, which is disposed when the method returns.
        var hasSales = await IsProductInUseAsync(_db, id);

        return hasSales
            ? ProductDeletionMode.Deactivate
            : ProductDeletionMode.HardDelete;
    }
}
