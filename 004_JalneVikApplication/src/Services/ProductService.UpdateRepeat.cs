/*
 * Updates a stored product from the input product in one database context, and only after the
 * input passes validation and the product is found. The stored row and its loaded barcodes and
 * units are changed in place. Old and new values are captured before any copying, and a single
 * save commits everything. The audit entry is written only after that save returns.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using FluentValidation;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ProductService : IProductService
    {
        public async Task<Product> UpdateAsync(Product product)
        {
            var validationResult = await validator.ValidateAsync(product);
            if (!validationResult.IsValid)
                throw new ValidationException(validationResult.Errors);
            // The context is disposed when the method returns, so the returned entity is no longer
            // tracked by it.
            using var context = await contextFactory.CreateDbContextAsync();

            // 1. Fetch the current version from the database (with its children, optional but good for audit)
            var existing = await context.Products
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == product.Id);

            // A missing Id throws a user error keyed Product_NotFound before anything is changed.
            if (existing == null)
                throw UserErrors.WithText(new Exception($"المنتج غير موجود، يرجى إعادة تحميل الصفحة (ID: {product.Id})"), "Product_NotFound");
            // The variants flag can be switched on by the input but never switched off.
            if (existing.HasVariants)
               product.HasVariants=true;

            EnsureUniqueVariantBarcodes(product, existing.Barcodes);

            // 4. ✅ Safely map DTO -> entity (no concurrency token from DTO!)
            await SaveProductAsync(context, product);
            // This must run before SetValues below, while existing still holds the stored values;
            // calling it later would make old and new values identical.
            var (oldValues, newValues) = AuditHelper.GetChanges(existing, product);

            // Copying the stored CreatedAt into the input keeps SetValues from overwriting the
            // creation time with whatever the input carries.
            product.CreatedAt = existing.CreatedAt;
            // SetValues copies scalar properties only, so the Barcodes and Units collections are
            // synced by hand below.
            context.Entry(existing).CurrentValues.SetValues(product);
            existing.UpdatedAt = DateTime.UtcNow;
            // Barcodes are replaced rather than matched: every stored row is deleted and each
            // input barcode becomes a new row.
            context.ProductBarcodes.RemoveRange(existing.Barcodes);
            foreach (var b in product.Barcodes)
            {
                existing.Barcodes.Add(new ProductBarcode
                {
                    Barcode = b.Barcode,
                    IsDefault = b.IsDefault,
                    ProductUnitId = b.ProductUnitId,
                    ProductId = existing.Id
                });
            }
            // 5. ✅ Sync child collections (add / update / remove)
            Console.WriteLine($"product after map to existing vales , count = {product.Units.Count}");
            // ToList takes a snapshot of the units that are not already deleted. For example, with
            // stored units 1, 2 and 3 and input units 1 and 3, unit 2 is marked IsDeleted.
            foreach (var unit in existing.Units.Where(e => !e.IsDeleted).ToList())
            {
                if (!product.Units.Any(u => u.Id == unit.Id))
                {
                    Console.WriteLine($" unit {unit.Id} {unit.UnitName} not present i will delete this unit ");
                    // Soft delete (recommended for POS – preserves history)
                    unit.IsDeleted = true;
                }
            }

            foreach (var unit in product.Units)
            {
                Console.WriteLine($" unit {unit.Id} {unit.UnitName} present i will add/update");
                // An Id of 0 marks a unit that is not yet stored.
                if (unit.Id == 0)
                {
                    // NEW child – add to parent collection
                    var newUnit = new ProductUnit
                    {
                      
                        UnitName = unit.UnitName,
                        UnitNameAr = unit.UnitNameAr,
                        UnitNameFr = unit.UnitNameFr,
                        ConversionFactor = unit.ConversionFactor,
                        RetailPrice = unit.RetailPrice,
                        WholesalePrice = unit.WholesalePrice,
                        PurchasePrice = unit.PurchasePrice,
                        IsBaseUnit = unit.IsBaseUnit,
                        Barcode = unit.Barcode,
                        ProductId = existing.Id
                    };
                    existing.Units.Add(newUnit);
                    Console.WriteLine("Added regular units");
                }
                else
                {
                    // EXISTING child – update
                    var match = existing.Units.FirstOrDefault(e => e.Id == unit.Id);
                    // An input unit whose nonzero Id is not among the loaded units is skipped
                    // without error.
                    if (match != null)
                        context.Entry(match).CurrentValues.SetValues(unit);
                }
            }
            // One save commits the product, the barcodes and the units together.
            await context.SaveChangesAsync();
            // If the save throws, this line is not reached and no audit entry is recorded.
            await auditService.LogAsync(AuditActionType.Update, nameof(Product), existing.Id.ToString(), string.Format(localizer.Get("Audit_Product_UpdateDetail", "تم تحديث المنتج: {0}"), existing.Name), oldValues, newValues);
            return existing;
        }
    }
}
