/*
 * Finds one product marked deleted whose own barcode or a unit barcode exactly equals the trimmed
 * term, querying through a short-lived context from the factory.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs.Product;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Validation;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ProductService : IProductService
    {
        public async Task<Product?> GetProductByNameOrBarcodeAsync(string term)
        {
             // Null, empty or whitespace terms return null before any context is opened.
             if (string.IsNullOrWhiteSpace(term)) return null;
             // Normalize term
             var t = term.Trim();
             
             using var db = await contextFactory.CreateDbContextAsync();
             // IgnoreQueryFilters lets deleted rows be read; with no ordering, the database picks
             // which of several matches is returned.
             return await db.Products
                .IgnoreQueryFilters()
                .AsNoTracking()
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .FirstOrDefaultAsync(p => p.IsDeleted &&
                    (p.Barcodes.Any(b => b.Barcode == t) ||
                     p.Units.Any(u => u.Barcode == t)));
        }
    }
}
