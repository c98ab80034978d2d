using System.Linq.Expressions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Exceptions;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using WorkflowEntity = JalneVik.Core.Entities.Workflow;
using JalneVik.Core.Helpers;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Management read/write of service orders: filtered paginated list with a lean DTO,
/// full detail and domain-oriented operations (track lines, validate delivery,
/// close, rework). The order number is the sequential year+day number
/// (<see cref="ServiceOrderHelper.FormatOrderNumber"/>).
/// </summary>
public partial class ServiceOrderService : IServiceOrderService
{
    private readonly IDbContextFactory<JalneVikDbContext> _dbFactory;
    private readonly ISettingsService _settings;

    public ServiceOrderService(IDbContextFactory<JalneVikDbContext> dbFactory, ISettingsService settings)
    {
        _dbFactory = dbFactory;
        _settings = settings;
    }

    public async Task<List<ServiceOrderListItemDto>> GetListAsync(ServiceOrderFilterDto filter)
    {
        // Each call gets its own context from the factory, which is disposed at the end of the
        // call.
        await using var db = await _dbFactory.CreateDbContextAsync();

        var query = db.ServiceOrders.AsNoTracking().AsQueryable();

        if (filter.StatusId is int status)
            query = query.Where(o => o.StatusId == status);

        if (filter.WorkerId is int workerId)
            query = query.Where(o => o.WorkerId == workerId
                || o.Lines.Any(l => l.WorkerId == workerId));

        if (filter.PendingOnly)
            query = query.Where(o => !db.ServiceOrderStatuses.Any(s => s.Id == o.StatusId && s.IsClosed));

        var search = filter.Search?.Trim();
        if (!string.IsNullOrEmpty(search))
        {
            var term = $"%{search}%";
            // With a "#" followed only by digits it is an order number: match
            // only against the sequential number, without searching by text.
            var withHash = search.StartsWith('#');
            var digits = search.TrimStart('#');
            var looksLikeNumber = digits.Length > 0 && digits.All(char.IsAsciiDigit);
            // This pattern is only used when looksLikeNumber holds, so it holds digits only and no
            // LIKE wildcards.
            var numericSearch = $"%{digits}%";
            // A sequence from 1 to 999 is also read as one of today's order numbers, going by the
            // local date: "42" becomes OrderNumberBase(today) + 42. Any other input gives -1 here.
            var orderNumber = long.TryParse(digits, out var seq) && seq is > 0 and <= 999
                ? OrderNumberBase(DateTime.Now) + seq
                : -1L;

            if (withHash && looksLikeNumber)
            {
                // With "#", customer, value and line text are never searched.
                query = query.Where(o =>
                    EF.Functions.Like(o.OrderNumber.ToString(), numericSearch)
                    || o.OrderNumber == orderNumber);
            }
            else
            {
                query = query.Where(o =>
                    // Partial match of the number (for example "42" within "0125342").
                    (looksLikeNumber
                        && (EF.Functions.Like(o.OrderNumber.ToString(), numericSearch)
                            || o.OrderNumber == orderNumber))
                    || (o.CustomerId != null
                        && db.Customers.Any(c => c.Id == o.CustomerId
                            && (EF.Functions.Like(c.Name, term)
                                || (c.Phone != null && EF.Functions.Like(c.Phone, term)))))
                    || o.AssetValues.Any(v => EF.Functions.Like(v.Value, term))
                    || o.Lines.Any(l => EF.Functions.Like(l.Name, term)));
            }
        }

        var rows = await query
            .OrderByDescending(o => o.OrderNumber)
            .Take(Math.Clamp(filter.Take, 1, 1000))
            .Select(o => new
            {
                o.Id,
                o.OrderNumber,
                o.CustomerId,
                o.AssetTypeName,
                o.StatusId,
                o.WorkerId,
                o.Total,
                o.CreatedAt,
                IsRework = o.ReworkOfOrderId != null,
                LastChange = o.History.Max(h => (DateTime?)h.ChangedAt),
                Values = o.AssetValues
                    .OrderBy(v => v.SortOrder)
                    .Select(v => v.Value)
                    .ToList()
            })
            .ToListAsync();

        // Only the customers on this page are loaded, in a second query.
        var clientIds = rows.Where(r => r.CustomerId != null)
            .Select(r => r.CustomerId!.Value)
            .Distinct()
            .ToList();
        var clients = await db.Customers.AsNoTracking()
            .Where(c => clientIds.Contains(c.Id))
            .ToDictionaryAsync(c => c.Id, c => new { c.Name, c.Phone });

        var statuses = await db.ServiceOrderStatuses.AsNoTracking()
            .ToDictionaryAsync(s => s.Id);

        var workerNames = await db.Workers.AsNoTracking()
            .ToDictionaryAsync(w => w.Id, w => w.DisplayName);

        // Never below 1 day. The setting defaults to 3.
        var staleDays = Math.Max(1, await _settings.GetSettingAsync(SettingKeys.StaleOrderDays, 3));
        var now = DateTime.UtcNow;

        return rows.Select(r =>
        {
            // Orders without a customer look up -1, so client stays null.
            clients.TryGetValue(r.CustomerId ?? -1, out var client);
            statuses.TryGetValue(r.StatusId, out var status);
            // Orders with no history age from their creation.
            var refDate = r.LastChange ?? r.CreatedAt;
            return new ServiceOrderListItemDto(
                r.Id,
                ServiceOrderHelper.FormatOrderNumber(r.OrderNumber),
                client?.Name,
                client?.Phone,
                r.AssetTypeName,
                status?.Name ?? "",
                status?.Color ?? "gray",
                r.Values,
                r.WorkerId is int wid && workerNames.TryGetValue(wid, out var wname) ? wname : null,
                r.Total,
                r.IsRework,
                r.CreatedAt,
                (now - DateTime.SpecifyKind(refDate, DateTimeKind.Utc)).TotalDays >= staleDays);
        }).ToList();
    }

