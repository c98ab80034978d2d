/*
 * Checks and applies item-level invoice returns and picks the next daily order number.
 * GetReturnContextAsync loads an item with its invoice, rejects items that cannot be returned, and
 * totals the quantity already returned. ApplyReturnToStockAsync then records the stock movement
 * for that item. When isReverse is false it only logs a Purchase movement and leaves the balance
 * fields equal. GetNextOrderNumberForDayAsync takes the day's highest order number across saved
 * invoices and reservations, then adds one.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    private static async Task<(InvoiceItem Item, Invoice Invoice, decimal AlreadyReturned)> GetReturnContextAsync(JalneVikDbContext context, int invoiceItemId)
    {
        var item = await context.InvoiceItems
            .Include(i => i.Invoice)
            .FirstOrDefaultAsync(i => i.Id == invoiceItemId)
            ?? throw new ArgumentException("سطر الفاتورة غير موجود");

        var invoice = item.Invoice;

        if (invoice.IsDeleted || invoice.Status == InvoiceStatus.Returned)
            throw new InvalidOperationException("لا يمكن إرجاع بند من فاتورة ملغاة أو مرتجعة بالكامل.");

        if (!ReturnRules.IsReturnable(item))
            throw new InvalidOperationException("لا يمكن إرجاع هذا البند — تم إرجاع كامل الكمية المسموحة.");

        // The cast to decimal? lets Sum return null when there are no earlier returns, so the
        // total falls back to 0 instead of throwing.
        var alreadyReturned = await context.InvoiceReturns
            .Where(r => r.InvoiceItemId == invoiceItemId)
            .SumAsync(r => (decimal?)r.Quantity) ?? 0;

        return (item, invoice, alreadyReturned);
    }

    private async Task<bool> ApplyReturnToStockAsync(JalneVikDbContext context, InvoiceItem item, Invoice invoice,
        bool isReverse, decimal qty, string reasonLabel, int userId)
    {
        // Stock is taken from SourceProductId when it is set, otherwise from ProductId.
        var product = await context.Products.FirstOrDefaultAsync(p => p.Id == (item.SourceProductId ?? item.ProductId));
        // Missing products, products that do not track stock, and service-unit products get no
        // movement, and the method returns false.
        if (product == null || !product.TrackStock || product.BaseUnitName == SystemUnits.ServiceUnit)
            return false;

        var reference = $"فاتورة رقم {invoice.InvoiceNumber}";

        if (item.ProductVariantId.HasValue)
        {
            var variant = await context.GetOrCreateVariantAsync(product, item.ProductVariantId.Value);
            if (variant == null) return false;

            if (isReverse)
                await context.ApplyStockChangeAsync(product, variant, qty, MovementType.Return,
                    $"{reasonLabel}{variant.DisplayName}", reference, userId);
            else
            {
                // This is only a log entry: the variant quantity is not changed, so BalanceBefore
                // equals BalanceAfter.
                context.StockMovements.Add(new StockMovement
                {
                    ProductId = product.Id,
                    ProductVariantId = variant.Id,
                    UserId = userId,
                    Type = MovementType.Purchase,
                    Quantity = qty,
                    BalanceBefore = variant.Quantity,
                    BalanceAfter = variant.Quantity,
                    Reason = $"{reasonLabel}{variant.DisplayName} عند إنشاء فاتورة شراء",
                    Reference = reference,
                    Date = DateTime.UtcNow
                });
            }
            // The result is true only when stock was changed through the reverse path.
            return isReverse;
        }

        var oldQty = product.Quantity;
        // A quantity of 2 with a conversion factor of 12 becomes 24 base units; on the reverse
        // path the conversion helper replaces both values.
        var movementQty = qty * item.ConversionFactor;

        if (isReverse)
        {
            (oldQty, movementQty) = await ApplyProductUnitConversionAsync(context, product, item, qty);
        }

        product.UpdatedAt = DateTime.UtcNow;

        context.StockMovements.Add(new StockMovement
        {
            ProductId = product.Id,
            UserId = userId,
            Type = isReverse ? MovementType.Return : MovementType.Purchase,
            Quantity = movementQty,
            BalanceBefore = oldQty,
            BalanceAfter = product.Quantity,
            Reason = isReverse ? reasonLabel : reasonLabel + " عند إنشاء فاتورة شراء",
            Reference = reference,
            Date = DateTime.UtcNow
        });

        return isReverse;
    }

    private async Task<int> GetNextOrderNumberForDayAsync(JalneVikDbContext context)
    {
        var (start, end) = await GetCurrentBaghdadBusinessDayBoundsUtcAsync();

        var maxInDay = await context.Invoices
            .Where(i => i.OrderNumber != null && i.Date >= start && i.Date < end)
            .MaxAsync(i => (int?)i.OrderNumber) ?? 0;

        var maxReserved = await context.OrderNumberReservations
            .Where(r => r.ReservedAt >= start && r.ReservedAt < end)
            .MaxAsync(r => (int?)r.Number) ?? 0;

        // If the invoice maximum is 7 and the reservation maximum is 9, the result is 10; an empty
        // day gives 1.
        return Math.Max(maxInDay, maxReserved) + 1;
    }
}
