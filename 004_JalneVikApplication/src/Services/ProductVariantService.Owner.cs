using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

    /// <summary>
    /// Text keys of the barcode errors; each key is its own name (the message falls back to the
    /// exception text when no translation exists).
    /// </summary>
    internal static class ErrorCatalog
    {
        public const string BarcodeTooLong = nameof(BarcodeTooLong);
        public const string BarcodeDuplicateInBatch = nameof(BarcodeDuplicateInBatch);
        public const string BarcodeInUse = nameof(BarcodeInUse);
    }

    public partial class ProductVariantService
    {
        // Who holds a barcode: a variant first, then a product's barcode, then a unit. Deleted rows
        // own nothing; an inactive variant (or one of a deleted product) is still its owner.
        private static async Task<BarcodeOwner?> GetOwnerCoreAsync(JalneVikDbContext db, string barcode, int? exceptVariantId)
        {
            var variant = await db.ProductVariants.AsNoTracking().IgnoreQueryFilters()
                .Include(v => v.Product).Include(v => v.Size).Include(v => v.Size2).Include(v => v.Size3).Include(v => v.Color)
                .FirstOrDefaultAsync(v => v.Barcode == barcode && !v.IsDeleted
                                          && (exceptVariantId == null || v.Id != exceptVariantId));
            if (variant != null)
                return new BarcodeOwner
                {
                    Kind = BarcodeOwner.KindVariant, Barcode = barcode, ProductId = variant.ProductId,
                    ProductName = variant.Product.Name, VariantId = variant.Id, VariantName = variant.DisplayName,
                    IsInactiveOrRemoved = !variant.IsActive || variant.Product.IsDeleted,
                };

            var pack = await db.ProductBarcodes.AsNoTracking().IgnoreQueryFilters()
                .Where(p => p.Barcode == barcode)
                .Select(p => new { p.ProductId, p.Product.Name, p.Product.IsDeleted })
                .FirstOrDefaultAsync();
            if (pack != null)
                return new BarcodeOwner { Kind = BarcodeOwner.KindProduct, Barcode = barcode, ProductId = pack.ProductId, ProductName = pack.Name, IsInactiveOrRemoved = pack.IsDeleted };

            var unit = await db.ProductUnits.AsNoTracking()
                .Where(u => u.Barcode == barcode && !u.IsDeleted)
                .Select(u => new { u.ProductId, u.Product.Name })
                .FirstOrDefaultAsync();
            return unit == null ? null
                : new BarcodeOwner { Kind = BarcodeOwner.KindUnit, Barcode = barcode, ProductId = unit.ProductId, ProductName = unit.Name };
        }
    }