    public async Task<ServiceOrderDetailDto?> GetDetailAsync(int id)
    {
        await using var db = await _dbFactory.CreateDbContextAsync();

        var order = await db.ServiceOrders.AsNoTracking()
            .Where(o => o.Id == id)
            // Values of the snapshot (may be empty on orders without type/values).
            .Select(o => new
            {
                o,
                Value1 = o.AssetValues.OrderBy(v => v.SortOrder).Select(v => v.Value).FirstOrDefault(),
                Value2 = o.AssetValues.OrderBy(v => v.SortOrder).Skip(1).Select(v => v.Value).FirstOrDefault(),
                Value3 = o.AssetValues.OrderBy(v => v.SortOrder).Skip(2).Select(v => v.Value).FirstOrDefault()
            })
            .FirstOrDefaultAsync();
        if (order == null)
            return null;

        var client = order.o.CustomerId is int cid
            ? await db.Customers.AsNoTracking()
                .Where(c => c.Id == cid)
                .Select(c => new { c.Name, c.Phone })
                .FirstOrDefaultAsync()
            : null;

        var status = await db.ServiceOrderStatuses.AsNoTracking()
            .Where(s => s.Id == order.o.StatusId)
            .Select(s => s.Name)
            .FirstOrDefaultAsync();

        var lines = await db.ServiceOrderLines.AsNoTracking()
            .Where(l => l.ServiceOrderId == id)
            .OrderBy(l => l.SortOrder)
            .Select(l => new ServiceOrderLineDto(l.Id, l.Kind, l.Name, l.Quantity, l.UnitPrice, l.Subtotal))
            .ToListAsync();

        var workflow = order.o.WorkflowId is int wfId
            ? await db.Workflows.AsNoTracking()
                .Where(w => w.Id == wfId)
                .Select(w => new { w.Name, w.Prefix })
                .FirstOrDefaultAsync()
            : null;

        var incomeCategory = order.o.CategoryId is int catId
            ? await db.Categories.AsNoTracking()
                .Where(c => c.Id == catId)
                .Select(c => c.Name)
                .FirstOrDefaultAsync()
            : null;

        var worker = order.o.WorkerId is int wid
            ? await db.Workers.AsNoTracking()
                .Where(w => w.Id == wid)
                .Select(w => new { w.DisplayName, w.Phone })
                .FirstOrDefaultAsync()
            : null;

        // Null when the order has no history.
        var lastUpdate = await db.ServiceOrderHistory.AsNoTracking()
            .Where(h => h.ServiceOrderId == id)
            .Select(h => (DateTime?)h.ChangedAt)
            .MaxAsync();

        var settlement = order.o.DeliveryRecordId is int rid
            ? await db.DeliveryRecords.AsNoTracking()
                .Where(r => r.Id == rid)
                .Select(r => new { r.Notes, r.CreatedAt })
                .FirstOrDefaultAsync()
            : null;

        int totalCount = lines.Count;
        // The settled lines are only counted once a delivery record exists.
        int settledCount = order.o.DeliveryRecordId is null ? 0
            : await db.ServiceOrderLines.AsNoTracking()
                .CountAsync(l => l.ServiceOrderId == id && l.SettlementOnly);

        var report = order.o.ReportId is Guid reportId
            ? await db.OrderReports.AsNoTracking()
                .Where(r => r.Id == reportId)
                .Select(r => new OrderReportSummaryDto(r.Id, r.CreatedAt, r.AmountOwed))
                .FirstOrDefaultAsync()
            : null;

        return new ServiceOrderDetailDto(
            order.o.Id,
            ServiceOrderHelper.FormatOrderNumber(order.o.OrderNumber),
            client?.Name,
            client?.Phone,
            order.o.AssetTypeName,
            order.Value1 ?? "",
            order.Value2 ?? "",
            order.Value3 ?? "",
            order.o.Observation,
            status ?? "",
            lines,
            order.o.Total,
            order.o.CreatedAt,
            workflow?.Name,
            workflow?.Prefix,
            order.o.IncomeSummary,
            incomeCategory,
            worker?.DisplayName,
            worker?.Phone,
            lastUpdate,
            order.o.Estimate,
            order.o.StatusId,
            order.o.DeliveryRecordId,
            settlement?.Notes,
            settlement?.CreatedAt,
            report,
            (order.o.ReviewRequestedAt ?? order.o.ReviewSentAt) is DateTime reviewAt
                ? new OrderReviewDto(
                    reviewAt,
                    order.o.CustomerRating,
                    order.o.CustomerComment,
                    order.o.ReviewRespondedAt,
                    order.o.CustomerRating != null ? OrderReviewState.Completed : OrderReviewState.Pending)
                : null,
            AllLinesSettled: order.o.DeliveryRecordId is not null
                && (totalCount == 0 || settledCount == totalCount),
            IsRework: order.o.ReworkOfOrderId is not null,
            ReworkOrders: await QueryReworkLinksAsync(db, id));
    }

