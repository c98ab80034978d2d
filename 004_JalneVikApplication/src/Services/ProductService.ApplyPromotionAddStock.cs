/*
 * Two ProductService operations, each opening its own DbContext from the factory, changing data,
 * saving once and then writing an audit entry whose details are a JSON object. ApplyPromotionAsync
 * validates the discount, deactivates overlapping active promotions for the same product and
 * variant, stores the new one, works out the original and discounted price for the log, and
 * finally calls OnPromotionChangedAsync. AddStockQuantityAsync adds a quantity to a product
 * without variants, recomputes each unit's InStock, records an Adjustment stock movement and logs
 * it under the acting user.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs.Products;
using JalneVik.Application.DTOs.Categories;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    /// <summary>
    /// تطبيق عرض ترويجي جديد على منتج - يلغي العروض النشطة القديمة للمنتج أولاً ثم يحفظ العرض الجديد ويسجل العملية
    /// </summary>
    public async Task<Core.Entities.Promotion> ApplyPromotionAsync(Core.Entities.Promotion promotion)
    {
        // The discount must be positive, and a percentage may not exceed 100; a fixed amount has
        // no upper bound here.
        if (promotion.DiscountValue <= 0)
            throw new ArgumentException(Localization.Get("Application.ProductService.DiscountMustBeGreaterThanZero"));
        if (promotion.DiscountType == PromotionType.Percentage && promotion.DiscountValue > 100)
            throw new ArgumentException(Localization.Get("Application.ProductService.PercentageMustBeBetween0And100"));

        using var db = await _dbFactory.CreateDbContextAsync();
        // Targets overlap when they are equal or either side is Both, so a new Retail promotion
        // deactivates active Retail and Both promotions but leaves Wholesale ones untouched.
        var activePromotions = await db.Promotions
            .Where(x => x.ProductId == promotion.ProductId && x.IsActive && x.ProductVariantId == promotion.ProductVariantId
                && (x.AppliesTo == promotion.AppliesTo || x.AppliesTo == PromotionTarget.Both || promotion.AppliesTo == PromotionTarget.Both))
            .ToListAsync();
        foreach (var oldPromotion in activePromotions) oldPromotion.IsActive = false;
        db.Promotions.Add(promotion);
        // This one save commits the deactivations and the insert together, and the audit entry
        // below reads promotion.Id after it.
        await db.SaveChangesAsync();

        var product = await db.Products.FindAsync(promotion.ProductId);
        // Wholesale promotions are priced from WholesalePrice; Retail and Both use RetailPrice,
        // and a missing product gives 0.
        decimal originalPrice = promotion.AppliesTo == PromotionTarget.Wholesale ? (product?.WholesalePrice ?? 0) : (product?.RetailPrice ?? 0);
        // For example, a price of 200 with 15 percent gives 200 - 30 = 170, while a fixed 250 on
        // 200 gives -50, which is clamped to 0 below.
        decimal finalPrice = promotion.DiscountType == PromotionType.Percentage
            ? originalPrice - (originalPrice * (promotion.DiscountValue / 100))
            : originalPrice - promotion.DiscountValue;
        if (finalPrice < 0) finalPrice = 0;

        var details = JsonSerializer.Serialize(new
        {
            ProductName = product?.Name ?? Localization.Get("Application.ProductService.Product"),
            Type = promotion.DiscountType.ToString(),
            Value = promotion.DiscountValue,
            AppliesTo = promotion.AppliesTo.ToString(),
            OriginalPrice = originalPrice,
            FinalPrice = finalPrice,
            promotion.StartDate,
            promotion.EndDate,
            IsPermanent = !promotion.EndDate.HasValue,
            IsExpired = false
        });
        await _auditLogService.LogAsync(
            AuditActionType.ApplyPromotion,
            Localization.Get("Application.ProductService.Promotions"),
            promotion.Id.ToString(),
            _localizationService.Get(Localization.Get("Application.ProductService.ApplyPromotionTo"), Localization.Get("Application.ProductService.ProductId")),
            recordDetails: details);

        // Runs only after the promotion is saved and logged.
        await OnPromotionChangedAsync(promotion.ProductId);

        return promotion;
    }

    /// <summary>
    /// إضافة كمية مخزون لمنتج مع تسجيل حركة مخزون وسجل تدقيق
    /// </summary>
    public async Task AddStockQuantityAsync(int productId, decimal quantity, string reason, string? reference = null, int userId = 1)
    {
        // The signed-in user, when there is one, replaces the userId argument, so the default of 1
        // applies only without a current user.
        userId = _sessionService.CurrentUser?.Id ?? userId;

        using var db = await _dbFactory.CreateDbContextAsync();
        var product = await db.Products.Include(p => p.Units).FirstOrDefaultAsync(p => p.Id == productId);
        if (product == null) throw new ArgumentException(Localization.Get("Application.ProductService.ProductNotFound"));
        if (product.HasVariants) throw new InvalidOperationException(Localization.Get("Application.ProductService.ProductHasVariantsStockManaged"));
        var oldQuantity = product.Quantity;
        var newQuantity = oldQuantity + quantity;
        product.Quantity = newQuantity;
        if (product.Units != null)
        {
            // Each unit's InStock is the base quantity divided by its ConversionFactor; for
            // example, 120 with a factor of 12 gives 10. A factor of zero makes the decimal
            // division throw.
            foreach (var unit in product.Units)
                unit.InStock = product.Quantity / unit.ConversionFactor;
        }
        product.UpdatedAt = DateTime.UtcNow;

        var movement = new StockMovement
        {
            ProductId = product.Id,
            Type = MovementType.Adjustment,
            Quantity = quantity,
            BalanceBefore = oldQuantity,
            BalanceAfter = newQuantity,
            Reason = reason,
            Date = DateTime.UtcNow,
            UserId = userId,
            Reference = reference ?? Localization.Get("Application.ProductService.ManualAdd")
        };
        db.StockMovements.Add(movement);
        // One save commits the new quantity, the unit stock values and the movement together.
        await db.SaveChangesAsync();

        var details = JsonSerializer.Serialize(new { ProductName = product.Name, OldQty = oldQuantity, NewQty = newQuantity, AddedQty = quantity, Note = reason });
        // The user id is passed explicitly, so the entry is attributed to the same user as the
        // stock movement.
        await _auditLogService.LogExplicitAsync(
            userId,
            Localization.Get("Application.ProductService.Product"),
            AuditActionType.AddStock,
            Localization.Get("Application.ProductService.ExportApp"),
            product.Id.ToString(),
            string.Format(_localizationService.Get(Localization.Get("Application.ProductService.ExportAppDesc"), Localization.Get("Application.ProductService.ProductId")), product.Name),
            recordDetails: details,
            reason: reason);
    }
}
