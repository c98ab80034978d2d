using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Helpers;

/// <summary>
/// Whether a payment has or has not gone through the cash drawer.
/// </summary>
public static class DrawerCash
{
    /// <summary>A payment went through the drawer when it affects the drawer or belongs to an invoice.</summary>
    public static bool CameIn(DebtPayment payment)
        => payment.AffectsCashDrawer || payment.InvoiceId.HasValue;

    /// <summary>
    /// The supplier payments whose money has already left the drawer - either
    /// through a recorded purchase-payment drawer movement, or as a cash payment
    /// that affects the drawer, has no drawer movement and no purchase order.
    /// </summary>
    public static async Task<HashSet<int>> LeftAsync(
        JalneVikDbContext context,
        IReadOnlyCollection<SupplierPayment> payments)
    {
        // With no payments, ids is empty and the result is an empty set.
        var ids = payments.Select(p => p.Id).ToList();
        var fromDrawer = await context.CashDrawerTransactions
            .Where(t => t.SupplierPaymentId != null && ids.Contains(t.SupplierPaymentId.Value))
            .Select(t => new { Id = t.SupplierPaymentId!.Value, t.Type })
            .ToListAsync();

        // Only a purchase-payment drawer movement counts as money that has left the drawer.
        var gone = fromDrawer
            .Where(t => t.Type == CashDrawerTransactionType.PurchasePayment)
            .Select(t => t.Id)
            .ToHashSet();
        // If any drawer movement of any type exists for a payment, that movement decides, and the
        // cash fallback below does not apply.
        var recorded = fromDrawer.Select(t => t.Id).ToHashSet();

        foreach (var payment in payments)
        {
            // Payments tied to a purchase order never use the fallback.
            if (recorded.Contains(payment.Id) || payment.PurchaseOrderId != null)
                continue;

            // This is the fallback for a drawer-affecting cash payment that has no movement
            // recorded.
            if (payment.AffectsCashDrawer && payment.PaymentMethod == PaymentMethod.Cash)
                gone.Add(payment.Id);
        }

        return gone;
    }
}
