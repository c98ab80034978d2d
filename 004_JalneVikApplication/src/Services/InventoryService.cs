/*
 * Reads and changes product stock, with each call getting its own short-lived database context
 * from a factory. The three read methods load products with their barcodes, opened items and
 * units, untracked, for display. AdjustStockAsync requires a signed-in user and loads the product
 * inside a transaction. It then picks one target in a fixed priority: a variant, an opened partial
 * item, a sales unit, or the product's base quantity. It applies the movement type to that target,
 * records a StockMovement with the balances before and after, saves and commits, and only then
 * writes an audit entry with a JSON snapshot.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Validation;

namespace JalneVik.Application.Services;

public class InventoryService : IInventoryService
{
    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// Every method creates and disposes its own context, so no tracked entities or change state
    /// carry over between calls.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IAuthService _authService;

    public InventoryService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService,
        IAuthService authService,
        IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _authService = authService;
    }

    public async Task<IEnumerable<Product>> GetInventorySummaryAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products
            .AsNoTracking() // Using NoTracking for high-performance read-only summary.
            .Include(p => p.Barcodes)
            .Include(p => p.OpenedItems)
            .Include(p => p.Units)
            .Where(p => p.IsActive)
            .OrderBy(p => p.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Unlike the summary, this does not filter on IsActive, so inactive products are returned too;
    /// returns null when the ID does not exist.
    /// </summary>
    public async Task<Product?> GetProductInventoryAsync(int productId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products
            .AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.OpenedItems)
            .Include(p => p.Units)
            .FirstOrDefaultAsync(p => p.Id == productId);
    }

    /// <summary>
    /// The threshold is inclusive: with the default 5, a product holding exactly 5 is listed. The
    /// list is sorted by ascending quantity, so the lowest stock comes first, and any negative
    /// balances come before zero.
    /// </summary>
    public async Task<IEnumerable<Product>> GetLowStockProductsAsync(int threshold = 5)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Products
            .AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.OpenedItems)
            .Include(p => p.Units)
            .Where(p => p.IsActive && p.Quantity <= threshold)
            .OrderBy(p => p.Quantity)
            .ToListAsync();
    }

    /// <summary>
    /// The quantity is in the chosen target's own unit: a variant count, an opened item's remaining
    /// weight, sales units, or base units. Set replaces the balance, In and Return add, and Out,
    /// WriteOff and Adjustment subtract. Any other type changes nothing but still records a movement.
    /// Nothing here stops a balance from going below zero.
    /// </summary>
    public async Task AdjustStockAsync(int productId, double quantity, MovementType type, string? reason, int? productUnitId = null, int? openedItemId = null, int? productVariantId = null)
    {
        var user = _authService.CurrentUser;
        // The user is checked before any context or transaction is opened, and the user's ID is
        // later stamped on the movement.
        if (user == null) throw new UnauthorizedAccessException(_localizer.Get("Inventory.Auth.NotAuthorized"));

        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            // Load product and units within a transaction so the calculation is atomic.
            var product = await context.Products
                .Include(p => p.Units)
                .Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == productId);
            // Any exception raised inside the try, including this one, reaches the catch, which
            // rolls back and rethrows.
            if (product == null) throw UserErrors.WithText(new Exception("Mahsulot topilmadi"), "InvalidParameter");

            // Variant-aware dispatch. For products with variants, the stock lives on the variant,
            // so a variant ID is required for them.
            if (product.HasVariants)
            {
                // A null, zero or negative variant ID is rejected for variant products, so their
                // stock is never changed through the unit, opened-item or base paths.
                if (!productVariantId.HasValue || productVariantId.Value <= 0)
                {
                    throw UserErrors.WithText(
                        new InvalidOperationException("Variant tanlanmagan — variantli mahsulot uchun variant ID ko'rsatilishi kerak"),
                        "InvalidParameter");
                }
            }

            // A positive variant ID takes priority over openedItemId and productUnitId, which are
            // ignored on this path.
            if (productVariantId.HasValue && productVariantId.Value > 0)
            {
                var variant = await StockHelper.FindVariantAsync(context, product, productVariantId.Value);
                if (variant == null)
                {
                    throw UserErrors.WithText(new Exception("Variant topilmadi"), "InvalidParameter");
                }

                // Casting a double to decimal throws OverflowException for NaN, infinity or values
                // outside the decimal range; that ends in the rollback below.
                var quantityDecimal = (decimal)quantity;
                var variantBalanceBefore = variant.Quantity;
                switch (type)
                {
                    case MovementType.Set:
                        variant.Quantity = quantityDecimal;
                        break;
                    case MovementType.In:
                    case MovementType.Return:
                        variant.Quantity += quantityDecimal;
                        break;
                    case MovementType.Out:
                    case MovementType.WriteOff:
                    case MovementType.Adjustment:
                        variant.Quantity -= quantityDecimal;
                        break;
                }
                variant.UpdatedAt = DateTime.UtcNow;

                // Recompute product total from the Change Tracker.
                StockHelper.RecalculateQuantity(
                    product,
                    context.ProductVariants.Local.Where(v => v.ProductId == product.Id));

                product.UpdatedAt = DateTime.UtcNow;

                var variantMovement = new StockMovement
                {
                    ProductId = product.Id,
                    ProductVariantId = variant.Id,
                    Type = type,
                    Quantity = Math.Abs(quantityDecimal),
                    BalanceBefore = variantBalanceBefore,
                    BalanceAfter = variant.Quantity,
                    Reason = reason,
                    Date = DateTime.UtcNow,
                    UserId = user.Id
                };
                context.StockMovements.Add(variantMovement);
                await context.SaveChangesAsync();

                // Commit BEFORE logging so that an audit failure cannot undo the stock change.
                await transaction.CommitAsync();
                committed = true;

                var variantLabel = $"{product.Name} — {variant.DisplayName}";
                // In this path Set and Return both fall to the default StockUpdated action.
                var variantAuditAction = type switch
                {
                    MovementType.Adjustment => AuditActionType.InventoryAdjusted,
                    MovementType.In         => AuditActionType.InventoryReceived,
                    MovementType.Out        => AuditActionType.InventoryDeducted,
                    _                       => AuditActionType.StockUpdated,
                };
                await _auditService.LogAsync(variantAuditAction, "Product", product.Id.ToString(), string.Format(_localizer.Get("Inventory.AuditDescription", "{0}"), variantLabel), null, System.Text.Json.JsonSerializer.Serialize(new
                {
                    Product = product.Name,
                    VariantId = variant.Id,
                    Target = variantLabel,
                    MovementType = type.ToString(),
                    Quantity = quantity,
                    BalanceBefore = variantBalanceBefore,
                    BalanceAfter = variant.Quantity,
                    Reason = reason,
                    Date = DateTime.UtcNow
                }), null);
                // Returning here skips the unit, opened-item and base-quantity logic below,
                // including the ProductUnit InStock sync.
                return;
            }

            decimal quantityChange = (decimal)quantity;
            decimal balanceBefore = 0;
            decimal balanceAfter = 0;
            string movementLabel = product.Name;

            // A zero or null openedItemId means no opened item is involved; -1 creates one, and
            // any other value must match an item already loaded on the product.
            if (openedItemId.HasValue && openedItemId.Value != 0)
            {
                OpenedProductItem? item;
                if (openedItemId.Value == -1) // Special indicator for NEW opened item
                {
                    item = new OpenedProductItem
                    {
                        ProductId = product.Id,
                        RemainingWeight = 0,
                        OpenedAt = DateTime.UtcNow
                    };
                    product.OpenedItems.Add(item);
                    // This save is inside the open transaction, so the new item is undone along
                    // with everything else if a later step fails.
                    await context.SaveChangesAsync(); // Need ID for movement record
                }
                else
                {
                    item = product.OpenedItems.FirstOrDefault(i => i.Id == openedItemId.Value);
                    if (item == null) throw UserErrors.WithText(new Exception("Tanlangan ochiq mahsulot topilmadi"), "InvalidParameter");
                }

                // This branch changes only the item's RemainingWeight, never product.Quantity, so
                // the unit InStock values synced below stay the same.
                balanceBefore = item.RemainingWeight;

                if (type == MovementType.Set)
                {
                    // Close all other items of this product when setting a new one
                    foreach (var other in product.OpenedItems.Where(i => i.Id != item.Id)) other.RemainingWeight = 0;
                    item.RemainingWeight = quantityChange;
                }
                else
                {
                    switch (type)
                    {
                        case MovementType.Return:
                        case MovementType.In:
                            item.RemainingWeight += quantityChange;
                            break;
                        case MovementType.Out:
                        case MovementType.WriteOff:
                        case MovementType.Adjustment:
                            item.RemainingWeight -= quantityChange;
                            break;
                    }
                }

                balanceAfter = item.RemainingWeight;
                // After this, the movement records the item's real ID, so -1 is never stored.
                openedItemId = item.Id; // Ensure we have the real ID
                movementLabel = string.Format(_localizer.Get("Inventory.Movement.Opened"), product.Name, item.Id);
            }
            else if (productUnitId.HasValue && productUnitId.Value > 0)
            {
                var unit = product.Units.FirstOrDefault(u => u.Id == productUnitId.Value);
                if (unit == null) throw UserErrors.WithText(new Exception("Tanlangan ulchov birligi topilmadi"), "InvalidParameter");

                // Balances are expressed in the chosen unit. Example: ConversionFactor 12 and
                // product.Quantity 30 give balanceBefore 2.5. Receiving 2 of that unit adds 24, so
                // Quantity becomes 54 and balanceAfter 4.5. A ConversionFactor of 0 throws
                // DivideByZeroException here.
                balanceBefore = product.Quantity / unit.ConversionFactor;

                if (type == MovementType.Set)
                {
                    // Set in a unit stores the base-unit equivalent, so Set 3 with factor 12 makes
                    // product.Quantity 36.
                    product.Quantity = quantityChange * unit.ConversionFactor;
                }
                else
                {
                    decimal baseUnitChange = quantityChange * unit.ConversionFactor;
                    switch (type)
                    {
                        case MovementType.Return:
                        case MovementType.In:
                            product.Quantity += baseUnitChange;
                            break;
                        case MovementType.Out:
                        case MovementType.WriteOff:
                        case MovementType.Adjustment:
                            product.Quantity -= baseUnitChange;
                            break;
                    }
                }

                balanceAfter = product.Quantity / unit.ConversionFactor;
                movementLabel = $"{product.Name} — {unit.UnitName}";
            }
            else
            {
                // This is the fallback when no variant, opened item or positive unit ID is given;
                // quantity is then in base units.
                balanceBefore = product.Quantity;

                if (type == MovementType.Set)
                {
                    product.Quantity = quantityChange;
                }
                else
                {
                    switch (type)
                    {
                        case MovementType.Return:
                        case MovementType.In:
                            product.Quantity += quantityChange;
                            break;
                        case MovementType.Out:
                        case MovementType.WriteOff:
                        case MovementType.Adjustment:
                            product.Quantity -= quantityChange;
                            break;
                    }
                }

                balanceAfter = product.Quantity;
            }

            // Sync InStock on all ProductUnit records so UI always shows fresh values.
            if (product.Units != null)
            {
                foreach (var u in product.Units)
                {
                    // Each unit's InStock is derived from the base quantity. With Quantity 54, a
                    // factor-12 unit shows 4.5 and a factor-1 unit shows 54. A zero factor on any
                    // unit throws here and rolls back the whole adjustment.
                    u.InStock = product.Quantity / u.ConversionFactor;
                }
            }

            product.UpdatedAt = DateTime.UtcNow;

            var movement = new StockMovement
            {
                ProductId    = product.Id,
                ProductUnitId = productUnitId,
                OpenedProductItemId = (openedItemId == null || openedItemId == 0) ? null : openedItemId,
                Type         = type,
                Quantity     = Math.Abs(quantityChange),
                BalanceBefore = balanceBefore,
                BalanceAfter  = balanceAfter,
                Reason       = reason,
                Date         = DateTime.UtcNow,
                UserId       = user.Id
            };
            context.StockMovements.Add(movement);
            // One save writes the product, units, opened items and movement together within the
            // transaction.
            await context.SaveChangesAsync();

            // Commit BEFORE logging so audit failure cannot rollback stock change.
            await transaction.CommitAsync();
            committed = true;

            // Return falls to the default and is logged as StockUpdated, the same as Set.
            var auditAction = type switch
            {
                MovementType.Adjustment => AuditActionType.InventoryAdjusted,
                MovementType.Set        => AuditActionType.StockUpdated,
                MovementType.In         => AuditActionType.InventoryReceived,
                MovementType.Out        => AuditActionType.InventoryDeducted,
                _                       => AuditActionType.StockUpdated,
            };
            await _auditService.LogAsync(auditAction, "Product", product.Id.ToString(),
                string.Format(_localizer.Get("Inventory.AuditDescription", "{0}"), movementLabel),
                null,
                System.Text.Json.JsonSerializer.Serialize(new
                {
                    Product = product.Name,
                    UnitId = productUnitId,
                    Target = movementLabel,
                    MovementType = type.ToString(),
                    Quantity = quantity,
                    BalanceBefore = balanceBefore,
                    BalanceAfter = balanceAfter,
                    Reason = reason,
                    Date = DateTime.UtcNow
                }),
                null);
        }
        catch (Exception)
        {
            // Once committed, the stock change stands and an audit failure is not reported.
            if (committed) return;
            // Undoes every save made since BeginTransactionAsync, including a new opened item
            // created earlier, before the original exception is rethrown with its stack trace.
            await transaction.RollbackAsync();
            throw;
        }
    }
}