    /// <summary>
    /// Rework orders generated from an original order and the one this order
    /// was reworked from (null when this is the original order).
    /// </summary>
    private static async Task<List<ServiceOrderReworkDto>> QueryReworkLinksAsync(
        JalneVikDbContext db, int serviceOrderId)
    {
        var reworks = await db.ServiceOrders.AsNoTracking()
            .Where(o => o.ReworkOfOrderId == serviceOrderId)
            .OrderBy(o => o.OrderNumber)
            .Select(o => new { o.Id, o.OrderNumber })
            .ToListAsync();

        // The origin goes first, then the reworks in ascending order number.
        var origin = await ServiceOrderReworkHelper.FindOriginAsync(db, serviceOrderId);

        var result = new List<ServiceOrderReworkDto>();
        if (origin is not null)
            result.Add(new ServiceOrderReworkDto(origin.Id, ServiceOrderHelper.FormatOrderNumber(origin.OrderNumber), IsOrigin: true));
        result.AddRange(reworks.Select(r => new ServiceOrderReworkDto(r.Id, ServiceOrderHelper.FormatOrderNumber(r.OrderNumber), IsOrigin: false)));
        return result;
    }

    /// <summary>
    /// Batch parts usage and labor hours per worker over a date range. Parts
    /// come from the snapshot lines (<c>Kind == "part"</c>); labor prefers the
    /// time logs (<see cref="ServiceOrderTimeLog"/>), falling back to the line
    /// durations when no time log exists.
    /// </summary>
    public async Task<List<WorkerUsageDto>> GetWorkerUsageAsync(DateTime from, DateTime to)
    {
        await using var db = await _dbFactory.CreateDbContextAsync();

        var orders = await db.ServiceOrders.AsNoTracking()
            .Where(o => o.DeliveredAt != null && o.DeliveredAt >= from && o.DeliveredAt < to)
            .Select(o => o.Id)
            .ToListAsync();
        // An empty range returns before any line or log query.
        if (orders.Count == 0)
            return [];

        var parts = await db.ServiceOrderLines.AsNoTracking()
            .Where(l => orders.Contains(l.ServiceOrderId)
                && l.Kind == ServiceOrderLine.KindPart
                && l.WorkerId != null)
            .Select(l => new
            {
                l.WorkerId,
                l.Name,
                l.Quantity,
                Total = l.Subtotal
            })
            .ToListAsync();

        // Open time logs, with no EndedAt, are ignored here and in the set below.
        var logs = await db.ServiceOrderTimeLogs.AsNoTracking()
            .Where(t => orders.Contains(t.ServiceOrderId) && t.EndedAt != null)
            .Select(t => new
            {
                t.WorkerId,
                Hours = (long)(t.EndedAt!.Value - t.StartedAt).TotalSeconds / 3600m
            })
            .ToListAsync();

        var orderIdsWithTimeLogs = await db.ServiceOrderTimeLogs.AsNoTracking()
            .Where(t => orders.Contains(t.ServiceOrderId) && t.EndedAt != null)
            .Select(t => t.ServiceOrderId)
            .Distinct()
            .ToListAsync();

        var laborLinesWorkerId = await db.ServiceOrderLines.AsNoTracking()
            .Where(l => orders.Contains(l.ServiceOrderId)
                && l.Kind == ServiceOrderLine.KindLabor
                && l.WorkerId != null)
            .Select(l => new
            {
                l.ServiceOrderId,
                l.WorkerId,
                l.Quantity
            })
            .ToListAsync();

        // Line durations count only for orders with no finished time log, so each order's labor
        // comes from one source only, never from both.
        var fallbackLabor = laborLinesWorkerId
            .Where(l => !orderIdsWithTimeLogs.Contains(l.ServiceOrderId));

        var result = new List<WorkerUsageDto>();
        // Groups are built from part lines, so only workers with at least one part line in the
        // range get an entry. Their hours still include labor from every order.
        foreach (var group in parts.GroupBy(p => p.WorkerId!.Value))
        {
            // Counts the orders assigned to the worker, which can differ from the orders their
            // parts came from.
            var orderCount = await db.ServiceOrders.AsNoTracking()
                .Where(o => orders.Contains(o.Id) && o.WorkerId == group.Key)
                .CountAsync();
            var items = group
                .GroupBy(p => p.Name)
                .Select(g => new UsageLineDto(g.Key, g.Sum(p => p.Quantity), g.Sum(p => p.Total)))
                .OrderByDescending(u => u.Total)
                .ToList();
            // Fallback line quantities are added as hours, next to the time-log hours.
            var hours = logs.Where(l => l.WorkerId == group.Key).Sum(l => l.Hours)
                + fallbackLabor.Where(l => l.WorkerId == group.Key).Sum(l => l.Quantity);

            result.Add(new WorkerUsageDto(group.Key, orderCount, hours, items, group.Sum(p => p.Total)));
        }
        return result;
    }

