/*
 * Reads and writes service orders through an Entity Framework Core context factory: a filtered,
 * paged list projection; full order graphs for editing or read-only display; receipt data;
 * per-product stock figures; and a transactional save that rewrites lines and materials and
 * recomputes the order total. Most public methods first call a guard wrapper that routes to
 * SensitiveGuardAsync, which checks a tablet permission chosen by order ownership on tablets and
 * requires a current session elsewhere. Each method creates and disposes its own context, so no
 * tracked state is shared between calls. The static helpers at the end sum material totals, sync
 * materials, normalize asset field values, queue status history rows and build an edit summary.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

using System.Linq.Expressions;

namespace JalneVik.Application.Services;

/// <summary>
/// Orden de servicio. Tope de <see cref="MaxOrdersPerDay"/> órdenes por día.
/// </summary>
public partial class ServiceOrderService : IServiceOrderService
{
    /// <summary>
    /// Each public method creates a fresh context from this factory and disposes it with await
    /// using, so entities returned by one call are never tracked by another.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> contextFactory;
    /// <summary>
    /// In the shown code this is only passed on to the purchase request and notification services
    /// built inside SaveOrderAsync.
    /// </summary>
    private readonly IAuditService auditService;
    private readonly ISettingsService settings;
    /// <summary>
    /// Used for the session checks: CurrentSession in the guard, ResolveSessionAsync and
    /// SessionExpired in the by-number lookup.
    /// </summary>
    private readonly IAuthService auth;

    /// <summary>
    /// NumberPrefix multiplies the formatted date by 1000, and 999 is the largest value that fits
    /// in the three decimal digits this leaves free.
    /// </summary>
    public const int MaxOrdersPerDay = 999;

    public ServiceOrderService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, ISettingsService settings, IAuthService auth)
    {
        this.contextFactory = contextFactory;
        this.auditService = auditService;
        this.settings = settings;
        this.auth = auth;
    }

    /// <summary>
    /// Each wrapper fixes only the action name passed to the tablet check and the exception thrown
    /// to a caller without a session; the exception object is built on every call, even when the
    /// check passes.
    /// </summary>
    private Task SensitiveAccessGuardAsync(int? orderId)
        => SensitiveGuardAsync(orderId, Strings.OrdersAccessGuardAction, UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(Strings.OrdersPermission), Strings.Orders.AccessDeniedSensitive));
    private Task TabletWriteGuardAsync(int? orderId)
        => SensitiveGuardAsync(orderId, Strings.OrdersWriteGuardAction, UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(Strings.OrdersPermission2), Strings.Orders.AccessDeniedSensitive));
    private Task MoneyWriteGuardAsync(int? orderId)
        => SensitiveGuardAsync(orderId, Strings.OrdersPermission3, UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(Strings.OrderWriteGuardPermission), Strings.Orders.AccessDeniedPayments));
    private Task ReportingGuardAsync(int? orderId)
        => SensitiveGuardAsync(orderId, Strings.OrdersPermission4, UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(Strings.OrdersPermission5), Strings.Orders.AccessDeniedCost));
    private Task CacheGuardAsync(int? orderId)
        => SensitiveGuardAsync(orderId, Strings.OrdersCacheGuardAction, UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(Strings.OrdersPermission6), Strings.Orders.AccessDeniedCarousel));

    /// <summary>Guard genérico: exige permiso de leer OT si la orden es de otro cliente; sin
    /// orderId (catálogo/menú/porcentaje) → sesión de usuario. El rol se toma SIEMPRE del
    /// token en cada llamada (se invalida en <c>SessionExpired</c>), nunca cacheado.</summary>
    private async Task SensitiveGuardAsync(int? orderId, string action, UnauthorizedAccessException sessionError)
    {
        // Tablet callers are never checked for a user session here; they are checked only against
        // the tablet permission chosen below.
        if (TabletRoles.IsCurrentTablet())
        {
            // With no order id, as in list and catalog calls, the stricter edit permission is the
            // one required.
            var perm = TabletPermission.EditServiceOrders;
            if (orderId is { } id)
            {
                // The order id can be 0 for an order not yet saved; no row matches, so the owner
                // stays null and EditServiceOrders is required.
                await using var ctx = await contextFactory.CreateDbContextAsync();
                // The cast to int? makes a missing order yield null rather than 0, so a missing
                // order can never match the tablet's customer. Example: order 42 belongs to
                // customer 7; a tablet whose current customer is 7 needs ViewOwnOrders, while
                // customer 8 needs EditServiceOrders.
                var ownerId = await ctx.ServiceOrders.AsNoTracking().Where(o => o.Id == id)
                    .Select(o => (int?)o.CustomerId).FirstOrDefaultAsync();
                perm = (ownerId.HasValue && ownerId.Value == TabletRoles.CurrentCustomerId)
                    ? TabletPermission.ViewOwnOrders : TabletPermission.EditServiceOrders;
            }
            TabletRoles.RequireCurrent(perm, action);
        }
        else if (auth.CurrentSession is null)
        {
            // SessionExpired is signalled before throwing, so expiry handling runs even though the
            // caller receives the exception. A non-tablet caller with a session passes here with
            // no further permission check.
            auth.SessionExpired();
            throw sessionError;
        }
    }

    /// <summary>
    /// Returns true at once when AnyLineDetails is set; otherwise it checks whether any already
    /// saved line is linked to a purchase request.
    /// </summary>
    private static async Task<bool> HasAnyLineDetailAsync(JalneVikDbContext ctx, ServiceOrder order, List<ServiceOrderLine> lines)
    {
        if (AnyLineDetails)
            return true;

        // New lines have Id 0 and cannot be linked to a request yet, so they are left out; with no
        // saved lines the method returns false without a query.
        var ids = lines.Where(l => l.Id != 0).Select(l => l.Id).ToArray();
        return ids.Length > 0
            && await ctx.ServiceOrderPurchaseRequests.AnyAsync(r => ids.Contains(r.ServiceOrderLineId));
    }

    public async Task<List<ServiceOrderListItemDto>> GetOrdersAsync(ServiceOrderFilter filter)
    {
        // Called with no order id, so a tablet must hold the edit permission to list orders.
        await ReportingGuardAsync(null);
        // Normalize runs before the query because Page and PageSize feed Skip and Take below.
        filter = Normalize(filter);
        await using var ctx = await contextFactory.CreateDbContextAsync();
        // Each filter clause has the form "value is null or condition", so unset filters drop out
        // of the SQL. Example: OlderThanMinutes 30 keeps pending orders whose UpdatedAt is at
        // least 30 minutes old. HasWarranty true keeps delivered orders that are a free return or
        // have an unexpired warranty, and false keeps the exact complement. Technicians match by
        // name when TechnicianIds is empty, otherwise by id. OnlyWithPendingOrders keeps orders
        // with a material-order line that has no received purchase request. OnlyLastReceiptPrint
        // keeps orders whose latest reception print used the Pos80 format.
        var q = ctx.ServiceOrders.AsNoTracking()
            .Include(o => o.Customer)
            .Include(o => o.Status)
            .Include(o => o.RepairType)
            .Include(o => o.Lines)
            .Where(o => (filter.From == null || o.ReceptionDate >= filter.From.Value)
                     && (filter.To == null || o.ReceptionDate <= filter.To.Value)
                     && (filter.CustomerId == null || o.CustomerId == filter.CustomerId.Value)
                     && (filter.TechnicianId == null || (o.ServiceOrderTechnicians.Any(t => t.UserId == filter.TechnicianId.Value) || o.Lines.Any(l => l.TechnicianId == filter.TechnicianId.Value)))
                     && (filter.StatusId == null || o.StatusId == filter.StatusId.Value)
                     && (filter.RepairTypeId == null || o.RepairTypeId == filter.RepairTypeId.Value)
                     && (filter.OlderThanMinutes == null || o.Status != null && o.Status.Kind == ServiceOrderStatusKind.Pending && o.UpdatedAt <= DateTime.UtcNow.AddMinutes(-filter.OlderThanMinutes.Value))
                     && (filter.HasWarranty == null || (filter.HasWarranty.Value
                         ? o.Status != null && o.Status.Kind == ServiceOrderStatusKind.Delivered && (o.IsFreeReturn || o.IsWarranty == true && o.WarrantyExpiresAt != null && o.WarrantyExpiresAt >= DateTime.UtcNow)
                         : !(o.Status != null && o.Status.Kind == ServiceOrderStatusKind.Delivered && (o.IsFreeReturn || o.IsWarranty == true && o.WarrantyExpiresAt != null && o.WarrantyExpiresAt >= DateTime.UtcNow))))
                     && (filter.Technicians == null || filter.Technicians.Count == 0
                         || ((filter.TechnicianIds == null || !filter.TechnicianIds.Any())
                             ? (o.ServiceOrderTechnicians.Any(t => filter.Technicians!.Contains(t.TechnicianName ?? "")) || o.Lines.Any(l => filter.Technicians!.Contains(l.Technician != null ? l.Technician.Name : "")))
                             : (o.ServiceOrderTechnicians.Any(t => filter.TechnicianIds!.Contains(t.UserId)) || o.Lines.Any(l => l.TechnicianId.HasValue && filter.TechnicianIds!.Contains(l.TechnicianId.Value)))))
                     && (string.IsNullOrWhiteSpace(filter.Search) ||
                         o.Number.ToString().Contains(filter.Search!)
                         || (o.Customer != null && (o.Customer.FirstName.Contains(filter.Search!) || o.Customer.LastName.Contains(filter.Search!))))
                     && (!filter.OnlyWithPendingOrders || o.Lines.Any(l => l.IsMaterialOrder
                         && !ctx.ServiceOrderPurchaseRequests.Any(r => r.ServiceOrderLineId == l.Id
                             && (r.PurchaseRequest!.Status == ProcurementStatus.Received || r.PurchaseRequest.Status == ProcurementStatus.Recibido))))
                     && (!filter.OnlyLastReceiptPrint || ctx.ReceiptPrintHistory.Where(r => r.ServiceOrderId == o.Id && r.Kind == ReceiptPrintKind.Reception)
                         .OrderByDescending(r => r.PrintedAt).Select(r => r.Format).FirstOrDefault() == ReceiptFormat.Pos80));
            // Mapeo a proyección (una sola ronda de consultas de detalle abajo = sin N+1
            // pero materiales/marca/modelo/prioridad completos), ordenado y página en SQL.
            var projected = q.OrderByDescending(o => o.Id).Select(o => new ServiceOrderListItemDto
            {
                Id = o.Id,
                Number = o.Number,
                ReceptionDate = o.ReceptionDate,
                DeliveryDate = o.DeliveryDate,
                CustomerFirstName = o.Customer != null ? o.Customer.FirstName : "",
                CustomerLastName = o.Customer != null ? o.Customer.LastName : "",
                CustomerPhone = o.Customer != null ? o.Customer.Phone : null,
                CustomerCountryCode = o.Customer != null ? o.Customer.CountryCode : null,
                StatusId = o.StatusId,
                StatusName = o.Status!.Name,
                StatusColor = o.Status.Color,
                ComputerType = o.ComputerType,
                // Máx 1 por orden (HasWarranty=true); HasValue → null si no hay.
                WarrantyExpiresAt = o.ServiceOrderWarranties.Where(w => !w.IsVoided).OrderByDescending(w => w.ExpiresAt).Select(w => w.ExpiresAt).FirstOrDefault(),
                WarrantyType = o.ServiceOrderWarranties.Where(w => !w.IsVoided).OrderByDescending(w => w.ExpiresAt).Select(w => w.Type).FirstOrDefault(),
                Technicians = o.ServiceOrderTechnicians.Any()
                    ? o.ServiceOrderTechnicians.Select(t => t.TechnicianName ?? "").Where(n => n.Length > 0).ToList()
                    : o.Lines
                        .Where(l => !l.IsMaterialOrder && l.Technician != null) // gemelas no cuentan
                        .Select(l => l.Technician!.Name)
                        .Distinct()
                        .ToList(),
                RepairTypeId = o.RepairTypeId,
                RepairTypeName = o.RepairType != null ? o.RepairType.Name : null,
                RepairCategory = o.RepairType != null ? o.RepairType.Category : null,
                TechnicianAssignedAt = o.ServiceOrderTechnicians.Any()
                    ? o.ServiceOrderTechnicians.Min(t => t.AssignedAt)
                    : (o.Lines.Any(l => !l.IsMaterialOrder && l.Technician != null) // gemelas no cuentan
                        ? o.Lines.Where(l => !l.IsMaterialOrder && l.Technician != null).Min(l => (DateTime?)l.AssignedAt)
                        : null),
                Total = o.Total,
                Paid = o.Payments.Sum(p => p.Amount),
                MaterialTotal = o.Lines.Where(l => !l.IsMaterialOrder).Sum(l => l.Quantity * l.UnitPrice),
                WaitingStatus = o.Status!.Kind == ServiceOrderStatusKind.Pending ? o.Status.Name : null,
                WaitingTime = o.Status.Kind == ServiceOrderStatusKind.Pending ? DateTime.UtcNow - o.UpdatedAt : null,
                LastReceiptPrintAt = ctx.ReceiptPrintHistory.Where(r => r.ServiceOrderId == o.Id && r.Kind == ReceiptPrintKind.Reception)
                    .OrderByDescending(r => r.PrintedAt).Select(r => (DateTime?)r.PrintedAt).FirstOrDefault(),
                LastReceiptPrintByName = ctx.ReceiptPrintHistory.Where(r => r.ServiceOrderId == o.Id && r.Kind == ReceiptPrintKind.Reception)
                    .OrderByDescending(r => r.PrintedAt).Select(r => r.ByUserName).FirstOrDefault(),
                LastReceiptPrintFormat = ctx.ReceiptPrintHistory.Where(r => r.ServiceOrderId == o.Id && r.Kind == ReceiptPrintKind.Reception)
                    .OrderByDescending(r => r.PrintedAt).Select(r => (ReceiptFormat?)r.Format).FirstOrDefault(),
                LastChargePrintAt = ctx.ReceiptPrintHistory.Where(r => r.ServiceOrderId == o.Id && r.Kind == ReceiptPrintKind.Charge)
                    .OrderByDescending(r => r.PrintedAt).Select(r => (DateTime?)r.PrintedAt).FirstOrDefault(),
                HasBalance = o.Payments.Sum(p => p.Amount) < o.Total,
                PendingOrdersCount = o.Lines.Where(l => l.IsMaterialOrder
                    && !ctx.ServiceOrderPurchaseRequests.Any(r => r.ServiceOrderLineId == l.Id
                        && (r.PurchaseRequest!.Status == ProcurementStatus.Received || r.PurchaseRequest.Status == ProcurementStatus.Recibido))).Count(),
                TotalOrdersCount = o.Lines.Where(l => l.IsMaterialOrder).Count(),
                PriorityLevel = o.Priority,
                Notes = o.RepairNotes,
                OriginalOrderNumber = o.OriginalOrderNumber,
                hasPendingClaimOrder = ctx.ServiceOrders.Any(ro => ro.OriginalOrderNumber == o.Number
                                                               && ro.Id != o.Id
                                                               && ro.StatusId != ctx.ServiceOrderStatuses.Where(st => st.Kind == ServiceOrderStatusKind.Delivered).Select(st => st.Id).FirstOrDefault()),
                hasAlert = o.ServiceOrderAlerts.Any(a => !a.IsResolved),
                IsWarranty = false, // se calcula en el loop de abajo con un conjunto pre-cargado
                PlannedTaskName = o.Lines.Where(l => !l.IsMaterialOrder && l.MachineryTaskId != null)
                    .OrderByDescending(l => l.AssignedAt).Select(l => l.MachineryTask!.Name).FirstOrDefault(),
                TaskType = o.ServiceOrderTasks.Where(t => t.Status == TaskStatus.InProgress).Select(t => t.TaskType).FirstOrDefault()
                          ?? o.ServiceOrderTasks.Where(t => t.Status == TaskStatus.Pending).Select(t => t.TaskType).FirstOrDefault(),
                WarrantyEvaluationNotes = o.WarrantyEvaluationNotes
            });
            // Page is 1-based: Page 3 with PageSize 50 skips 100 rows and takes 50, newest Id
            // first. AsSingleQuery makes EF Core load the projection in one SQL statement instead
            // of split queries.
            var filteredQuery = projected
                .OrderByDescending(o => o.Id)
                .Skip((filter.Page - 1) * filter.PageSize)
                .Take(filter.PageSize)
                .AsSingleQuery();
            // In each row, Paid sums all payments, HasBalance is true when that sum is below
            // Total, MaterialTotal counts only non-material-order lines, and PendingOrdersCount
            // counts material-order lines without a received purchase request.
            // hasPendingClaimOrder is true when another order names this number as its original
            // and is not in the first Delivered status. IsWarranty is still false here and is set
            // below.
            var projectedItems = await filteredQuery.ToListAsync();
            // Pre-cargar órdenes de garantía para determinar IsWarranty de forma masiva
            var orderNumbers = projectedItems.Select(x => x.Number).ToList();
            // Loads orders whose OriginalOrderNumber points back to an order on this page; with an
            // empty page the list is empty and nothing is returned.
            var validGarantes = await ctx.ServiceOrders.AsNoTracking()
                .Where(o => o.OriginalOrderNumber != null
                            && orderNumbers.Contains(o.OriginalOrderNumber.Value))
                .Select(o => new
                {
                    o.OriginalOrderNumber,
                    o.IsWarranty,
                    o.WarrantyExpiresAt,
                    StatusKind = o.Status!.Kind
                })
                .ToListAsync();
            // One entry per original number: true when any follow-up order is delivered, flagged
            // as warranty and not yet expired. Example: order 1001 has two follow-ups and one of
            // them is delivered with a warranty ending tomorrow, so 1001 maps to true.
            var garantesLookup = validGarantes
                .Where(x => x.OriginalOrderNumber != null)
                .GroupBy(x => x.OriginalOrderNumber!.Value)
                .ToDictionary(
                    g => g.Key,
                    g => g.Any(x => x.StatusKind == ServiceOrderStatusKind.Delivered && x.IsWarranty == true && x.WarrantyExpiresAt >= DateTime.UtcNow)
                );
            foreach (var o in projectedItems)
            {
                // Orders with no follow-up are absent from the lookup, so TryGetValue fails and
                // IsWarranty stays false.
                o.IsWarranty = garantesLookup.TryGetValue(o.Number, out var isWarranty) && isWarranty;
            }
            return projectedItems;
    }

    public async Task<ServiceOrder?> GetOrderAsync(int id)
    {
        // The guard runs before the load, so on a tablet an id that does not exist requires the
        // edit permission, and the method then returns null.
        await SensitiveAccessGuardAsync(id);
        await using var ctx = await contextFactory.CreateDbContextAsync();
        // This query tracks entities and loads the full graph the order editor reads: customer,
        // status, both warranty branches with their customers, lines with product, technician,
        // repair type, materials and appointments, machinery tasks, payments, alerts, tasks,
        // warranties and the root warranty order's status.
        return await ctx.ServiceOrders
            .Include(o => o.Customer)
            .Include(o => o.Status)
            .Include(o => o.RepairType)
            .Include(o => o.WarrantyShippingBranch).ThenInclude(b => b!.Customer)
            .Include(o => o.WarrantyReceivingBranch).ThenInclude(b => b!.Customer)
            .Include(o => o.Lines).ThenInclude(l => l.Product)
            .Include(o => o.Lines).ThenInclude(l => l.Technician)
            .Include(o => o.Lines).ThenInclude(l => l.RepairType)
            .Include(o => o.MachineryTasks).ThenInclude(t => t.RepairType)
            .Include(o => o.Lines).ThenInclude(l => l.Materials).ThenInclude(m => m.Product)
            .Include(o => o.Payments)
            .Include(o => o.Appointments).ThenInclude(a => a.Technicians).ThenInclude(t => t.User)
            .Include(o => o.Lines).ThenInclude(l => l.Appointments).ThenInclude(a => a.Technicians).ThenInclude(t => t.User)
            .Include(o => o.ServiceOrderAlerts)
            .Include(o => o.ServiceOrderTasks)
            .Include(o => o.ServiceOrderWarranties)
            .Include(o => o.WarrantyRootWarranty!.RootOrder!.Status)
            .FirstOrDefaultAsync(o => o.Id == id);
    }

    public async Task<ServiceOrder?> GetOrderByNumberAsync(long orderNumber)
    {
        await using var ctx = await contextFactory.CreateDbContextAsync();
        // While maintenance is active the result is null, the same as for an unknown number, so
        // the caller cannot tell the two cases apart.
        if (AppMaintenance.IsActive) return null;

        // The kiosk flag is read before any await so the later visibility check uses the role as
        // it was when the call began.
        bool isKioskRead = TabletRoles.IsKiosk;
        if (!TabletRoles.IsCurrentTablet())
        {
            // The session is resolved on a separate context, leaving ctx free for the order read.
            // Unlike the guard, a missing session here returns null instead of throwing.
            await using var authCtx = await contextFactory.CreateDbContextAsync();
            var session = await auth.ResolveSessionAsync(authCtx);
            if (session == null)
            {
                auth.SessionExpired();
                return null;
            }
        }

        // The read goes through the shared no-tracking helper, so the returned graph is detached
        // from any context.
        var order = await GetOrderByNumberForReadAsync(ctx, o => o.Number == orderNumber);
        if (order == null)
            return null;

        // The tablet check comes after the load because it needs the order's Id to decide between
        // the own-order and edit permissions.
        if (TabletRoles.IsCurrentTablet())
            await SensitiveAccessGuardAsync(order.Id);

        // Kiosk reads hide free-return orders and orders with an active warranty. Example: a
        // warranty ending tomorrow gives null; one that ended yesterday returns the order.
        if (isKioskRead && (order.IsFreeReturn
            || (order.IsWarranty == true && order.WarrantyExpiresAt != null && order.WarrantyExpiresAt >= DateTime.UtcNow)))
            return null;

        return order;
    }

    public async Task<ServiceOrderReceiptDto?> GetReceiptAsync(int orderId)
    {
        // This uses the reporting guard with the order id, so a tablet needs only the own-order
        // permission for its own customer's orders.
        await ReportingGuardAsync(orderId);
        await using var ctx = await contextFactory.CreateDbContextAsync();
        var order = await ctx.ServiceOrders.AsNoTracking()
            .Include(o => o.Customer)
            .Include(o => o.Status)
            .Include(o => o.RepairType)
            .Include(o => o.Lines).ThenInclude(l => l.Materials).ThenInclude(m => m.Product)
            .Include(o => o.Lines).ThenInclude(l => l.Product)
            .Include(o => o.Lines).ThenInclude(l => l.Technician)
            .Include(o => o.Payments)
            .Include(o => o.Appointments).ThenInclude(a => a.Technicians).ThenInclude(t => t.User)
            .Include(o => o.Lines).ThenInclude(l => l.Appointments).ThenInclude(a => a.Technicians).ThenInclude(t => t.User)
            .FirstOrDefaultAsync(o => o.Id == orderId);
        // A missing order yields null; otherwise ServiceOrderReceiptDto.From maps the no-tracking
        // graph loaded above.
        return order == null ? null : ServiceOrderReceiptDto.From(order);
    }

    /// <summary>
    /// Formats the date with Strings.OrdersYearFormat under the invariant culture, parses the text
    /// as a long and shifts it three decimal places; a formatted value of 123 gives 123000. The
    /// format must produce digits only, or long.Parse throws.
    /// </summary>
    internal static long NumberPrefix(DateTime date)
        => long.Parse(date.ToString(Strings.OrdersYearFormat, System.Globalization.CultureInfo.InvariantCulture)) * 1000;


    /// <summary>
    /// Loads the same graph as GetOrderAsync but without tracking; the predicate is an expression
    /// so that EF Core translates it into the SQL WHERE clause.
    /// </summary>
    private static async Task<ServiceOrder?> GetOrderByNumberForReadAsync(JalneVikDbContext ctx, Expression<Func<ServiceOrder, bool>> predicate)
    {
        return await ctx.ServiceOrders.AsNoTracking()
            .Include(o => o.Customer)
            .Include(o => o.Status)
            .Include(o => o.RepairType)
            .Include(o => o.WarrantyShippingBranch).ThenInclude(b => b!.Customer)
            .Include(o => o.WarrantyReceivingBranch).ThenInclude(b => b!.Customer)
            .Include(o => o.Lines).ThenInclude(l => l.Product)
            .Include(o => o.Lines).ThenInclude(l => l.Technician)
            .Include(o => o.Lines).ThenInclude(l => l.RepairType)
            .Include(o => o.MachineryTasks).ThenInclude(t => t.RepairType)
            .Include(o => o.Lines).ThenInclude(l => l.Materials).ThenInclude(m => m.Product)
            .Include(o => o.Payments)
            .Include(o => o.Appointments).ThenInclude(a => a.Technicians).ThenInclude(t => t.User)
            .Include(o => o.Lines).ThenInclude(l => l.Appointments).ThenInclude(a => a.Technicians).ThenInclude(t => t.User)
            .Include(o => o.ServiceOrderAlerts)
            .Include(o => o.ServiceOrderAlerts)
            .Include(o => o.ServiceOrderTasks)
            .Include(o => o.ServiceOrderWarranties)
            .Include(o => o.WarrantyRootWarranty!.RootOrder!.Status)
            .FirstOrDefaultAsync(predicate);
    }

    // Partidas de stock de varios productos en pocas consultas.

    public async Task<List<ServiceStockDto>> GetStockAsync(List<int> productIds, int orderId)
    {
        // The cache guard is applied with the order id, so the tablet permission depends on who
        // owns that order.
        await CacheGuardAsync(orderId);
        await using var ctx = await contextFactory.CreateDbContextAsync();
        // Only products with StockControl set are returned; ids that are unknown or not
        // stock-controlled are simply absent from the result.
        var products = await ctx.Products
            .Where(p => productIds.Contains(p.Id) && p.StockControl)
            .Select(p => new { p.Id, p.Name, p.Stock, p.BaseStock })
            .ToListAsync();
        // Por producto: lo mínimo que basta para cuadrar el «disponible» = Stock + Cantidad
        // no consumible del propio producto (en otras órdenes y en el borrador propio).
        var usedInOtherOrders = await ctx.ServiceOrderMaterials.AsNoTracking()
            .Where(m => productIds.Contains(m.ProductId)
                        && m.ServiceOrderLine!.ServiceOrder!.StatusId != 3)
            .GroupBy(m => m.ProductId)
            .ToDictionaryAsync(g => g.Key, g => g.Sum(m => m.Quantity));
        // Sums this order's task material quantities per product; ProductId is nullable, and the
        // Value access is translated into SQL rather than run in memory.
        var usedInOwnOrder = await ctx.TaskMaterialLines.AsNoTracking()
            .Where(t => t.ServiceOrderId == orderId && productIds.Contains(t.ProductId!.Value))
            .GroupBy(t => t.ProductId)
            .ToDictionaryAsync(g => g.Key!.Value, g => g.Sum(t => t.Quantity));
        // GetValueOrDefault gives 0 for products absent from either dictionary. Example: stock 10,
        // 3 used in other orders and 2 already in this order gives TotalStock 10, UsedInOrders 3,
        // AlreadyUsedInOrder 2.
        return products.Select(p => new ServiceStockDto
        {
            ProductId = p.Id,
            ProductName = p.Name,
            TotalStock = p.Stock,
            BaseStock = p.BaseStock,
            UsedInOrders = usedInOtherOrders.GetValueOrDefault(p.Id),
            AlreadyUsedInOrder = usedInOwnOrder.GetValueOrDefault(p.Id),
        }).ToList();
    }

    /// <summary>
    /// Alta de orden con sus líneas, o edición (order.Id > 0) que reemplaza líneas/materiales,
    /// validando precios y línea cobrada única igual que en Blazor.
    /// </summary>
    public async Task<ServiceOrder> SaveOrderAsync(ServiceOrder order, int? userId = null, string? userName = null, string? changeNote = null)
    {
        // For a new order the Id is 0, so on a tablet no owner is found and the edit permission is
        // required.
        await TabletWriteGuardAsync(order.Id);
        await using var ctx = await contextFactory.CreateDbContextAsync();
        // When editing, the order is loaded with tracking together with its Lines (with their
        // materials) and Payments. An Id that is not found throws instead of creating a new order.
        var persistedOrder = order.Id > 0
            ? await ctx.ServiceOrders
                .AsTracking()
                .Include(o => o.Lines).ThenInclude(l => l.Materials)
                .Include(o => o.Payments)
                .FirstOrDefaultAsync(o => o.Id == order.Id)
              ?? throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(Strings.OrdersSafeNotFind), Strings.Orders.NotFoundDetailed, order.Id)
            : null;

        // When editing, the lock check reads the stored status and reconciliation flag, not the
        // values sent by the caller; new orders never hit it.
        var ot = persistedOrder ?? order;
        // Only a persisted order with StatusId 3 that is also monetarily reconciled is refused.
        bool esNonEditable = persistedOrder is not null && ot.StatusId == 3 && ot.IsMonetarilyReconciled;
        if (esNonEditable)
        {
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(Strings.VolumeSale1),
                Strings.VolumeSale);
        }

        // If the context already has a transaction, this method joins it and leaves commit and
        // rollback to its owner; otherwise it begins one itself. The execution strategy wraps only
        // the BeginTransaction call, not the whole save.
        Microsoft.EntityFrameworkCore.Storage.IExecutionStrategy? storage = null;
        var transaction = ctx.Database.CurrentTransaction;
        var ownsTransaction = transaction is null;
        // Set after commit so that a failure in the post-commit purchase request step does not
        // attempt a rollback of an already committed transaction.
        var committed = false;
        if (ownsTransaction)
        {
            storage = ctx.Database.CreateExecutionStrategy();
            transaction = await storage.ExecuteAsync(ctx.Database.BeginTransactionAsync);
        }

        try
        {
        // A new order is added inside the try, so any later failure rolls back its insert together
        // with everything else.
        persistedOrder ??= ctx.ServiceOrders.Add(order).Entity;

        // Precio oficial de cada producto: el que pidamos debe coincidir (entero o no).
        var productIds = order.Lines
            .SelectMany(l => l.Materials)
            .Select(m => m.ProductId)
            .Distinct()
            .ToList();
        // Products are read without tracking and keyed by Id; the dictionary is passed to
        // HasLineDetails, to SavePartidaAsync and to the material checks.
        var products = await ctx.Products
            .AsNoTracking()
            .Where(p => productIds.Contains(p.Id))
            .ToDictionaryAsync(p => p.Id);

        // Una sola partida cobrada/presupuestada (sin detalles).
        if (order.Lines.Count(l => !l.Hidden && !l.IsMaterialOrder && !HasLineDetails(l, products)) > 1)
        {
            // At most one visible, non-material-order line may lack details. Example: two such
            // visible lines throw, while one visible and one hidden line pass.
            throw UserErrors.WithText<ApplicationException>(new ApplicationException(Strings.OrdersReceiptFail1), Strings.LineOne);
        }

        // Materiales solo como informativa de la propia partida (bloque de «más
        // información»): adoptan el estado y vínculos de su dueña (mano de obra,
        // compra o partida aislada). Se asocian por Id — las nuevas aún no lo tienen —
        // y los pendientes (Compra OFF) viajan embebidos en la informativa.
        // createdPrs: al final de la transacción se les crean solicitudes.
        // Método de guardado compartido (OT + AB): crea/actualiza la
        // línea — dueña o de material — con todos sus campos, vincula materiales/pendientes
        // por Id y, si toca, reemplaza los materiales. Los no enviados se borran.
        var createdPrs = new List<PurchaseRequest>();

        // Se acumulan los deltas de stock y se registran al final de la transacción,
        // dentro del mismo SaveChanges (auditados sin riesgo de reintento).
        var stockDeltas = new List<ProductStockMovement>();

        // Una partida hija vacía no puede mantener el total monetario.
        bool hasLine = order.Lines.Any(l => (!l.Hidden || l.HiddenMirroredOnCustomer) && !l.IsMaterialOrder && (l.Quantity > 0 || l.UnitPrice > 0 || HasLineDetails(l, products)));
        // The sum of visible saved lines' material totals; it becomes the base of the order Total
        // below.
        decimal materialTotal = 0;
        // When no visible line carries quantity, price or details, hasLine is false and isComputer
        // is true for every visible non-material line, so those lines are saved even though they
        // are empty.
        foreach (var line in order.Lines)
        {
            // Se excluye la dueña requerida (hija antigua) y alta comercial vacía.
            // Una alta nueva de habitación o material resulta valiosa aunque el total permanezca en cero.
            bool isComputer = !hasLine && !line.Hidden && !line.IsMaterialOrder;
            // Material-order lines are always skipped here. Other lines are skipped only when they
            // are not isComputer, have MaterialsSet false, a quantity and unit price of zero or
            // less, and no details. Example: with hasLine true, a line with Quantity 0, UnitPrice
            // 0 and no materials is not saved.
            if (line.IsMaterialOrder || !isComputer && !line.MaterialsSet
                && line.Quantity <= 0 && line.UnitPrice <= 0 && !HasLineDetails(line, products))
                continue;

            // An edit saves each sent line onto the persisted line of the same Id; a new line, and
            // every line of a new order, is passed as both target and source.
            var target = persistedOrder.Lines.FirstOrDefault(l => l.Id != 0 && l.Id == line.Id) ?? line;
            // createdPrs and stockDeltas are shared lists; whatever SavePartidaAsync appends is
            // used later for stock movements and purchase requests.
            await SavePartidaAsync(ctx, persistedOrder, target, line, products, isComputer, createdPrs, stockDeltas);
            // Hidden lines are still saved but add nothing to the order total.
            if (!target.Hidden)
            {
                materialTotal += MaterialsTotal(ctx, target);
            }
        }

        // Registrar deltas de stock DENTRO de la transacción para que SaveChanges
        // los persista y transaccione junto con el resto de cambios de la orden.
        if (stockDeltas.Any())
        {
            // Each movement row waits in the change tracker for SaveChanges, while ExecuteUpdate
            // runs its own SQL UPDATE at once, setting Stock to the absolute StockAfter value
            // inside the open transaction.
            foreach (var movement in stockDeltas)
            {
                ctx.ProductStockMovements.Add(movement);
                ctx.Products.Where(p => p.Id == movement.ProductId)
                    .ExecuteUpdate(s => s.SetProperty(p => p.Stock, movement.StockAfter));
            }
        }

        persistedOrder.Adjustment = order.Adjustment;
        // Math.Round on decimals rounds midpoints to even. Example: materials 99.994 plus
        // adjustment 5 gives 104.994, which rounds to 104.99; a total of 0.125 would round to
        // 0.12.
        persistedOrder.Total = Math.Round(materialTotal + persistedOrder.Adjustment, 2);

        // Sincronizar warranty_expires_at con cada cambio de total.
        await UpdateWarrantyExpiryFromTotalAsync(ctx, persistedOrder);

        // One SaveChanges writes the order, lines, materials, movement rows and any warranty
        // changes in a single unit of work.
        await ctx.SaveChangesAsync();

        if (ownsTransaction && transaction is not null)
        {
            await transaction.CommitAsync();
            committed = true;
        }
        // Pendientes nuevos de materiales informativos: se
        // crean AQUÍ, dentro del mismo ciclo de guardado — se avisa del trabajo UNA
        // sola campanada al cierre de todo (PurchaseRequestService.SaveAsync
        // replica esta lógica con envío propio; cada uno cierra su ciclo).
        // TRAS el commit a propósito: un fallo del servicio aislado o de la red
        // no puede deshacer la OT; si revienta aquí, el pendiente de la informativa
        // se crea luego desde el propio bloque «Solicitudes de material».
        if (createdPrs.Count > 0)
        {
            // This step runs after commit. If it throws, the catch skips the rollback because
            // committed is true but still rethrows, so the caller sees an error even though the
            // order has been saved.
            var prService = new PurchaseRequestService(contextFactory, auditService);
            foreach (var pr in createdPrs)
            {
                // notify is false for each request so that the single notification call after the
                // loop covers the whole batch; when no userId is given, one is resolved through
                // UserIdOrDefaultAsync.
                await prService.CreateFromLinkedLineAsync(pr.ServiceOrderId!.Value, pr.ServiceOrderLineId!.Value,
                    userId ?? await UserIdOrDefaultAsync(ctx, null), userName, notify: false);
            }
            await new NotificationService(contextFactory, auditService).SolicitudesTrabajoAsync(ctx);
        }

        return persistedOrder;
        }
        catch
        {
            // Rollback happens only for a transaction this method began and has not yet committed;
            // a joined transaction is left to its owner.
            if (ownsTransaction && transaction is { } && !committed)
            {
                await transaction.RollbackAsync();
            }
            throw;
        }
        finally
        {
            // Only a transaction this method began is disposed, whether the save succeeded or
            // failed.
            if (ownsTransaction && transaction is { })
                await transaction.DisposeAsync();
        }
    }

    /// <summary>
    /// Materials marked Deleted in the change tracker, such as those removed by ReplaceMaterials,
    /// are left out. Example: 2 × 15.50 plus 1 × 4.00 gives 35.00.
    /// </summary>
    private static decimal MaterialsTotal(JalneVikDbContext ctx, ServiceOrderLine line)
        => line.Materials.Where(m => ctx.Entry(m).State != EntityState.Deleted).Sum(m => m.Quantity * m.UnitPrice);

    /// <summary>
    /// There are three paths: a source line that carries its own ProductId drops all saved
    /// materials, a source with MaterialsSet false leaves materials untouched, and otherwise the
    /// target's materials are synced to the source.
    /// </summary>
    private static void ReplaceMaterials(JalneVikDbContext ctx, ServiceOrderLine target, ServiceOrderLine source, Dictionary<int, Product> products)
    {
        if (source.ProductId.HasValue)
        {
            foreach (var material in target.Materials.Where(m => m.Id != 0).ToList())
                ctx.ServiceOrderMaterials.Remove(material);
            target.MaterialsSet = false;
            return;
        }
        if (!source.MaterialsSet)
            return;

        target.MaterialsSet = true;
        // Each product may appear only once per line, because materials are matched to existing
        // rows by ProductId below.
        if (source.Materials.Select(m => m.ProductId).Distinct().Count() != source.Materials.Count)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException(Strings.OrdersMaterialDuplicatePrefix + source.Name + Strings.OrdersNameSuffix), Strings.Orders.MaterialDuplicate, source.Name);

        var keep = new HashSet<int>();
        foreach (var incoming in source.Materials)
        {
            // Quantity must be greater than 0 and at most 100000.
            if (incoming.Quantity <= 0 || incoming.Quantity > 100000m)
                throw UserErrors.WithText<ArgumentException>(new ArgumentException(Strings.OrdersMaterialQuantityPrefix + source.Name + Strings.OrdersMaterialQuantitySuffix), Strings.Orders.MaterialQuantityInvalid, source.Name);
            // The dictionary holds only the products named by incoming materials, so a product id
            // missing from the database throws here.
            if (!products.TryGetValue(incoming.ProductId, out var product))
                throw UserErrors.WithText<ArgumentException>(new ArgumentException(Strings.OrdersMaterialProductPrefix + source.Name + Strings.OrdersMaterialProductSuffix), Strings.Orders.MaterialProductNotFound, source.Name);

            // An existing material for the same product is updated in place; a new one takes its
            // UnitCost from the product's purchase price rounded to 2 decimals.
            var material = target.Materials.FirstOrDefault(m => m.ProductId == incoming.ProductId);
            if (material is null)
            {
                material = new ServiceOrderMaterial { ProductId = incoming.ProductId, UnitCost = Math.Round(product.PurchasePrice, 2) };
                target.Materials.Add(material);
            }
            // Unit price must lie between 0 and 10000000 inclusive.
            if (incoming.UnitPrice < 0 || incoming.UnitPrice > 10000000m)
                throw UserErrors.WithText<ArgumentException>(new ArgumentException(Strings.OrdersMaterialPricePrefix + source.Name + Strings.OrdersMaterialPriceSuffix), Strings.Orders.MaterialPriceInvalid, source.Name);

            // Quantity is kept to 3 decimals and price to 2; for example, 1.23456 becomes 1.235.
            material.Quantity = Math.Round(incoming.Quantity, 3);
            material.UnitPrice = Math.Round(incoming.UnitPrice, 2);
            // Only persisted materials are recorded; new ones still have Id 0 and are inserted on
            // SaveChanges.
            if (material.Id != 0)
                keep.Add(material.Id);
        }
        // Any saved material whose product is no longer in the source is marked for deletion, so
        // leaving a product out of the request removes its row.
        foreach (var material in target.Materials.Where(m => m.Id != 0 && !keep.Contains(m.Id)).ToList())
            ctx.ServiceOrderMaterials.Remove(material);
    }

    /// <summary>
    /// Number values accept a comma as the decimal separator, so "12,5" parses as 12.5 and is
    /// reformatted with the invariant culture. Dates are parsed and reformatted the same way.
    /// Select values must match one of the newline-separated options, ignoring case, and the stored
    /// option's spelling is returned; with options "Rojo" and "Azul", the value "azul" gives
    /// "Azul". Null Options means no option can match, so any value throws. Other field types are
    /// returned unchanged.
    /// </summary>
    private static string NormalizeAssetFieldValue(AssetField field, string value)
    {
        switch (field.FieldType)
        {
            case AssetFieldType.Number:
                if (!decimal.TryParse(value.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var number))
                    throw UserErrors.WithText<ArgumentException>(new ArgumentException(Strings.OrdersFieldInvalidPrefix + field.Name + Strings.OrdersFieldNumberSuffix), Strings.Orders.FieldNumberInvalid, field.Name);
                return number.ToString(Strings.YearFormat, System.Globalization.CultureInfo.InvariantCulture);
            case AssetFieldType.Date:
                if (!DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
                    throw UserErrors.WithText<ArgumentException>(new ArgumentException(Strings.OrdersFieldInvalidPrefix + field.Name + Strings.OrdersFieldDateSuffix), Strings.Orders.FieldDateInvalid, field.Name);
                return date.ToString(Strings.OrdersFieldDateFormat, System.Globalization.CultureInfo.InvariantCulture);
            case AssetFieldType.Select:
                var option = (field.Options ?? string.Empty)
                    .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .FirstOrDefault(o => string.Equals(o, value, StringComparison.OrdinalIgnoreCase));
                if (option is null)
                    throw UserErrors.WithText<ArgumentException>(new ArgumentException($"{Strings.OrdersFieldInvalidPrefix}{value}{Strings.OrdersFieldOptionInfix}{field.Name}{Strings.OrdersNameSuffix}"), Strings.Orders.FieldOptionInvalid, value, field.Name);
                return option;
            default:
                return value;
        }
    }

    private static void AddStatusHistory(JalneVikDbContext ctx, ServiceOrder order, ServiceOrderStatus status, string? note, int? userId, string? userName)
    {
        // The row is only queued and is written by the caller's SaveChanges; ServiceOrderId is
        // read from order.Id at this moment, and a blank note is stored as null.
        ctx.ServiceOrderHistory.Add(new ServiceOrderHistory
        {
            ServiceOrderId = order.Id,
            StatusId = status.Id,
            StatusName = status.Name,
            ChangedAt = DateTime.UtcNow,
            UserId = userId,
            UserName = userName,
            Note = string.IsNullOrWhiteSpace(note) ? null : note.Trim()
        });
    }

    // Comparativo línea-a-línea de anterior→nuevo (ir rastreando el error humano).
    // before: (id, descripción, cantidad, precio unitario).
    private static string? BuildEditOrderLog(List<(int, string, decimal, decimal)> before, ServiceOrder ordenNueva, JalneVikDbContext ctx, decimal totalAnterior, string? changeNote, decimal ajusteAnterior, decimal partidasAnterior)
    {
        // A line with Id 0, or one not found in before, is logged as added; a known line is logged
        // as changed only when its quantity or unit price differs. Lines present before but now
        // gone or marked Deleted are logged as removed. Adjustment and lines-total changes follow,
        // and if nothing changed the result is null, even when the total moved.
        var changes = new List<string>();

        var currentLines = ordenNueva.Lines.Where(l => ctx.Entry(l).State != EntityState.Deleted).ToList();
        foreach (var linea in currentLines)
        {
            // FirstOrDefault on a value tuple returns (0, null, 0, 0) when no line matches, which
            // is why a zero Item1 is read as a line not seen before.
            var was = before.FirstOrDefault(b => b.Item1 == linea.Id);
            if (linea.Id == 0 || was.Item1 == 0)
                changes.Add($"{Strings.OrdersLogAdded}{linea.Name}{Strings.OrdersLogQuantity}{linea.Quantity.ToString(Strings.YearFormat)}{Strings.OrdersLogLineTotal}{linea.LineTotal.ToString(Strings.YearFormat)}");
            else if (was.Item3 != linea.Quantity || was.Item4 != linea.UnitPrice)
                changes.Add($"{Strings.OrdersLogChanged}{linea.Name}{Strings.OrdersLogFrom}{was.Item3.ToString(Strings.YearFormat)}{Strings.OrdersLogTimes}{was.Item4.ToString(Strings.YearFormat)}{Strings.OrdersLogArrow}{linea.Quantity.ToString(Strings.YearFormat)}{Strings.OrdersLogTimes}{linea.UnitPrice.ToString(Strings.YearFormat)}");
        }
        foreach (var b in before.Where(b => !currentLines.Any(l => l.Id == b.Item1)))
            changes.Add(Strings.OrdersNowSub + b.Item2);

        if (ordenNueva.Adjustment != ajusteAnterior)
            changes.Add($"{Strings.OrdersLogAdjustment}{ajusteAnterior.ToString(Strings.YearFormat)}{Strings.OrdersLogArrow}{ordenNueva.Adjustment.ToString(Strings.YearFormat)}");
        // The lines total compares summed material totals, not quantity times unit price, against
        // the earlier value.
        var currentTotal = currentLines.Sum(l => MaterialsTotal(ctx, l));
        if (currentTotal != partidasAnterior)
            changes.Add($"{Strings.OrdersLogLinesTotal}{partidasAnterior.ToString(Strings.YearFormat)}{Strings.OrdersLogArrow}{currentTotal.ToString(Strings.YearFormat)}");

        if (changes.Count == 0)
            return null;

        var resumen = string.Join(Strings.OrdersBeforeMore, changes);
        resumen += $"{Strings.OrdersLogOrderTotal}{totalAnterior.ToString(Strings.YearFormat)}{Strings.OrdersLogArrow}{ordenNueva.Total.ToString(Strings.YearFormat)}";
        var totalCobrado = ordenNueva.Payments.Sum(p => p.Amount);
        // A credit note is added only for a positive total that is exceeded by payments; for
        // example, a total of 100 with 120 paid appends 120.
        if (ordenNueva.Total > 0 && totalCobrado > ordenNueva.Total)
            resumen += $"{Strings.OrdersLogCreditPrefix}{totalCobrado.ToString(Strings.YearFormat)}{Strings.OrdersLogCreditSuffix}";
        if (!string.IsNullOrWhiteSpace(changeNote))
            resumen += Strings.OrdersBeforeNote + changeNote.Trim();
        // The summary is hard-cut at 450 characters, so the appended change note may be truncated.
        return resumen.Length <= 450 ? resumen : resumen[..450];
    }

    /// <summary>
    /// Sums all payment amounts; with no payments the sum is 0.
    /// </summary>
    private static decimal PaidTotal(ServiceOrder order)
        => order.Payments.Sum(p => p.Amount);
}
