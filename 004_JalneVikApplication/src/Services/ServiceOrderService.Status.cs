/*
 * Moves a service order to a different open status inside one database transaction, after a
 * permission check. It loads the order with its lines and materials, validates the target status
 * against the order, then updates the order and records a status history entry. For a
 * stock-deducting status it also adjusts stock, then saves and commits. The audit entry is written
 * only after the commit, and the reloaded order is returned.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Constants;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ServiceOrderService : IServiceOrderService
    {
        /// <summary>
        /// Move an order to another open status. Closing goes through its own
        /// path; an invoiced order keeps the status it has.
        /// </summary>
        public async Task<ServiceOrder> ChangeStatusAsync(
            int id, int statusId, string? notes = null, int? userId = null, string? ip = null)
        {
            // Runs before any context is opened, so the permission check comes ahead of every
            // lookup.
            await PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.ServiceOrderManage);

            using var ctx = await _contextFactory.CreateDbContextAsync();
            using var transaction = await ctx.Database.BeginTransactionAsync();

            var order = await ctx.ServiceOrders
                .Include(o => o.Lines).ThenInclude(l => l.Materials)
                .FirstOrDefaultAsync(o => o.Id == id)
                ?? throw UserErrors.WithText<ArgumentException>(
                    new ArgumentException("Service order not found"), "Service Order Not Found");

            // Soft-deleted statuses are filtered out here, so their id gives the same error as an
            // unknown id.
            var status = await ctx.ServiceOrderStatuses
                .FirstOrDefaultAsync(s => s.Id == statusId && !s.IsDeleted)
                ?? throw UserErrors.WithText<ArgumentException>(
                    new ArgumentException("Invalid status selected"), "Invalid Status");

            // Already there: nothing to change.
            if (order.StatusId == statusId)
                return (await LoadOrderAsync(ctx, o => o.Id == id))!;

            // The same-status return above runs before these checks, so re-selecting an order's
            // current status succeeds even if that status is inactive or closed or the order is
            // invoiced; nothing is saved or committed in that case.
            if (!status.IsActive)
                throw UserErrors.WithText<ArgumentException>(
                    new ArgumentException("Status '" + status.Name + "' is not active"),
                    "Status {0} Is Inactive", status.Name);

            if (status.IsClosed)
                throw UserErrors.WithText<ArgumentException>(
                    new ArgumentException("Use the close action to move an order to a closed status"),
                    "Cannot Set Closed Status");

            if (order.InvoiceId != null)
                throw UserErrors.WithText<ArgumentException>(
                    new ArgumentException("Cannot change the status of an order that has been invoiced"),
                    "Cannot Change Invoiced Order");

            order.StatusId = statusId;
            order.UpdatedAt = DateTime.UtcNow;
            // The target status is known to be open at this point, so any earlier close time is
            // cleared.
            order.ClosedAt = null;
            AddStatusHistory(ctx, order, status, notes, userId, ip);

            // Parts leave the shelf once, the first time a stock-taking status is reached.
            if (status.DeductsStock && order.StockDeductedAt == null)
                await UpdateStockAsync(ctx, order, userId, false);

            await ctx.SaveChangesAsync();
            await transaction.CommitAsync();

            // Logged only after the commit, so a failed save or commit leaves no audit entry.
            await _audit.LogAsync(AuditActionType.EditOrder, nameof(ServiceOrder),
                order.Id.ToString(), $"Service order {order.OrderNumber} moved to {status.Name}");

            // Reloaded through the same context after the commit, so the caller gets the order as
            // saved.
            return (await LoadOrderAsync(ctx, o => o.Id == id))!;
        }
    }
}
