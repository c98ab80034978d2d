/*
 * Soft-deletes service items, order statuses and workers after a permission check, each in its own
 * short-lived context. All three methods follow the same path: load the row only if it is not
 * already deleted, look for references, and either hand a still-referenced row to
 * RunDeleteCatalogAsync with a callback that sets IsDeleted, or set the flag, save and write an
 * audit entry.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Constants;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    public async Task<CatalogDeleteResult> DeleteServiceAsync(int id)
    {
        PermissionGuard.EnsurePermission(authService, localizer, PermissionKeys.ServicesCatalogManage);
        using var db = await dbContextFactory.CreateDbContextAsync();

        // Rows already flagged IsDeleted are not matched, so a repeated call takes the missing
        // branch below.
        var item = await db.ServiceItems.FirstOrDefaultAsync(x => x.Id == id && !x.IsDeleted);
        // A missing or already deleted id reports Deleted with no save and no audit entry.
        if (item is null)
            return CatalogDeleteResult.Deleted;

        // Any order line pointing at this service counts as a use.
        var inUse = await db.ServiceOrderLines.AnyAsync(l => l.ServiceItemId == id);
        if (inUse)
        {
            // On this path this method writes no audit entry itself; the callback only sets the
            // flag.
            return await RunDeleteCatalogAsync(db, AuditEntityType.ServiceItem, id, item.Name, () => item.IsDeleted = true);
        }

        // The row stays in the table; only the flag changes.
        item.IsDeleted = true;
        await db.SaveChangesAsync();

        // The audit entry is written only after the save has returned.
        await auditService.LogAsync(AuditActionType.CatalogItemDeleted, AuditEntityType.ServiceItem, id.ToString(), $"Item {item.Name} removido.");
        return CatalogDeleteResult.Deleted;
    }

    public async Task<CatalogDeleteResult> DeleteOrderStatusAsync(int id)
    {
        PermissionGuard.EnsurePermission(authService, localizer, PermissionKeys.ServicesCatalogManage);
        using var db = await dbContextFactory.CreateDbContextAsync();

        var st = await db.ServiceOrderStatuses.FirstOrDefaultAsync(x => x.Id == id && !x.IsDeleted);
        if (st is null)
            return CatalogDeleteResult.Deleted;

        // A status is in use if a current order or any history entry holds it; || short-circuits,
        // so the history query runs only when no order matches.
        var inUse = await db.ServiceOrders.AnyAsync(o => o.StatusId == id)
            || await db.ServiceOrderHistory.AnyAsync(h => h.StatusId == id);
        if (inUse)
        {
            return await RunDeleteCatalogAsync(db, AuditEntityType.ServiceOrderStatus, id, st.Name, () => st.IsDeleted = true);
        }

        st.IsDeleted = true;
        await db.SaveChangesAsync();

        await auditService.LogAsync(AuditActionType.CatalogItemDeleted, AuditEntityType.ServiceOrderStatus, id.ToString(), $"Estado {st.Name} removido.");
        return CatalogDeleteResult.Deleted;
    }

    public async Task<CatalogDeleteResult> DeleteWorkerAsync(int id)
    {
        PermissionGuard.EnsurePermission(authService, localizer, PermissionKeys.ServicesCatalogManage);
        using var db = await dbContextFactory.CreateDbContextAsync();

        var worker = await db.Workers.FirstOrDefaultAsync(x => x.Id == id && !x.IsDeleted);
        if (worker is null)
            return CatalogDeleteResult.Deleted;

        // Only an order's WorkerId is checked as a use.
        var inUse = await db.ServiceOrders.AnyAsync(o => o.WorkerId == id);
        if (inUse)
        {
            return await RunDeleteCatalogAsync(db, AuditEntityType.Worker, id, worker.Name, () => worker.IsDeleted = true);
        }

        worker.IsDeleted = true;
        await db.SaveChangesAsync();

        await auditService.LogAsync(AuditActionType.CatalogItemDeleted, AuditEntityType.Worker, id.ToString(), $"Técnico {worker.Name} removido.");
        return CatalogDeleteResult.Deleted;
    }
}
