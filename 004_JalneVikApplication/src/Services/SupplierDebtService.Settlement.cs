using Microsoft.EntityFrameworkCore;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class SupplierDebtService
{
    /// <summary>
    /// Of each payment of the supplier, what its allocations settled: the order numbers, and the
    /// manual debts by their reason, in the order they were settled.
    /// </summary>
    private static Task<Dictionary<int, string>> SettledByReferenceAsync(JalneVikDbContext context, int supplierId)
        => DebtService.SettledByPaymentAsync(context.SupplierPaymentAllocations
            .AsNoTracking()
            .Where(a => a.SupplierId == supplierId && a.SupplierPaymentId != null)
            .OrderBy(a => a.Id)
            .Select(a => new DebtService.SettledRow(a.SupplierPaymentId!.Value,
                context.PurchaseOrders.Where(o => o.Id == a.PurchaseOrderId).Select(o => o.OrderNumber).FirstOrDefault()
                ?? context.SupplierDebtAdjustments.Where(d => d.Id == a.DebtAdjustmentId).Select(d => d.Reason).FirstOrDefault())));
}
