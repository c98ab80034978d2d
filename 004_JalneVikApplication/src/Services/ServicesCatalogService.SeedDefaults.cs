/*
 * Seeds default service-order statuses once and removes workers from the catalog. Seeding checks a
 * stored flag, inserts five statuses only when the table is empty, saves, and only then sets the
 * flag, so a failed save leaves it unset and seeding runs again. Removing a worker checks a
 * permission first, then either disables the worker, when orders or order lines reference it, or
 * soft-deletes it; each outcome is saved before it is audited.
 */
using JalneVik.Application.Interfaces;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Localization;
using Validation;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Application.Services
{
    // Catalogs for Services module: asset types, statuses, workers.
    public partial class ServicesCatalogService : IServicesCatalogService
    {
        // ── Seed ────────────────────────────────────────────────────────────────

        public async Task SeedDefaultsAsync()
        {
            var alreadySeeded = await settingsService.GetSettingAsync(Messages.oZ(), false);
            if (alreadySeeded) return;

            using var db = await dbContextFactory.CreateDbContextAsync();

            // An existing status table is left untouched, yet the flag is still set below.
            if (!await db.ServiceOrderStatuses.AnyAsync())
            {
                var defaults = new[]
                {
                    ("Pendiente",          "#F59E0B", false, false),
                    ("En Progreso",        "#2563EB", false, false),
                    ("Bloqueada",          "#EF4444", false, true),
                    ("Completada",         "#059669", true,  false),
                    ("Cancelada",          "#6B7280", true,  false),
                };
                // Pre-increment numbers SortOrder from 1, so the first entry gets 1 and the fifth
                // gets 5.
                int sort = 0;
                foreach (var (name, color, isClosed, deductsStock) in defaults)
                {
                    db.ServiceOrderStatuses.Add(new ServiceOrderStatus
                    {
                        Name = Localize(name), Color = color, IsClosed = isClosed,
                        DeductsStock = deductsStock, SortOrder = ++sort
                    });
                }
            }
            await db.SaveChangesAsync();

            await settingsService.SetSettingAsync(Messages.oZ(), true);
        }

        // Shared disable path for catalogs that are still in use:
        // disable the catalog row, save it and audit the change.
        private async Task<CatalogDeleteResult> RunDeleteCatalogAsync(
            JalneVikDbContext db, string actorName, int workerId, string name, Action action)
        {
            // The action must change an entity tracked by this same db, or SaveChangesAsync
            // persists nothing.
            action();
            await db.SaveChangesAsync();
            await auditService.LogAsync(AuditActionType.AssetTypeDisabled, actorName, workerId.ToString(), $"Nombre: {name} (en uso, deshabilitado)");

            return CatalogDeleteResult.Disabled;
        }

        // ── Workers ─────────────────────────────────────────────────────────────

        // Soft delete when the worker has no order history; otherwise it is only disabled.
        public async Task<CatalogDeleteResult> DeleteWorkerAsync(int id)
        {
            PermissionGuard.RequirePermission(authService, Messages.oU());
            using var db = await dbContextFactory.CreateDbContextAsync();

            var worker = await db.Workers.FirstOrDefaultAsync(w => w.Id == id && !w.IsDeleted);
            // A missing or already deleted worker reports Deleted, so repeated calls give the same
            // result.
            if (worker == null) return CatalogDeleteResult.Deleted;

            // The short-circuit skips the order-line query when an order already references the
            // worker.
            var hasHistory = await db.ServiceOrders.AnyAsync(o => o.WorkerId == id)
                || await db.ServiceOrderLines.AnyAsync(l => l.WorkerId == id);

            if (hasHistory)
                return await RunDeleteCatalogAsync(db, Messages.ox(), id, worker.Name, () => worker.IsActive = false);

            // The row stays in the table; only queries that filter on IsDeleted, like the lookup
            // above, skip it.
            worker.IsDeleted = true;
            await db.SaveChangesAsync();
            await auditService.LogAsync(AuditActionType.WorkerDeleted, Messages.ox(), id.ToString(), $"Nombre: {worker.Name}{Messages.hG()}");
            return CatalogDeleteResult.Deleted;
        }
    }
}
