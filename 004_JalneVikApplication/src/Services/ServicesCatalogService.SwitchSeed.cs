/*
 * Seeds default service order statuses once, lists asset types, and retires workers, with each
 * method opening its own context from the factory. The seed routine is gated by a persisted
 * settings flag and inserts five statuses only when the status table is empty. Worker deletion
 * always sets IsDeleted. When orders or order lines still reference the worker, it goes through
 * DisableAsync, which audits an Update and returns Disabled; otherwise it audits a Delete and
 * returns Deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ServicesCatalogService : IServicesCatalogService
    {
        private async Task EnsureSwitchSeedAsync()
        {
            // Once the flag is set, later calls return here without opening a context.
            if (await _settingsService.GetSettingAsync("OrderSwitchSeeded", false)) return;

            using var ctx = await _contextFactory.CreateDbContextAsync();
            var hasAny = await ctx.ServiceOrderStatuses.AnyAsync();
            // Any existing statuses suppress the defaults, but the flag is still set below, so
            // this check isn't repeated.
            if (!hasAny)
            {
                var switches = new (string Nk, string Color, bool IsClosed, bool DeductsStock)[]
                {
                    ("OrderSwitch_Pending", "#f59e0b", false, false),
                    ("OrderSwitch_Processing", "#3b82f6", false, false),
                    ("OrderSwitch_Completed", "#10b981", false, true),
                    ("OrderSwitch_CancelledByAdmin", "#ef4444", true, false),
                    ("OrderSwitch_CancelledByCustomer", "#6b7280", true, false),
                };

                // Pre-increment gives SortOrder 1 through 5 in array order: Pending gets 1 and
                // CancelledByCustomer gets 5.
                int sortOrder = 0;
                foreach (var (nk, color, isClosed, deductsStock) in switches)
                {
                    ctx.ServiceOrderStatuses.Add(new ServiceOrderStatus
                    {
                        Name = _L(nk),
                        Color = color,
                        IsClosed = isClosed,
                        DeductsStock = deductsStock,
                        SortOrder = ++sortOrder
                    });
                }
            }

            await ctx.SaveChangesAsync();

            // The flag is written only after the save completes, so a failed save leaves it unset
            // and the next call retries.
            await _settingsService.SetSettingAsync("OrderSwitchSeeded", true);
        }

        public async Task<List<AssetType>> GetAssetTypesAsync(bool includeDeleted = false)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var query = context.AssetTypes.AsQueryable();
            // Soft-deleted rows are excluded by default; results are ordered by Name either way.
            if (!includeDeleted) query = query.Where(x => !x.IsDeleted);
            return await query.OrderBy(x => x.Name).ToListAsync();
        }

        public async Task<CatalogDeleteResult> DeleteWorkerAsync(int id)
        {
            LogHelper.Info(_logger, "DeleteWorkerAsync");
            using var context = await _contextFactory.CreateDbContextAsync();
            var item = await context.Workers.FirstOrDefaultAsync(x => x.Id == id && !x.IsDeleted);
            // A missing or already deleted worker reports Deleted, so repeated calls give the same
            // result.
            if (item == null) return CatalogDeleteResult.Deleted;

            // With ||, the order-line query runs only when no order references the worker.
            var inUse = await context.ServiceOrders.AnyAsync(o => o.WorkerId == id) ||
                        await context.ServiceOrderLines.AnyAsync(l => l.WorkerId == id);

            if (inUse)
            {
                // The lambda changes the entity tracked by this context, so DisableAsync's save
                // persists it.
                return await DisableAsync(context, "OrderSwitch_TableName", id, item.Name, () => item.IsDeleted = true);
            }

            item.IsDeleted = true;
            await context.SaveChangesAsync();
            await _auditLogService.LogAsync(AuditActionType.Delete, "OrderSwitch_TableName", id.ToString(), $"Audit_DeleteHardSwitch '{item.Name}'");
            return CatalogDeleteResult.Deleted;
        }

        /// <summary>
        /// apply must change entities tracked by the passed context before the save.
        /// </summary>
        private async Task<CatalogDeleteResult> DisableAsync(JalneVikDbContext context, string tableName, int id, string name, Action apply)
        {
            apply();
            await context.SaveChangesAsync();
            await _auditLogService.LogAsync(AuditActionType.Update, tableName, id.ToString(), $"Audit_DisableSwitch '{name}'");
            return CatalogDeleteResult.Disabled;
        }
    }
}
