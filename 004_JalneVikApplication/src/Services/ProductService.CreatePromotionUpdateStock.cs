/*
 * Creates price promotions and adjusts product stock, each call working in its own short-lived
 * database context from the factory. Promotion creation validates the discount and turns off
 * overlapping active promotions. It then saves the new one, works out the old and new price for
 * the audit entry and finally hands the product id to ProcessAsync. Stock adjustment applies a
 * signed change to the product and recomputes each unit's stock from it. It then saves a movement
 * record in the same save and writes an explicit audit entry.
 */
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Common;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<Promotion> CreatePromotionAsync(Promotion promotion)
    {
        // Validate business logic
        if (promotion.DiscountValue <= 0)
            throw new ArgumentException("___.").WithText("mterrPromoDiscountPositive");

        // Only percentage discounts are capped at 100; fixed amounts have no upper bound here, and
        // a too-large one is floored at zero below.
        if (promotion.DiscountType == PromotionType.Percentage && promotion.DiscountValue > 100)
            throw new ArgumentException("___.____ ___% _ ___.").WithText("mterrPromoDiscountMax100");

        using var context = await contextFactory.CreateDbContextAsync();
        {
            // Disable any existing active promotion for this product/variant
            var existingPromos = await context.Promotions
                .Where(p => p.ProductId == promotion.ProductId 
                         && p.IsActive
                         && p.ProductVariantId == promotion.ProductVariantId 
                         && (p.AppliesTo == promotion.AppliesTo || p.AppliesTo == PromotionTarget.Both || promotion.AppliesTo == PromotionTarget.Both))
                .ToListAsync();

            foreach (var promo in existingPromos)
            {
                promo.IsActive = false;
            }

            context.Promotions.Add(promotion);
            // One save writes the deactivations and the new row together, and the audit below
            // reads promotion.Id only after it.
            await context.SaveChangesAsync();

            var product = await context.Products.FindAsync(promotion.ProductId);
            // Wholesale promotions price from WholesalePrice, while Retail and Both use
            // RetailPrice; a missing product gives 0.
            decimal originalPrice = promotion.AppliesTo == PromotionTarget.Wholesale ? (product?.WholesalePrice ?? 0) : (product?.RetailPrice ?? 0);
            // For a price of 200, a 15 percent discount gives 200 - 30 = 170, while a fixed 15
            // gives 185.
            decimal discountedPrice = promotion.DiscountType == PromotionType.Percentage
                ? originalPrice - (originalPrice * (promotion.DiscountValue / 100))
                : originalPrice - promotion.DiscountValue;
            
            // A fixed discount of 250 on 200 would give -50, so it is stored as 0.
            if (discountedPrice < 0) discountedPrice = 0;

            var logData = JsonSerializer.Serialize(new
            {
                ProductName = product?.Name ?? "Unknown",
                DiscountType = promotion.DiscountType.ToString(),
                DiscountValue = promotion.DiscountValue,
                Target = promotion.AppliesTo.ToString(),
                OldPrice = originalPrice,
                NewPrice = discountedPrice,
                StartDate = promotion.StartDate,
                EndDate = promotion.EndDate,
                IsPermanent = promotion.EndDate == null,
                IsDelete = false
            });
            
            await auditService.LogAsync(
                AuditActionType.PROMOTION_CREATED,
                "PROMOTION",
                promotion.Id.ToString(),
                string.Format(localizer.Get("audit_promotion_created", "Created promotion for {0}"), product?.Name ?? "Unknown"),
                details: logData
            );

            await ProcessAsync(promotion.ProductId);

            return promotion;
        }
    }

    public async Task UpdateStockAsync(int productId, decimal quantity, string reason, int userId, string? reference = null)
    {
        // The signed-in user's id wins; the passed userId is used only when there is none.
        userId = authService.CurrentUser?.Id ?? userId;
        using var context = await contextFactory.CreateDbContextAsync();
        
        // Units are loaded with the product so their stock changes are tracked and saved too.
        var product = await context.Products
            .Include(p => p.Units)
            .FirstOrDefaultAsync(p => p.Id == productId);
        
        if (product == null)
            throw new ArgumentException("___.__").WithText("mterrProductNotFound");

        if (product.HasVariants)
            throw new InvalidOperationException("___.____ ______ ________ __ __. ___").WithText("mterrProductHasVariants");

        var oldStock = product.Quantity;
        // The quantity is a signed change, so a stock of 40 with -5 becomes 35.
        var newStock = oldStock + quantity;
        
        product.Quantity = newStock;
        
        if (product.Units != null)
        {
            foreach (var unit in product.Units)
            {
                // Each unit's stock is the base quantity divided by its conversion factor, so 35
                // with a factor of 12 gives about 2.92.
                unit.InStock = product.Quantity / unit.ConversionFactor;
            }
        }
        
        product.UpdatedAt = DateTime.UtcNow;

        var stockMovement = new StockMovement
        {
            ProductId = product.Id,
            Type = MovementType.Adjustment,
            Quantity = quantity,
            BalanceBefore = oldStock,
            BalanceAfter = newStock,
            Reason = reason,
            Date = DateTime.UtcNow,
            UserId = userId,
            Reference = reference ?? "______ ________"
        };

        context.StockMovements.Add(stockMovement);
        // Product, unit and movement changes are committed in this single save, before the audit
        // entry is written.
        await context.SaveChangesAsync();

        var logData = JsonSerializer.Serialize(new
        {
            ProductName = product.Name,
            OldQuantity = oldStock,
            NewQuantity = newStock,
            Adjustment = quantity,
            Reason = reason
        });
        
        await auditService.LogExplicitAsync(
            userId, "System", AuditActionType.STOCK_ADJUSTED, "PRODUCT", product.Id.ToString(), 
            string.Format(localizer.Get("audit_stock_adjusted", "Stock adjusted for {0}"), product.Name), null, 
            details: logData, reason: reason);
    }
}
