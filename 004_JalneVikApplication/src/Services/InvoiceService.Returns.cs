using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.DTOs;

namespace JalneVik.Application.Services;

// Members of the newer IInvoiceService (order numbers, return, exchange), lifted from
// InvoiceService.16 onto the entities and services this copy (.17) uses.
public partial class InvoiceService
{
    private async Task<int> GetNextOrderNumberAsync(JalneVikDbContext v)
    {
        var start = DateTime.UtcNow.Date;
        var end = start.AddDays(1);
        // Counts every invoice in the day, voided and soft-deleted ones included, so a
        // deletion never frees a number: 7 invoices today give 8. Nothing is stored by this call.
        return await v.Invoices.CountAsync(i => i.Date >= start && i.Date < end) + 1;
    }

    public async Task<int> ReserveOrderNumberAsync()
    {
        await using var v = await _contextFactory.CreateDbContextAsync();
        return await GetNextOrderNumberAsync(v);
    }

    // Unit price after the invoice-level discount (extra charges excluded),
    // rounded to cents.
    private static decimal DiscountedUnitPrice(Invoice inv, InvoiceItem item)
    {
        var discountRatio = 1m;
        if (inv.SubTotal > 0)
        {
            // Extra charges are taken out before comparing with SubTotal, and the ratio is clamped
            // to 0..1. A SubTotal of 200 and a Total of 190 with 10 in charges give 0.9, so 12.50
            // becomes 11.25. A SubTotal of 0 keeps the ratio at 1.
            discountRatio = Math.Clamp((inv.Total - inv.ExtraChargeAmount) / inv.SubTotal, 0, 1);
        }
        return Math.Round(item.UnitPrice * discountRatio, 2);
    }

    private static async Task<(InvoiceItem orig, Invoice inv, decimal returnable)> LoadReturnSourceAsync(JalneVikDbContext v, int invoiceItemId)
    {
        var orig = await v.InvoiceItems.FirstOrDefaultAsync(i => i.Id == invoiceItemId)
            ?? throw new ArgumentException("Invoice item not found");
        var inv = await v.Invoices.FirstOrDefaultAsync(i => i.Id == orig.InvoiceId)
            ?? throw new ArgumentException("Invoice not found");
        var returned = await v.InvoiceReturns.Where(r => r.InvoiceItemId == invoiceItemId)
            .SumAsync(r => (decimal?)r.Quantity) ?? 0;
        return (orig, inv, orig.Quantity - returned);
    }

    public async Task<ReturnableInfo?> GetReturnableInfoAsync(int invoiceItemId)
    {
        await using var v = await _contextFactory.CreateDbContextAsync();
        var (orig, inv, returnable) = await LoadReturnSourceAsync(v, invoiceItemId);
        return new ReturnableInfo
        {
            InvoiceItemId = orig.Id,
            ReturnableQuantity = returnable,
            UnitPrice = DiscountedUnitPrice(inv, orig),
        };
    }

    public async Task<ReturnItemResult> ReturnItemAsync(
        int invoiceItemId, decimal quantity, bool restock, string reason, int? cashDrawerSessionId)
    {
        await using var v = await _contextFactory.CreateDbContextAsync();
        var (orig, inv, maxReturnable) = await LoadReturnSourceAsync(v, invoiceItemId);
        var absQty = Math.Abs(quantity);
        if (absQty > maxReturnable)
            return new ReturnItemResult { Success = false, ErrorMessage = $"{absQty}/{maxReturnable}" };

        var userId = _authService.CurrentUser?.Id ?? inv.UserId;
        var refundAmount = Math.Round(DiscountedUnitPrice(inv, orig) * absQty, 2);
        var ret = new InvoiceReturn
        {
            InvoiceId = inv.Id,
            InvoiceItemId = orig.Id,
            Quantity = absQty,
            Amount = refundAmount,
            ProfitEffect = refundAmount - orig.CostPrice * absQty,
            Reason = reason,
            UserId = userId,
            Restocked = restock,
        };
        v.InvoiceReturns.Add(ret);
        inv.ReturnedAmount += refundAmount;

        var product = orig.ProductId.HasValue ? await v.Products.FindAsync(orig.ProductId.Value) : null;
        if (restock && product != null)
        {
            var oldBalance = product.Quantity;
            var quantityInBaseUnits = absQty * orig.ConversionFactor;
            product.Quantity += quantityInBaseUnits;
            v.StockMovements.Add(new StockMovement
            {
                ProductId = product.Id,
                ProductVariantId = orig.ProductVariantId,
                Type = MovementType.Return,
                Quantity = quantityInBaseUnits,
                BalanceBefore = oldBalance,
                BalanceAfter = product.Quantity,
                Reason = reason,
                UserId = userId,
                Reference = inv.InvoiceNumber
            });
        }

        if (refundAmount > 0 && cashDrawerSessionId.HasValue && inv.PaymentType == PaymentType.Cash)
        {
            v.CashDrawerTransactions.Add(new CashDrawerTransaction
            {
                CashDrawerSessionId = cashDrawerSessionId.Value,
                Amount = -refundAmount,
                Type = CashDrawerTransactionType.Return,
                Reason = reason,
                UserId = userId.ToString(),
                UserName = _authService.CurrentUser?.FullName ?? "Unknown",
                InvoiceId = inv.Id,
                InvoiceReturn = ret
            });
        }

        await v.SaveChangesAsync();
        return new ReturnItemResult
        {
            Success = true,
            RefundAmount = refundAmount,
            InvoiceId = inv.Id,
            StockRestocked = restock && product != null,
        };
    }

    public async Task<ExchangeItemResult> ExchangeItemAsync(
        int invoiceItemId, int newVariantId, decimal quantity, int? cashDrawerSessionId)
    {
        // Step 1: Return
        var returnResult = await ReturnItemAsync(invoiceItemId, quantity, true, $"Exchange #{invoiceItemId}", cashDrawerSessionId);
        if (!returnResult.Success)
            return new ExchangeItemResult { OriginalItemReturned = returnResult };

        // Step 2: the new variant leaves stock
        await using var v = await _contextFactory.CreateDbContextAsync();
        var variant = await v.ProductVariants.Include(pv => pv.Product).FirstOrDefaultAsync(pv => pv.Id == newVariantId)
            ?? throw new ArgumentException("Variant not found");
        var ret = await v.InvoiceReturns.Where(r => r.InvoiceItemId == invoiceItemId).OrderByDescending(r => r.Id).FirstAsync();
        var price = variant.RetailPrice ?? variant.Product.RetailPrice;
        ret.ExchangeVariantId = newVariantId;
        ret.ExchangeAmount = price * quantity;
        variant.Quantity -= quantity;
        variant.Product.Quantity -= quantity;
        await v.SaveChangesAsync();

        return new ExchangeItemResult
        {
            OriginalItemReturned = returnResult,
            InvoiceId = returnResult.InvoiceId,
            NewStockPrice = price,
            NewBaseUnitName = variant.Product.BaseUnitName ?? "",
            NewStockUnitFactor = 1,
            QuantityChange = quantity,
        };
    }
}