    /// <summary>
    /// Applies the logged-in worker's edit permissions on top of the [Authorize]
    /// check: a worker without <see cref="Workflow.WorkersCanEdit"/> in their
    /// level may only change the status when assigned to the order (own tasks).
    /// </summary>
    private async Task EnsureWorkerMayEditAsync(int orderId, int? currentWorkerId, CancellationToken ct)
    {
        // Callers without a worker id, such as staff, skip the check entirely.
        if (currentWorkerId is null)
            return;
        await using var db = await _dbFactory.CreateDbContextAsync(ct);
        // A worker assigned to the order may always edit their own task.
        var isAssigned = await db.ServiceOrders.AsNoTracking()
            .AnyAsync(o => o.Id == orderId && o.WorkerId == currentWorkerId, ct);
        if (isAssigned)
            return;
        // The result is false when the order is missing or has no workflow or level, because the
        // inner joins then return no row. That also ends in the exception.
        var canEdit = await (from o in db.ServiceOrders.AsNoTracking()
            join w in db.Workflows.AsNoTracking() on o.WorkflowId equals w.Id
            join l in db.WorkerLevels.AsNoTracking() on o.LevelId equals l.Id
            where o.Id == orderId
            select w.WorkersCanEdit && l.CanAccess)
            .SingleOrDefaultAsync(ct);
        if (!canEdit)
            throw new ValidationException("No tenés permiso para editar esta orden");
    }

