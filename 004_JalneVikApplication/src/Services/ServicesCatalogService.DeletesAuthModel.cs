/*
 * Removes order statuses, workers and service items by flagging them deleted instead of removing
 * rows. Each method checks the permission, opens its own context from the factory and disposes it
 * on return, then loads the entry only if it is not already flagged. Entries still referenced by
 * orders, history or order lines are passed, with a callback that sets the flag, to
 * RunDeleteCatalogAsync on the same context. Unreferenced entries are flagged, saved and then
 * audited, in that order.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Common;
using JalneVik.Application.DTOs.Auth;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.Extensions.DependencyInjection;
using Localization;
using Validation;

namespace JalneVik.Application.Services;

/// <summary>
/// Catalog CRUD for <see cref="ServiceOrderStatus"/>, <see cref="Worker"/>, and <see cref="ServiceItem"/> (soft-delete).
/// </summary>
public partial class ServicesCatalogService : JalneVik.Application.Interfaces.IServicesCatalogService
{
    public async Task<CatalogDeleteResult> DeleteServiceStatusAsync(int id)
    {
        PermissionGuard.RequirePermission(authService, Messages.oU());

        using var db = await dbContextFactory.CreateDbContextAsync();

        // The IsDeleted filter makes an already-deleted id look missing, so the call can be
        // repeated.
        var entity = await db.ServiceOrderStatuses.FirstOrDefaultAsync(x =>
            x.Id == id && !x.IsDeleted);
        // A missing or already-deleted id still reports Deleted, and nothing is saved or audited.
        if (entity is null)
            return CatalogDeleteResult.Deleted;

        var hasOrders = await db.ServiceOrders.AnyAsync(o => o.StatusId == id);
        // The history query runs only when no order matches. For example, status 7 with no orders
        // and one history row gives hasOrders false and hasHistory true, so it takes the shared
        // path.
        var hasHistory = hasOrders
            ? true
            : await db.ServiceOrderHistory.AnyAsync(h => h.StatusId == (int?)id);

        if (hasOrders || hasHistory)
        {
            // The callback sets the flag on the entity this context tracks, so any save
            // RunDeleteCatalogAsync makes on db persists it.
            return await RunDeleteCatalogAsync(
                db,
                Messages.ov(),
                entity.Id,
                entity.Name,
                () => entity.IsDeleted = true);
        }

        entity.IsDeleted = true;
        // The save comes before the audit call, so the log never records a deletion whose save
        // threw.
        await db.SaveChangesAsync();
        await auditService.LogAsync(
            AuditActionType.CatalogItemDeleted,
            Messages.ov(),
            entity.Id.ToString(),
            $"Deleted service status {entity.Name}.");
        return CatalogDeleteResult.Deleted;
    }

    public async Task<CatalogDeleteResult> DeleteWorkerAsync(int id)
    {
        PermissionGuard.RequirePermission(authService, Messages.oU());

        using var db = await dbContextFactory.CreateDbContextAsync();

        var entity = await db.Workers.FirstOrDefaultAsync(x => x.Id == id && !x.IsDeleted);
        if (entity is null)
            return CatalogDeleteResult.Deleted;

        // Workers are checked against the orders' and history's WorkerId. The audit entity name is
        // nameof(Worker), the literal "Worker", where the other two methods use a Messages value.
        var hasOrders = await db.ServiceOrders.AnyAsync(o => o.WorkerId == (int?)id);
        var hasHistory = hasOrders
            ? true
            : await db.ServiceOrderHistory.AnyAsync(h => h.WorkerId == (int?)id);

        if (hasOrders || hasHistory)
        {
            return await RunDeleteCatalogAsync(
                db,
                nameof(Worker),
                entity.Id,
                entity.Name,
                () => entity.IsDeleted = true);
        }

        entity.IsDeleted = true;
        await db.SaveChangesAsync();
        await auditService.LogAsync(
            AuditActionType.CatalogItemDeleted,
            nameof(Worker),
            entity.Id.ToString(),
            $"Deleted worker {entity.Name}.");
        return CatalogDeleteResult.Deleted;
    }

    public async Task<CatalogDeleteResult> DeleteServiceItemAsync(int id)
    {
        PermissionGuard.RequirePermission(authService, Messages.oU());

        using var db = await dbContextFactory.CreateDbContextAsync();

        var entity = await db.ServiceItems.FirstOrDefaultAsync(x =>
            x.Id == id && !x.IsDeleted);
        if (entity is null)
            return CatalogDeleteResult.Deleted;

        // Only order lines count as references for service items; order history is not queried.
        var hasLines = await db.ServiceOrderLines.AnyAsync(l => l.ServiceItemId == (int?)id);
        if (hasLines)
        {
            return await RunDeleteCatalogAsync(
                db,
                Messages.ow(),
                entity.Id,
                entity.Name,
                () => entity.IsDeleted = true);
        }

        entity.IsDeleted = true;
        await db.SaveChangesAsync();
        await auditService.LogAsync(
            AuditActionType.CatalogItemDeleted,
            Messages.ow(),
            entity.Id.ToString(),
            $"Deleted service item {entity.Name}.");
        return CatalogDeleteResult.Deleted;
    }
}
