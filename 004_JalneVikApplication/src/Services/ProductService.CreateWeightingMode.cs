/*
 * Creates products and rescales weighed stock between weighting modes, each operation on its own
 * database context from the injected factory. CreateAsync validates the product, prepares and
 * saves it, then writes an audit entry holding a JSON snapshot of the saved row.
 * UpdateWeightingModeAsync loads weighed products that are not breakable bulk, rescales their
 * quantities and prices and their stock movements, and saves everything in one transaction.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Validators;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Helpers;
using JalneVik.Infrastructure.Data;
using System.Text.Json;
using JabirCode = JalneVik.Core.Entities.JabirCode;

namespace JalneVik.Application.Services;

public partial class ProductService(IDbContextFactory<JalneVikDbContext> dbContextFactory,
    ISettingsService settings,
    IAuditService auditService,
    IValidator<Product> productValidator) : IProductService
{
    public async Task<Product> CreateAsync(Product entity)
    {
        // Validation runs before any context is opened, so an invalid product throws
        // ValidationException without touching the database.
        var validationResult = await productValidator.ValidateAsync(entity);
        if (!validationResult.IsValid)
        {
            throw new ValidationException(validationResult.Errors);
        }
        ValidateBarcodes(entity, null);
        await using var context = await dbContextFactory.CreateDbContextAsync();

        // Runs on the same context as the insert, before CreatedAt is set and the save happens.
        await EnsureJabirCodeAsync(context, entity);

        entity.CreatedAt = DateTime.UtcNow;
        // IsActive is forced to true whatever the caller passed.
        entity.IsActive = true;
        context.Products.Add(entity);
        await context.SaveChangesAsync();

        // The snapshot keeps only the first barcode, or an empty string when there is none, and
        // records the units only as a count.
        var newData = JsonSerializer.Serialize(new 
        { 
            entity.Name, 
            Barcode = entity.Barcodes.FirstOrDefault()?.Barcode ?? string.Empty, 
            entity.RetailPrice, 
            entity.WholesalePrice, 
            entity.PurchasePrice, 
            entity.Quantity, 
            UnitsCount = entity.Units.Count,
            entity.IsActive 
        });
        
        // Logged after SaveChangesAsync so the Id written to the audit is the saved one; old data
        // is null, and the actor is the configured company name or its default.
        await auditService.LogAsync(AuditActionType.ProductCreated, EntityNames.Product, entity.Id.ToString(), settings.Get(AppSettingKeys.CompanyName, AppDefaults.DefaultCompanyName),
            null, newData);

        return entity;
    }
    public async Task UpdateWeightingModeAsync(string oldMode, string newMode)
    {
        // Equal modes return at once, before any context or transaction is opened.
        if (oldMode == newMode) return;

        await using var context = await dbContextFactory.CreateDbContextAsync();
        await using var transaction = await context.Database.BeginTransactionAsync();

        try
        {
            var products = await context.Products
                .Where(p => p.IsSoldByWeight && !p.IsBreakableBulk)
                .ToListAsync();

            foreach (var p in products)
            {
                // Gram to kilo multiplies stock figures by 1000 and divides prices by 1000, e.g.
                // quantity 2 and retail price 5 become 2000 and 0.005; the reverse branch undoes
                // this, and any other pair of modes leaves values unchanged.
                if (oldMode == AppDefaults.WeightingGram && newMode == AppDefaults.WeightingKilo)
                {
                    p.Quantity *= 1000;
                    p.MinStockLevel *= 1000;
                    p.PurchasePrice /= 1000;
                    p.RetailPrice /= 1000;
                    if (p.WholesalePrice.HasValue) p.WholesalePrice /= 1000;
                }
                else if (oldMode == AppDefaults.WeightingKilo && newMode == AppDefaults.WeightingGram)
                {
                    p.Quantity /= 1000;
                    p.MinStockLevel /= 1000;
                    p.PurchasePrice *= 1000;
                    p.RetailPrice *= 1000;
                    if (p.WholesalePrice.HasValue) p.WholesalePrice *= 1000;
                }
            }

            var productIds = products.Select(p => p.Id).ToList();
            // Skips the movement query when no products matched.
            if (productIds.Any())
            {
                var movements = await context.StockMovements
                    .Where(m => productIds.Contains(m.ProductId))
                    .ToListAsync();

                foreach (var m in movements)
                {
                    if (oldMode == AppDefaults.WeightingGram && newMode == AppDefaults.WeightingKilo)
                    {
                        m.Quantity *= 1000;
                        m.BalanceBefore *= 1000;
                        m.BalanceAfter *= 1000;
                    }
                    else if (oldMode == AppDefaults.WeightingKilo && newMode == AppDefaults.WeightingGram)
                    {
                        m.Quantity /= 1000;
                        m.BalanceBefore /= 1000;
                        m.BalanceAfter /= 1000;
                    }
                }
            }

            // One save covers products and movements, so they change together or not at all.
            await context.SaveChangesAsync();
            await transaction.CommitAsync();
        }
        catch
        {
            // Rolls back, then rethrows the original exception to the caller.
            await transaction.RollbackAsync();
            throw;
        }
    }
}