    public async Task ChangeStatusAsync(int id, int statusId, bool notifyClient,
        int? currentWorkerId = null, CancellationToken ct = default)
    {
        await using var db = await _dbFactory.CreateDbContextAsync(ct);
        // The order is loaded before the permission check, so an unknown id reports not found
        // rather than a permission error.
        var order = await db.ServiceOrders.SingleOrDefaultAsync(o => o.Id == id, ct)
            ?? throw new KeyNotFoundException($"Orden {id} no encontrada");
        await EnsureWorkerMayEditAsync(id, currentWorkerId, ct);

        var result = await ServiceOrderStatusHelper.ChangeStatusAsync(db, order, statusId,
            null, currentWorkerId, DateTime.UtcNow, notifyClient);
        // Nothing is saved when the helper rejects the change.
        if (!result.Ok)
            throw new ValidationException(result.Error!);
        await db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// The closure option value is used directly as the status id. No worker id is passed, so the
    /// edit check is skipped.
    /// </summary>
    public Task FinalizeOrderAsync(int id, bool notifyClient, CancellationToken ct = default)
        => ChangeStatusAsync(
            id,
            (int)ServiceOrderClosureOption.Finalizado,
            notifyClient,
            ct: ct);

    public async Task<IncomeSettlementDto> GetIncomeSettlementAsync(int id, CancellationToken ct = default)
    {
        await using var db = await _dbFactory.CreateDbContextAsync(ct);
        var order = await db.ServiceOrders.AsNoTracking().SingleOrDefaultAsync(o => o.Id == id, ct)
            ?? throw new KeyNotFoundException($"Orden {id} no encontrada");
        var worker = order.WorkerId is int wid
            ? await db.Workers.AsNoTracking().Where(w => w.Id == wid)
                .Select(w => new { w.DisplayName, w.Phone }).FirstOrDefaultAsync(ct)
            : null;
        var wf = order.WorkflowId is int wfId
            ? await db.Workflows.AsNoTracking().Where(w => w.Id == wfId)
                .Select(w => new { w.ApproveButtonLabel, w.RejectButtonLabel }).FirstOrDefaultAsync(ct)
            : null;
        // Without a workflow, the button labels fall back to the enum names.
        return new IncomeSettlementDto(order.Total,
            wf?.ApproveButtonLabel ?? ServiceOrderClosureOption.Finalizado.ToString(),
            wf?.RejectButtonLabel ?? ServiceOrderClosureOption.NoRepara.ToString(),
            worker?.DisplayName, worker?.Phone);
    }

    private record SettlementLine(string Name, string Kind, decimal Quantity, decimal UnitPrice,
        decimal Subtotal, bool SettlementOnly, int? WorkerId);

    /// <summary>
    /// Non-done lines of an order (same criteria as
    /// <see cref="ServiceOrderStatusHelper"/> progress, via the status).
    /// </summary>
    private static bool IsLineDone(ServiceOrderLine line, ServiceOrderStatus? status)
    {
        if (line.Kind != ServiceOrderLine.KindLabor)
            return true;
        return status?.LegacyLaborState switch
        {
            nameof(ServiceOrderLaborState.Finalized) => true,
            nameof(ServiceOrderLaborState.FinalizedIrreparable) => line.UnitPrice > 0,
            _ => false
        };
    }

    public async Task<DeliveryRecordDto> RecordPaymentAsync(RecordPaymentDto dto,
        int? currentUserId = null, CancellationToken ct = default)
    {
        await using var db = await _dbFactory.CreateDbContextAsync(ct);
        var order = await db.ServiceOrders.SingleOrDefaultAsync(o => o.Id == dto.ServiceOrderId, ct)
            ?? throw new KeyNotFoundException($"Orden {dto.ServiceOrderId} no encontrada");
        // Only one settlement per order; a second call throws before anything is written.
        if (order.DeliveryRecordId is not null)
            throw new InvalidOperationException("Esta orden ya tiene una liquidación registrada");

        var lines = await db.ServiceOrderLines.AsNoTracking()
            .Where(l => l.ServiceOrderId == order.Id)
            .Select(l => new SettlementLine(l.Name, l.Kind, l.Quantity, l.UnitPrice, l.Subtotal, l.SettlementOnly, l.WorkerId))
            .ToListAsync(ct);

        // Real spending = parts (materials) + salable goods that cost money; the
        // labor a worker ALREADY charged on field visits is excluded (spending
        // happens only with the worker's clients). Salable goods with UnitPrice 0
        // were free/samples, not a spending. The worker's labor here is only the
        // per-order commission (cuts.Labor), added below from the closure option.
        var realSpending = lines.Where(l =>
                l.Kind == ServiceOrderLine.KindPart
                || (l.Kind == ServiceOrderLine.KindGood && l.UnitPrice > 0))
            .Sum(l => l.Subtotal);
        decimal amount, workerCut;
        bool isSettlementOnly;
        ServiceOrderStatus? closureStatus = null;

        if (dto.ServiceOrderClosureOptionId is int optionId)
        {
            // One of the two closure options of the order's workflow, chosen by
            // the customer before paying: Finished charges the order total,
            // Rejected only the expenses incurred (parts and salable goods). The
            // worker is paid their cut either way (plus part cuts), and WITHOUT
            // a commission on the service (isSettlementOnly = labor is not
            // counted as income).
            closureStatus = await db.ServiceOrderStatuses.AsNoTracking()
                .SingleOrDefaultAsync(s => s.Id == optionId, ct);
            // Anything other than a status in the Finalized state, including an unknown option id,
            // counts as rejected and charges only realSpending.
            var finished = closureStatus?.LegacyLaborState
                == nameof(ServiceOrderLaborState.Finalized);

            // Kept on the returned DTO: recording the settlement only reads the
            // email preferences and shows the result to the collector, so it
            // does not create a background notification anymore.
            amount = finished ? order.Total : realSpending;

            var calc = await WorkerCutHelper.CalculateUnlockedAsync(db, order);
            workerCut = calc.Labor + calc.Parts;
            isSettlementOnly = true;
        }
        else
        {
            // A missing amount records 0.
            amount = dto.Amount ?? 0;
            // With a status the cuts are based on the status macro-state (by
            // name: its snapshot keeps it); without one it falls back to parts
            // paid (and whatever was manually set).
            workerCut = dto.StatusId is null
                ? lines.Where(l => l.Kind == ServiceOrderLine.KindPart && l.WorkerId != null)
                    .Sum(l => l.Subtotal * ServiceOrderLine.WorkerCutPercent)
                : (await WorkerCutHelper.CalculateUnlockedAsync(db, order)).Total;
            isSettlementOnly = false;
        }

        var now = DateTime.UtcNow;
        // When no delivery status is given, the record takes the order's current status.
        var record = new DeliveryRecord
        {
            // The order status goes as is (the one chosen or the status change of
            // the order); it is not overridden by the closure option.
            DeliveryStatusId = dto.DeliveryStatusId ?? order.StatusId,
            BranchId = order.BranchId,
            PaymentMethodId = dto.PaymentMethodId,
            Amount = amount,
            WorkerCut = workerCut,
            Notes = string.IsNullOrWhiteSpace(dto.Notes) ? null : dto.Notes.Trim(),
            ServiceOrderId = order.Id,
            CreatedAt = now,
            Pending = false
        };
        db.DeliveryRecords.Add(record);
        // This first save assigns record.Id, which the order must reference below.
        await db.SaveChangesAsync(ct);

        var before = order.StatusName;
        order.DeliveryRecordId = record.Id;
        // The total is overwritten only on a plain payment: no closure option, no delivery status,
        // and an explicit amount.
        if (dto.ServiceOrderClosureOptionId is null && dto.DeliveryStatusId is null && dto.Amount is not null)
            order.Total = dto.Amount.Value;
        // Logged as a payment even when the status did not change.
        order.History.Add(new ServiceOrderHistory
        {
            ChangedAt = now,
            From = before,
            To = order.StatusName,
            Comment = dto.ServiceOrderClosureOptionId is null
                ? "El cliente realizó el pago"
                : $"El cliente eligió la opción y pagó: {(closureStatus?.Name ?? "opción")}",
            UserId = currentUserId
        });
        await db.SaveChangesAsync(ct);

        // The client is no longer notified in the background: a confirmation is
        // shown at the moment and an email is sent on demand (button
        // SendCompletionEmailAsync).
        return new DeliveryRecordDto(
            record.Id,
            record.Sku,
            record.DeliveryStatusId,
            record.BranchId,
            record.PaymentMethodId,
            record.Amount,
            record.WorkerCut,
            record.Notes,
            record.CustomerName,
            record.CustomerPhone,
            record.CreatedAt,
            record.ServiceOrderId,
            record.Pending);
    }

    public async Task<string> SendCompletionEmailAsync(int id, CancellationToken ct = default)
    {
        await using var db = await _dbFactory.CreateDbContextAsync(ct);
        var order = await db.ServiceOrders.SingleOrDefaultAsync(o => o.Id == id, ct)
            ?? throw new KeyNotFoundException($"Orden {id} no encontrada");

        // The same settlement email as after recording the payment (if the
        // order is not settled yet, the notification skips it); the method is
        // the client's: review link when they have an email, WhatsApp otherwise.
        var deliveryDto = order.DeliveryRecordId is int rid
            ? await db.DeliveryRecords.AsNoTracking()
                .Where(r => r.Id == rid)
                .Select(r => new DeliveryRecordDto(
                    r.Id, r.Sku, r.DeliveryStatusId, r.BranchId, r.PaymentMethodId,
                    r.Amount, r.WorkerCut, r.Notes, r.CustomerName, r.CustomerPhone,
                    r.CreatedAt, r.ServiceOrderId, r.Pending))
                .FirstOrDefaultAsync(ct)
            : null;
        var reviewUrl = await CustomerEmailHelper.NotifyOrderCompletedAsync(db, order, deliveryDto, ct);

        // A non-null review link means the email path was used; otherwise the answer is WhatsApp.
        return reviewUrl is not null ? "email" : "whatsapp";
    }

    public async Task CloseAsync(int id, int reasonId, string comment, int? classificationId = null,
        int? currentUserId = null, int? currentWorkerId = null)
    {
        await using var db = await _dbFactory.CreateDbContextAsync();
        var order = await db.ServiceOrders.SingleOrDefaultAsync(o => o.Id == id)
            ?? throw new KeyNotFoundException($"Orden {id} no encontrada");
        // The permission check runs after the not-found check and before any change.
        await EnsureWorkerMayEditAsync(id, currentWorkerId, default);
        // A second close throws, so there is at most one close entry per order.
        if (order.ClosedAt is not null)
            throw new InvalidOperationException("La orden ya está cerrada");

        order.ClosureReasonId = reasonId;
        // Normalized: trimmed, whitespace collapsed and canonical case (a
        // configured classification keeps the reference casing).
        var normalizedClassification = await ClosureClassificationHelper.NormalizeAsync(db, classificationId);
        order.ClosureClassificationId = normalizedClassification?.Id;
        order.ClosureComment = comment.Trim();
        order.ClosedAt = DateTime.UtcNow;

        // History: leaving an open status is recorded explicitly (the "Closed"
        // status is not split in From/To). A worker who closes also leaves
        // their field status and leaves their service entry costed.
        var before = order.LifecycleStatus;
        var openStatus = before is ServiceOrderStatusLifecycle.Unfinished or ServiceOrderStatusLifecycle.Pending;
        // Only open orders move to the Cerrado status. ClosedAt is set either way.
        if (openStatus)
        {
            order.StatusId = (int)ServiceOrderClosureOption.Cerrado;
            // The assigned worker's field session is closed along with the order.
            if (order.WorkerId is int closedBy)
                order.WorkerSessionEndedWorkerId = closedBy;
        }

        var notes = new List<string>();
        // An unknown reason id still closes the order, just without its name in the note.
        var reason = await db.ClosureReasons.AsNoTracking()
            .SingleOrDefaultAsync(r => r.Id == reasonId);
        if (reason is not null)
            notes.Add(reason.Name);
        if (normalizedClassification is not null)
            notes.Add(normalizedClassification.Name);
        if (!string.IsNullOrWhiteSpace(comment))
            notes.Add(comment.Trim());

        db.ServiceOrderHistory.Add(new ServiceOrderHistory
        {
            ChangedAt = DateTime.UtcNow,
            From = before == ServiceOrderStatusLifecycle.Closed ? null : before.ToString(),
            To = ServiceOrderStatusLifecycle.Closed.ToString(),
            Comment = notes.Count > 0 ? string.Join(". ", notes) : null,
            UserId = currentUserId
        });

        await db.SaveChangesAsync();
    }
}
