/*
 * Applies an edited product to its stored copy. It validates the input, then loads the stored
 * product with its barcodes, units and opened items from a fresh context. It copies the scalar
 * values across, replaces every barcode, soft-deletes units missing from the input, and adds or
 * updates the rest. Everything is committed with one save, followed by an audit entry. The audit
 * diff is taken before the stored entity is overwritten, so it compares old against new.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using FluentValidation;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<Product> UpdateProductAsync(Product p)
    {
        // An invalid product throws ValidationException before any database context is created.
        var validationResult = await _productValidator.ValidateAsync(p);
        if (!validationResult.IsValid)
        {
            throw new ValidationException(validationResult.Errors);
        }

        // A new context is created per call and disposed when the method returns, so the returned
        // entity is no longer tracked.
        using var _context = await _contextFactory.CreateDbContextAsync();
        
        var existingProduct = await _context.Products
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.OpenedItems)
            .FirstOrDefaultAsync(x => x.Id == p.Id);
        
        // An unknown Id throws a plain Exception rather than returning null.
        if (existingProduct == null) throw new Exception($"Product not found: {p.Id}");

        // An update can set HasVariants but never clear it: once the stored product has variants,
        // the incoming false is overridden.
        if (existingProduct.HasVariants)
        {
            p.HasVariants = true;
        }

        // Runs with the stored barcodes before they are removed below.
        RegisterProductBarcodes(p, existingProduct.Barcodes);

        // 1. حساب وحفظ التغييرات على المخزن قبل المزج
        await CalculateAndSaveStockChanges(_context, p);

        // 2. حساب التغييرات قبل التحديث (AuditHelper)
        var (oldValues, newValues) = AuditHelper.GetChanges(existingProduct, p);

        // 3. الحفاظ على تاريخ الإنشاء الأصلي
        p.CreatedAt = existingProduct.CreatedAt;

        // 4. تحديث قيم المنتج
        _context.Entry(existingProduct).CurrentValues.SetValues(p);
        // Set after SetValues so any UpdatedAt sent by the caller is overwritten.
        existingProduct.UpdatedAt = DateTime.UtcNow;

        // 5. استبدال الباركودات
        _context.ProductBarcodes.RemoveRange(existingProduct.Barcodes);
        // Fresh entities are built instead of attaching the incoming ones, so only these four
        // fields carry over and incoming Ids are ignored.
        foreach (var barcode in p.Barcodes)
        {
            existingProduct.Barcodes.Add(new ProductBarcode
            {
                Barcode = barcode.Barcode,
                IsDefault = barcode.IsDefault,
                ProductUnitId = barcode.ProductUnitId,
                ProductId = existingProduct.Id
            });
        }

        Console.WriteLine($"--- [PRODUCT UPDATE] Received {p.Units.Count}");

        // Units are soft-deleted, not removed. An input with no units marks every active unit
        // deleted.
        var unitsToMarkDeleted = existingProduct.Units.Where(u => !u.IsDeleted).ToList();
        foreach (var existingUnit in unitsToMarkDeleted)
        {
            if (!p.Units.Any(u => u.Id == existingUnit.Id))
            {
                Console.WriteLine($"--> Marking unit as deleted: ID {existingUnit.Id}, Name: {existingUnit.UnitName}");
                existingUnit.IsDeleted = true;
            }
        }

        foreach (var unit in p.Units)
        {
            Console.WriteLine($"--> Processing unit [ID: {unit.Id}, Name: {unit.UnitName}]");

            // Id 0 marks a new unit; for example, input units with Ids 5 and 0 update unit 5 and
            // insert one.
            if (unit.Id == 0)
            {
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
                    ProductId = existingProduct.Id
                };
                existingProduct.Units.Add(newUnit);
                Console.WriteLine("    [NEW UNIT] Added to ProductService");
            }
            else
            {
                // A nonzero Id not found among the stored units is skipped silently.
                var existingUnitToUpdate = existingProduct.Units.FirstOrDefault(u => u.Id == unit.Id);
                if (existingUnitToUpdate != null)
                {
                    _context.Entry(existingUnitToUpdate).CurrentValues.SetValues(unit);
                }
            }
        }

        // Product values, barcode replacement and unit changes commit together in this single
        // save.
        await _context.SaveChangesAsync();

        // تسجيل العملية في سجل التدقيق (AuditLog)
        await _auditService.LogAsync(AuditActionType.ProductUpdated, nameof(Product), existingProduct.Id.ToString(), string.Format(_localizationService.Get("AuditProductUpdated", "Product {0} updated"), existingProduct.Name), oldValues, newValues, null);

        return existingProduct;
    }
}
