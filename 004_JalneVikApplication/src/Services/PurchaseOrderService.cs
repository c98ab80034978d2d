/*
 * Creates a purchase order by picking an unused order number when none is given, forcing pending
 * status and a UTC order date, saving its items, inserting it, posting a zero-amount adjustment
 * and writing an audit entry. Each method opens its own context from the factory, and that context
 * is disposed when the method returns. Cancelling loads the order, rejects any status other than
 * pending, appends a timestamped note naming the current user, saves, and then audits. A stopwatch
 * writes the elapsed milliseconds of each creation phase to the console.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Data;
using Localization;

namespace JalneVik.Application.Services;

/// <summary>
/// Manages purchase order creation and cancellation.
/// </summary>
public partial class PurchaseOrderService : IPurchaseOrderService
{
    public async Task<PurchaseOrder> CreatePurchaseOrderAsync(PurchaseOrder po)
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();

        using var context = await contextFactory.CreateDbContextAsync();

        // Generar correlativo: PO-YYYYMM-XXXX (sobre todos los registros para evitar colisiones con soft-deleted)
        if (string.IsNullOrEmpty(po.OrderNumber))
        {
            // The suffix is the first four characters of a new GUID in upper case, so four hex
            // digits (for example "3f9a…" gives "3F9A"). That allows 65,536 suffixes per month.
            po.OrderNumber = $"{Messages.PO_PREFIX}{DateTime.Now:yyyyMM}{Messages.PO_DASH}{Guid.NewGuid().ToString().Substring(0, 4).ToUpper()}";
            // Each retry draws a fresh GUID until no stored order has the candidate number.
            while (await context.PurchaseOrders.IgnoreQueryFilters().AnyAsync(p => p.OrderNumber == po.OrderNumber))
            {
                po.OrderNumber = $"{Messages.PO_PREFIX}{DateTime.Now:yyyyMM}{Messages.PO_DASH}{Guid.NewGuid().ToString().Substring(0, 4).ToUpper()}";
            }
        }

        po.Status = PurchaseOrderStatus.Pending;
        po.OrderDate = DateTime.UtcNow;

        await SaveItemsAsync(context, po.Items);

        context.PurchaseOrders.Add(po);
        // po.Id is read only after this save, so the adjustment and the audit entry always refer
        // to a stored order.
        await context.SaveChangesAsync();

        Console.WriteLine($"{Messages.PERF_CREATE_DONE}{sw.ElapsedMilliseconds}{Messages.PERF_MS}");
        // The restart makes each printed figure cover only its own phase.
        sw.Restart();

        await PostOrderAdjustmentAsync(po.Id, localizer.Get(Messages.AUDIT_PO_CREATED, Messages.AUDIT_FALLBACK), 0m);

        Console.WriteLine($"{Messages.PERF_ADJUSTMENT_DONE}{sw.ElapsedMilliseconds}{Messages.PERF_MS}");
        sw.Restart();

        await auditService.LogAsync(AuditActionType.PurchaseOrderCreated, Messages.ES_PURCHASE_ORDER,
            po.Id.ToString(),
            localizer.Get(Messages.AUDIT_PO_CREATED, Messages.AUDIT_FALLBACK),
            null,
            JsonSerializer.Serialize(new { po.OrderNumber, Supplier = po.SupplierId.ToString(), po.Total, Date = po.OrderDate, ItemsCount = po.Items?.Count ?? 0 }));

        Console.WriteLine($"{Messages.PERF_AUDIT_DONE}{sw.ElapsedMilliseconds}{Messages.PERF_MS}");
        sw.Stop();

        return po;
    }

    public async Task CancelPurchaseOrderAsync(int purchaseOrderId)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        var po = await context.PurchaseOrders.FirstOrDefaultAsync(p => p.Id == purchaseOrderId);

        // An unknown id returns without any change or audit entry.
        if (po != null)
        {
            if (po.Status != PurchaseOrderStatus.Pending)
                throw new InvalidOperationException(localizer.Get(Messages.ERR_PO_CANCEL_PENDING));

            po.Status = PurchaseOrderStatus.Cancelled;
            // Appending a note to null Notes works like appending to an empty string.
            po.Notes += $"{Messages.PO_NOTE_CANCELLED}{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss}" +
                      $" por {authService.CurrentUser?.FullName ?? Messages.AUDIT_UNKNOWN}{Messages.PO_NOTE_CANCELLED_SUFFIX}";
            await context.SaveChangesAsync();

            await auditService.LogAsync(AuditActionType.PurchaseOrderCancelled, Messages.ES_PURCHASE_ORDER, po.Id.ToString(), localizer.Get(Messages.AUDIT_PO_CANCELLED, Messages.AUDIT_FALLBACK),
                JsonSerializer.Serialize(new
                {
                    po.Id,
                    po.OrderNumber,
                    po.SupplierId,
                    po.Total,
                    Status = po.Status.ToString(),
                    DeletedAt = DateTime.UtcNow
                }));
        }
    }
}
