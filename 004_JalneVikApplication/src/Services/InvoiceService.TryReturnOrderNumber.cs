/*
 * Supports returns and order numbering for invoices. GetProductStockChangeAsync loads a sold line
 * and its invoice, rejects deleted or cancelled invoices and non-returnable lines, and totals what
 * was already returned so the caller can check the amount still left. TryReturnItemAsync then
 * either adds the quantity back to stock or records it as damaged, writing a stock movement either
 * way. LoadLastOrderNumberAsync combines today's invoices and reservations to give the next order
 * number.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Returns the item, its invoice, and the total already returned across all return records for
    /// this line.
    /// </summary>
    private static async Task<(InvoiceItem Item, Invoice Invoice, decimal ReturnedQuantity)> GetProductStockChangeAsync(JalneVikDbContext db, int itemId)
    {
        var item = await db.InvoiceItems
            .Include(i => i.Invoice)
            .FirstOrDefaultAsync(i => i.Id == itemId);
        if (item == null)
            throw UserErrors.WithText(new ArgumentException("Invoice item not found."), "الصنف غير موجود");

        var invoice = item.Invoice;
        if (invoice.IsDeleted || invoice.Status == InvoiceStatus.Cancelled)
            throw UserErrors.WithText(new InvalidOperationException("Invoice is not available for returns."), "لا يمكن الإرجاع من هذه الفاتورة");

        if (!ReturnRules.IsReturnable(item))
            throw UserErrors.WithText(new InvalidOperationException("Item is not returnable."), "هذا الصنف غير قابل للإرجاع");

        var returned = await db.InvoiceReturns
            .Where(r => r.InvoiceItemId == itemId)
            .SumAsync(r => (decimal?)r.Quantity) ?? 0;

        return (item, invoice, returned);
    }

    private async Task<int> LoadLastOrderNumberAsync(JalneVikDbContext db)
    {
        var (dayStart, dayEnd) = await GetDayBoundsAsync();

        // Invoices without an order number are skipped, and only those inside the day bounds
        // count, so numbering restarts each day.
        var maxInvoice = await db.Invoices
            .Where(i => i.OrderNumber != null && i.Date >= dayStart && i.Date < dayEnd)
            .MaxAsync(i => i.OrderNumber);

        var maxReservedToday = await db.OrderNumberReservations
            .Where(r => r.ReservedAt >= dayStart && r.ReservedAt < dayEnd)
            .MaxAsync(r => (int?)r.Number);

        // For example, today's highest invoice 7 and highest reservation 9 give 10, and a day with
        // neither gives 1.
        return Math.Max(maxInvoice ?? 0, maxReservedToday ?? 0) + 1;
    }

    // إرجاع صنف من فاتورة: يحدّث المخزون ويضيف حركة. returnToStock=false = تالف (يُبلَّغ في الحركات فقط)
    private async Task<bool> TryReturnItemAsync(JalneVikDbContext db, InvoiceItem item, Invoice invoice, decimal qty, bool returnToStock, string reason, int userId)
    {
        // The source product takes precedence over the line's own product when both are set.
        var product = await db.Products.FirstOrDefaultAsync(p => p.Id == (item.SourceProductId ?? item.ProductId));
        // Untracked products and the Other unit get no stock change and no movement.
        if (product == null || !product.TrackStock || product.BaseUnitName == GlobalUnits.Other) return false;

        var reference = "فاتورة #" + invoice.InvoiceNumber;

        if (item.ProductVariantId.HasValue)
        {
            var variant = await StockHelper.GetVolumeVariantByIdAsync(db, product, item.ProductVariantId.Value);
            if (variant == null) return false;
            if (returnToStock)
                StockHelper.AdjustVariant(db, product, variant, qty, MovementType.Return, reason + " — " + variant.DisplayName, reference, userId);
            else
                db.StockMovements.Add(new StockMovement
                {
                    ProductId = product.Id, ProductVariantId = variant.Id, UserId = userId,
                    Type = MovementType.Damage, Quantity = qty, BalanceBefore = variant.Quantity, BalanceAfter = variant.Quantity,
                    Reason = reason + " — " + variant.DisplayName, Reference = reference, Date = DateTime.UtcNow
                });
            // For a variant line, damage writes a movement with equal before and after balances,
            // and the method still returns false.
            return returnToStock;
        }

        // base unit
        var addBase = qty * item.ConversionFactor;
        // A damage movement records the quantity times the conversion factor, with before and
        // after balances both read from the product.
        var before = product.Quantity;
        if (returnToStock)
            (before, addBase) = await CalculateStockChangeAsync(db, product, item, qty);
        product.UpdatedAt = DateTime.UtcNow;

        db.StockMovements.Add(new StockMovement
        {
            ProductId = product.Id, UserId = userId,
            Type = returnToStock ? MovementType.Return : MovementType.Damage, Quantity = addBase,
            BalanceBefore = before, BalanceAfter = product.Quantity,
            Reason = returnToStock ? reason : reason + " (تالف)",
            Reference = reference, Date = DateTime.UtcNow
        });
        // True only when goods went back into stock. Damage returns false even though a movement
        // was added.
        return returnToStock;
    }

}
