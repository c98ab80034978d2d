/*
 * Saves a service order, either creating it or updating an existing one, inside a single database
 * transaction. Input lines and the adjustment are checked against fixed limits first. New orders
 * then get a number, a starting status and a first history entry. Existing orders must not be
 * closed and must match the caller's EditVersion. After customer, worker and permission checks,
 * totals are recalculated, changes are recorded in history, stock is re-synced when needed, and
 * the saved order is audited and reloaded.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService(
    IDbContextFactory<JalneVikDbContext> dbFactory,
    IAuditService auditService,
    IStockMovementService stockMovementService,
    ICustomerTransactionService customerService,
    IWorkerTransactionService workerService,
    DocumentNumberService numberService) : IServiceOrderService
{
    public async Task<ServiceOrder> SaveAsync(ServiceOrder input, decimal adjustment, int userId, string userName)
    {
        // Runs before any input checks or database context is opened, so a user without save
        // rights gets no validation feedback.
        await PermissionGuard.EnsureAsync(dbFactory, customerService, userId, Permissions.ServiceOrderSave);

        var newLines = input.Lines.ToList();

        // Validate line items
        foreach (var line in newLines)
        {
            if (string.IsNullOrWhiteSpace(line.Name))
                throw UserErrors.WithText(new ArgumentException(R.T.ThánLnHngMcgDchVKhngRng()), Texts.SP_NAME_REQUIRED);
            if (line.Quantity <= 0)
                throw UserErrors.WithText(new ArgumentException($"Hng mc '{line.Name}' phi c s lng ln hn 0."), Texts.SP_QTY_NON_POSITIVE, line.Name);
            if (line.UnitPrice < 0)
                throw UserErrors.WithText(new ArgumentException($"n gi ca hng mc '{line.Name}' khng c m."), Texts.SP_PRICE_NEGATIVE, line.Name);
            // For example, quantity 20,000 at price 6,000 passes both per-field caps but gives
            // 120,000,000, which exceeds the amount cap and is rejected.
            if (line.Quantity > 100_000 || line.UnitPrice > 10_000_000 || Math.Round(line.Quantity * line.UnitPrice, 2) > 100_000_000)
                throw UserErrors.WithText(new ArgumentException($"Hng mc '{line.Name}': s lng hoc n gi vt gii hn.\nS lng <= 100,000, n gi <= 10,000,000, thnh tin <= 100,000,000."), Texts.SP_LINE_AMOUNT_TOO_LARGE, line.Name);
        }

        // Checks the unrounded input adjustment in either direction, so both -1,000,000,001 and
        // +1,000,000,001 fail.
        if (Math.Abs(input.Adjustment) > 1_000_000_000)
            throw UserErrors.WithText(new ArgumentException("iu chnh qu ln.\nMc iu chnh ti a: 1,000,000,000."), Texts.SP_ADJUSTMENT_TOO_LARGE);
        if (newLines.Sum(l => l.Subtotal) > 1_000_000_000)
            throw UserErrors.WithText(new ArgumentException("Tng gi tr n ha qu ln.\nTng n ha ti a: 1,000,000,000."), Texts.SP_TOTAL_TOO_LARGE);

        await using var db = await dbFactory.CreateDbContextAsync();
        // Every later read and write runs in this transaction, so a thrown error before commit
        // leaves nothing saved.
        await using var transaction = await db.Database.BeginTransactionAsync();

        // An Id of 0 marks a new order.
        var isNew = input.Id == 0;
        decimal roundedAdjustment = 0;
        ServiceOrder order;

        if (isNew)
        {
            var orderNumber = await GetNextOrderNumberAsync(db);

            var initialStatusId = input.StatusId;
            if (initialStatusId == 0)
            {
                // Fall back to the first active, non-closed, non-deleted status by SortOrder
                initialStatusId = await db.ServiceOrderStatuses
                    .Where(s => !s.IsDeleted && s.IsActive && !s.IsClosed)
                    .OrderBy(s => s.SortOrder)
                    .ThenBy(s => s.Id)
                    .Select(s => s.Id)
                    .FirstOrDefaultAsync();

                // FirstOrDefaultAsync on an int projection yields 0 when no status qualifies, so 0
                // here means there is no usable status.
                if (initialStatusId == 0)
                    throw UserErrors.WithText(new ArgumentException("Khng c trng thi hp l  to n ha."), Texts.SP_INITIAL_STATUS_MISSING);
            }

            // Re-reads the status even when the caller supplied one, so a missing or deleted id
            // fails here.
            var initialStatus = await db.ServiceOrderStatuses.FirstOrDefaultAsync(s => s.Id == initialStatusId && !s.IsDeleted)
                ?? throw UserErrors.WithText(new ArgumentException("Trng thi khng tn ti."), Texts.SP_STATUS_NOT_FOUND);

            order = new ServiceOrder
            {
                OrderNumber = orderNumber,
                StatusId = initialStatusId,
                CreatedAt = DateTime.UtcNow,
                CreatedByUserId = userId
            };

            // A new order created directly in a closed status is stamped as closed at once.
            if (initialStatus.IsClosed)
                order.ClosedAt = DateTime.UtcNow;

            order.History.Add(new ServiceOrderHistory
            {
                StatusId = initialStatusId,
                StatusName = initialStatus.Name,
                ChangedAt = order.CreatedAt,
                UserId = userId,
                UserName = userName
            });

            db.ServiceOrders.Add(order);
        }
        else
        {
            order = await db.ServiceOrders
                .Include(o => o.Lines).ThenInclude(l => l.Materials)
                .Include(o => o.AssetValues)
                .Include(o => o.Payments)
                .FirstOrDefaultAsync(o => o.Id == input.Id)
                ?? throw UserErrors.WithText(new ArgumentException("n ha khng tn ti."), Texts.SP_NOT_FOUND);

            // Check: is the CURRENT status closed? If so, editing is forbidden
            var currentIsClosed = await db.ServiceOrderStatuses
                .AnyAsync(s => s.Id == order.StatusId && s.IsClosed);
            // Tests the stored status, not the input, so a closed order cannot be edited even to
            // reopen it through this method.
            if (currentIsClosed)
                throw UserErrors.WithText(new ArgumentException("n ha  ng ca ng, khng th chnh sa."), Texts.SP_IS_CLOSED);

            // Optimistic concurrency: a client holding a stale EditVersion gets a conflict. A
            // match increments the version, so the next save from the same stale copy fails.
            if (input.EditVersion != order.EditVersion)
                throw UserErrors.WithText(new ArgumentException("d liu  b thay i bi ngi dng khc. Vui lng ti li trang."), Texts.SP_CONFLICT);
            order.EditVersion++;
            order.UpdatedAt = DateTime.UtcNow;
        }

        // A null CustomerId or WorkerId skips its check. Only the worker check excludes
        // soft-deleted rows.
        if (input.CustomerId is int customerId && !await db.Customers.AnyAsync(c => c.Id == customerId))
            throw UserErrors.WithText(new ArgumentException("Khch hng khng tn ti trn h thng."), Texts.SP_CUSTOMER_NOT_FOUND);

        if (input.WorkerId is int workerId && !await db.Workers.AnyAsync(w => w.Id == workerId && !w.IsDeleted))
            throw UserErrors.WithText(new ArgumentException("C cng, nhn vin khng tn ti hoc  b xa."), Texts.SP_WORKER_INACTIVE);

        // Update editable fields
        order.CustomerId = input.CustomerId;
        order.WorkerId = input.WorkerId;
        // Whitespace-only notes are stored as null, and other notes are trimmed.
        order.Notes = string.IsNullOrWhiteSpace(input.Notes) ? null : input.Notes.Trim();

        // When this returns true, the user also needs the price-edit permission.
        if (await ValidateLinesAreReferencedsAsync(db, order, newLines))
        {
            await EnsurePriceEditAllowedAsync(userId);
        }

        roundedAdjustment = Math.Round(input.Adjustment, 2);
        // For example, with a stored adjustment of -50, an input of -80 needs the discount
        // permission. An input of -30 needs no extra permission, because it is neither below -50
        // nor above 0.
        if (roundedAdjustment < Math.Min(order.Adjustment, 0))
        {
            await EnsureDiscountAllowedAsync(userId);
        }
        // With a stored adjustment of 20, an input of 30 needs the price-edit permission, while 10
        // does not.
        if (roundedAdjustment > Math.Max(order.Adjustment, 0))
        {
            await EnsurePriceEditAllowedAsync(userId);
        }

        await RecalculateTotalsAsync(db, order, input);

        // Snapshot of the order's lines at this point, used later for change description. New
        // orders start with an empty snapshot.
        var updatedLines = isNew ? new List<(int id, string name, decimal qty, decimal price)>() : order.Lines.Select(l => (l.Id, l.Name, l.Quantity, l.UnitPrice)).ToList();

        // Capture current values before the new lines are applied
        var oldTotal = order.Total;
        var oldAdjustment = order.Adjustment;
        var oldSubtotal = order.Lines.Sum(l => l.Subtotal);

        await CheckAndBlockRevenueReductionAsync(db, order, newLines, roundedAdjustment);

        if (!isNew)
        {
            var changes = DescribeChanges(updatedLines, order, db, oldTotal, adjustment, oldAdjustment, oldSubtotal);
            if (changes is not null)
            {
                var currentStatus = await db.ServiceOrderStatuses.FirstAsync(s => s.Id == order.StatusId);
                AddChangeHistory(db, order, currentStatus, changes, userId, userName);
            }

            // Stock movements are recomputed only for orders whose stock was already deducted.
            if (order.StockDeductedAt is not null)
            {
                await RecalculateStockMovementAsync(db, order, userId, byAutoOnly: false);
            }
        }

        // Save first so Id and History are committed
        await db.SaveChangesAsync();
        // The audit entry is written after commit, so the order stays saved even if logging fails.
        await transaction.CommitAsync();
        await auditService.LogAsync(
            isNew ? AuditActionType.NewServiceOrder : AuditActionType.UpdateServiceOrder,
            R.T.nDchV(), order.Id.ToString(), $"Lu n ha N {order.OrderNumber}");

        // Reload to return fresh data
        return await LoadOrderAsync(db, o => o.Id == order.Id);
    }
}
