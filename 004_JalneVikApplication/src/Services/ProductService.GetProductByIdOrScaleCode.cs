/*
 * Looks up single products by id or by trimmed scale code and returns a detached product with its
 * barcodes, units, promotions and opened items loaded, or null when nothing matches. Each method
 * opens its own short-lived context. The file also chooses soft or hard deletion by whether the
 * product has transaction history.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Serilog;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.DTOs;
using JalneVik.Core.DTOs.Common;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Helpers;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using ZXing;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<Product?> GetProductByIdAsync(int id)
    {
        // A fresh context per call is disposed on return, and AsNoTracking keeps the returned
        // product graph detached from it.
        await using var context = await _dbContextFactory.CreateDbContextAsync();

        var product = await context.Products
            .AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.Promotions)
            .Include(p => p.OpenedItems)
            .FirstOrDefaultAsync(p => p.Id == id);

        return product;
    }

    public async Task<Product?> GetProductByScaleCodeAsync(string productOrScaleCode)
    {
        // Blank input returns null before any database work, and trimming lets padded input such
        // as " 123 " match a stored "123".
        if (string.IsNullOrWhiteSpace(productOrScaleCode)) return null;
        var searchCode = productOrScaleCode.Trim();

        await using var context = await _dbContextFactory.CreateDbContextAsync();
        
        var product = await context.Products
            .AsNoTracking()
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.Promotions)
                .Include(p => p.OpenedItems)
            .FirstOrDefaultAsync(p => p.ScaleCode == searchCode);

        return product;
    }

    public async Task<ProductDeletionMode> GetDeletionModeAsync(int productId)
    {
        await using var context = await _dbContextFactory.CreateDbContextAsync();

        var hasHistory = await HasTransactionHistoryAsync(context, productId);
        // A product with any transaction history gets soft deletion; otherwise it can be removed
        // outright.
        return hasHistory ? ProductDeletionMode.SoftDelete : ProductDeletionMode.HardDelete;
    }
}
