/*
 * Keeps the service's shared dependencies and size limits, and holds the order list, order save,
 * deposit refund and invoice builder, along with the permission, discount and stock helpers they
 * call. The public methods here check a permission, open their own context from the factory and
 * start a transaction. They then load and change the order, save, commit, write the audit entry
 * and reload the order through LoadOrderAsync. A new order gets a daily order number and its first
 * status. An edited order is guarded by EditVersion, and its lines are rebuilt from the input.
 * Once stock has been deducted, each save passes the new lines on to UpdateStockAsync.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// The constructor, the fields the pieces read, and the helpers they call: order list, save,
/// deposit refund, stock, invoice and permission checks.
/// </summary>
public partial class ServiceOrderService : IServiceOrderService
{
    /// <summary>
    /// The methods shown create and dispose their own context from this factory on each call, so no
    /// context or transaction is shared between calls.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _audit;
    private readonly ISettingsService _settingsService;
    private readonly IAuthService _auth;

    /// <summary>
    /// The three trailing digits left free by DailyOrderNumberBase, which multiplies by 1000.
    /// </summary>
    public const int MaxOrdersPerDay = 999;

    // Upper bounds for a single order line and for a whole order.
    public const decimal MaxLineQuantity = 100_000m;
    /// <summary>
    /// SaveOrderAsync checks against these limits: quantity and unit price per line, the rounded
    /// line total, and the order total and absolute adjustment.
    /// </summary>
    public const decimal MaxLinePrice = 10_000_000m;
    public const decimal MaxLineTotal = 100_000_000m;
    public const decimal MaxOrderTotal = 1_000_000_000m;

    public ServiceOrderService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, ISettingsService settings, IAuthService auth)
    {
        _contextFactory = contextFactory;
        _audit = auditService;
        _settingsService = settings;
        _auth = auth;
    }

    /// <summary>yyyyMMdd × 1000: the day's orders are numbered base + 1 to base + 999.</summary>
    internal static long DailyOrderNumberBase(DateTime date)
        => long.Parse(date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)) * 1000L;

    /// <summary>
    /// Filters are combined with AND, while the search terms are combined with OR. Rows come back
    /// newest Id first, capped at filter.Take, and status and worker names are joined in memory
    /// from dictionaries.
    /// </summary>
    public async Task<List<ServiceOrderListItemDto>> GetOrdersAsync(ServiceOrderFilter filter)
    {
        using var db = await _contextFactory.CreateDbContextAsync();
        var query = db.ServiceOrders.AsNoTracking();
        if (filter.StatusId is int statusId) query = query.Where(o => o.StatusId == statusId);
        if (filter.WorkerId is int workerId) query = query.Where(o => o.WorkerId == workerId);
        // Pending is judged only by ClosedAt being empty, not by the status's IsClosed flag.
        if (filter.PendingOnly) query = query.Where(o => o.ClosedAt == null);
        if (!string.IsNullOrWhiteSpace(filter.Search))
        {
            // The search is trimmed once. It matches the order number as text, customer name,
            // phone, asset type name or any asset value, so "104" finds order 1042 as well as a
            // phone containing 104.
            var search = filter.Search.Trim();
            query = query.Where(o => o.OrderNumber.ToString().Contains(search)
                || (o.Customer != null && (EF.Functions.Like(o.Customer.Name, $"%{search}%") || (o.Customer.Phone != null && o.Customer.Phone.Contains(search))))
                || (o.AssetTypeName != null && EF.Functions.Like(o.AssetTypeName, $"%{search}%"))
                || o.AssetValues.Any(v => v.Value != null && EF.Functions.Like(v.Value, $"%{search}%")));
        }

        // Take comes after the ordering, so the page holds the newest N orders by Id.
        var rows = await query.OrderByDescending(o => o.Id).Take(filter.Take)
            .Select(o => new
            {
                o.Id, o.OrderNumber, o.StatusId, o.WorkerId, o.Total, o.CreatedAt, o.ClosedAt, o.ReworkOfOrderId,
                o.AssetTypeName,
                CustomerName = o.Customer != null ? o.Customer.Name : null,
                CustomerPhone = o.Customer != null ? o.Customer.Phone : null,
                Values = o.AssetValues.OrderBy(v => v.SortOrder).Select(v => v.Value).ToList()
            }).ToListAsync();
        // Every status is loaded, deleted ones included, so old orders still show the name of a
        // status that has since been removed.
        var statuses = await db.ServiceOrderStatuses.AsNoTracking().ToDictionaryAsync(s => s.Id);
        var workers = await db.Workers.AsNoTracking().ToDictionaryAsync(w => w.Id, w => w.Name);

        return rows.Select(o =>
        {
            // A missing status leaves status null, which gives an empty name and the grey fallback
            // colour below.
            statuses.TryGetValue(o.StatusId, out var status);
            // Days are truncated and counted to ClosedAt for closed orders, otherwise to now. An
            // open order created 8.9 days ago gives 8 and counts as overdue, since overdue means
            // more than 7 days.
            var waitingDays = (int)((o.ClosedAt ?? DateTime.UtcNow) - o.CreatedAt).TotalDays;
            return new ServiceOrderListItemDto
            {
                Id = o.Id,
                OrderNumber = o.OrderNumber,
                CustomerName = o.CustomerName ?? string.Empty,
                CustomerPhone = o.CustomerPhone,
                AssetTypeName = o.AssetTypeName ?? string.Empty,
                AssetSummary = string.Join(" · ", o.Values.Where(v => !string.IsNullOrWhiteSpace(v))),
                StatusId = o.StatusId,
                StatusName = status?.Name ?? string.Empty,
                StatusColor = status?.Color ?? "#6b7280",
                IsClosed = status?.IsClosed == true || o.ClosedAt != null,
                IsRework = o.ReworkOfOrderId != null,
                WaitingDays = waitingDays,
                IsOverdue = o.ClosedAt == null && waitingDays > 7,
                WorkerName = o.WorkerId is int id ? workers.GetValueOrDefault(id) : null,
                Total = o.Total,
                CreatedAt = o.CreatedAt
            };
        }).ToList();
    }

    /// <summary>
    /// A new order (Id 0) gets the day's next number and its first status; an edit must carry the
    /// EditVersion it was loaded with, and a closed order is not edited. Lines, materials and
    /// asset values are replaced by the ones sent.
    /// </summary>
    public async Task<ServiceOrder> SaveOrderAsync(ServiceOrder input, int? userId = null, string? userName = null, string? changeNote = null)
    {
        // The permission is checked before anything is read or validated.
        await PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.ServiceOrderManage);
        var newLines = input.Lines.ToList();
        // Validation runs before a context or transaction is opened, so bad input costs no
        // database work.
        if (newLines.Count == 0)
            throw UserErrors.WithText(new ArgumentException("An order needs at least one line."), ServiceOrderKeys.NoLines);
        foreach (var line in newLines)
        {
            if (string.IsNullOrWhiteSpace(line.Name))
                throw UserErrors.WithText(new ArgumentException("Line name required."), ServiceOrderKeys.LineNameRequired);
            // Each bound can pass while the product fails: quantity 20,000 × price 9,000 gives
            // 180,000,000, which is over MaxLineTotal, so the line is refused.
            if (line.Quantity <= 0 || line.Quantity > MaxLineQuantity || line.UnitPrice < 0 || line.UnitPrice > MaxLinePrice
                || Math.Round(line.Quantity * line.UnitPrice, 2) > MaxLineTotal)
                throw UserErrors.WithText(new ArgumentException("Line quantity or price out of range."), ServiceOrderKeys.LineOutOfRange, line.Name);
        }

        await using var db = await _contextFactory.CreateDbContextAsync();
        await using var transaction = await db.Database.BeginTransactionAsync();
        // Id 0 marks a new order; any other Id must name an existing one.
        var isNew = input.Id == 0;
        ServiceOrder order;
        if (isNew)
        {
            // With StatusId 0, the first active, non-deleted, non-closed status by SortOrder then
            // Id is chosen. Otherwise the named status must be active and not deleted, and it may
            // be closed, in which case ClosedAt is set at creation.
            var status = await db.ServiceOrderStatuses
                .Where(s => !s.IsDeleted && s.IsActive && (input.StatusId == 0 ? !s.IsClosed : s.Id == input.StatusId))
                .OrderBy(s => s.SortOrder).ThenBy(s => s.Id).FirstOrDefaultAsync()
                ?? throw UserErrors.WithText(new ArgumentException("No active service order status found."), ServiceOrderKeys.NoInitialStatus);
            // The order number is generated inside this transaction on the same context that saves
            // the order.
            order = new ServiceOrder
            {
                OrderNumber = await GenerateOrderNumberAsync(db),
                StatusId = status.Id,
                CreatedAt = DateTime.UtcNow,
                CreatedByUserId = userId,
                ClosedAt = status.IsClosed ? DateTime.UtcNow : null
            };
            // The first history entry reuses CreatedAt so both times match exactly.
            order.History.Add(new ServiceOrderHistory { StatusId = status.Id, StatusName = status.Name, ChangedAt = order.CreatedAt, UserId = userId, UserName = userName });
            db.ServiceOrders.Add(order);
        }
        else
        {
            // Lines are loaded with their materials so the old ones can be marked for deletion
            // below.
            order = await db.ServiceOrders
                .Include(o => o.Lines).ThenInclude(l => l.Materials)
                .Include(o => o.AssetValues)
                .Include(o => o.Payments)
                .FirstOrDefaultAsync(o => o.Id == input.Id)
                ?? throw UserErrors.WithText(new ArgumentException("Service order not found."), ServiceOrderKeys.NotFound);
            // Closed and invoiced orders are refused before the version check, so a stale edit of
            // a closed order reports Closed rather than Conflict.
            if (order.ClosedAt != null || order.InvoiceId != null)
                throw UserErrors.WithText(new ArgumentException("The order is closed and cannot be edited."), ServiceOrderKeys.Closed);
            // Optimistic check: a form loaded at version 4 after another save raised the order to
            // 5 is refused. A successful save raises the version by one.
            if (input.EditVersion != order.EditVersion)
                throw UserErrors.WithText(new ArgumentException("The order was changed by another user."), ServiceOrderKeys.Conflict);
            order.EditVersion++;
            order.UpdatedAt = DateTime.UtcNow;
            // Every old line is marked Deleted and the collection is emptied. The stock step
            // filters on entry state, so deleted lines do not count there.
            foreach (var old in order.Lines.ToList())
                db.ServiceOrderLines.Remove(old);
            order.Lines.Clear();
        }

        // A customer only has to exist, whereas a worker must also not be deleted.
        if (input.CustomerId is int customerId && !await db.Customers.AnyAsync(c => c.Id == customerId))
            throw UserErrors.WithText(new ArgumentException("Customer not found."), ServiceOrderKeys.CustomerNotFound);
        if (input.WorkerId is int workerId && !await db.Workers.AnyAsync(w => w.Id == workerId && !w.IsDeleted))
            throw UserErrors.WithText(new ArgumentException("Worker not found."), ServiceOrderKeys.WorkerNotFound);

        order.CustomerId = input.CustomerId;
        order.WorkerId = input.WorkerId;
        order.Notes = string.IsNullOrWhiteSpace(input.Notes) ? null : input.Notes.Trim();
        // The adjustment is rounded to cents before its bound is checked, and it may be negative.
        order.Adjustment = Math.Round(input.Adjustment, 2);
        if (Math.Abs(order.Adjustment) > MaxOrderTotal)
            throw UserErrors.WithText(new ArgumentException("Adjustment too large."), ServiceOrderKeys.LineOutOfRange, string.Empty);

        // Material products and part-line products are collected into one lookup for purchase
        // prices.
        var productIds = newLines.SelectMany(l => l.Materials).Select(m => m.ProductId)
            .Concat(newLines.Where(l => l.ProductId != null).Select(l => l.ProductId!.Value)).Distinct().ToList();
        var costs = await db.Products.AsNoTracking().Where(p => productIds.Contains(p.Id)).ToDictionaryAsync(p => p.Id, p => p.PurchasePrice);
        foreach (var line in newLines)
        {
            // Fresh line entities are built from the input rather than attaching it. A non-zero
            // UnitCost that was sent is kept. A zero cost on a part line takes the product's
            // purchase price, and a line with no product keeps the cost it was sent.
            var copy = new ServiceOrderLine
            {
                ServiceItemId = line.ServiceItemId,
                ProductId = line.ProductId,
                WorkerId = line.WorkerId,
                Name = line.Name.Trim(),
                Quantity = Math.Round(line.Quantity, 3),
                UnitPrice = Math.Round(line.UnitPrice, 2),
                UnitCost = line.UnitCost != 0 || line.ProductId is not int partId ? line.UnitCost : costs.GetValueOrDefault(partId),
                MaterialsSet = line.MaterialsSet,
            };
            copy.LineTotal = Math.Round(copy.Quantity * copy.UnitPrice, 2);
            // Materials with a zero or negative quantity are dropped. Material cost follows the
            // same rule as line cost: a sent non-zero value wins, otherwise the purchase price is
            // used.
            foreach (var m in line.Materials.Where(m => m.Quantity > 0))
                copy.Materials.Add(new ServiceOrderMaterial
                {
                    ProductId = m.ProductId,
                    Quantity = Math.Round(m.Quantity, 3),
                    UnitPrice = Math.Round(m.UnitPrice, 2),
                    UnitCost = m.UnitCost != 0 ? m.UnitCost : costs.GetValueOrDefault(m.ProductId)
                });
            order.Lines.Add(copy);
        }
        order.Total = Math.Round(order.Lines.Sum(l => l.LineTotal + l.Materials.Sum(m => Math.Round(m.Quantity * m.UnitPrice, 2))) + order.Adjustment, 2);
        if (order.Total > MaxOrderTotal)
            throw UserErrors.WithText(new ArgumentException("Order total too large."), ServiceOrderKeys.LineOutOfRange, string.Empty);

        // Asset data is applied, then commissions are recalculated with no discount (0,
        // proportional).
        await ApplyAssetDataAsync(order, db, input);
        await RecalculateCommissionsAsync(order, 0m, DiscountScope.Proportional, db);
        // A change note on an edit is recorded as a history entry under the order's current
        // status.
        if (!isNew && !string.IsNullOrWhiteSpace(changeNote))
        {
            var current = await db.ServiceOrderStatuses.FirstAsync(s => s.Id == order.StatusId);
            AddStatusHistory(db, order, current, changeNote, userId, userName);
        }
        // An order whose parts already left the shelf follows its new lines.
        if (order.StockDeductedAt != null)
            await UpdateStockAsync(db, order, userId, false);

        // Lines, history and any stock change are saved and committed together, and the audit
        // entry follows the commit.
        await db.SaveChangesAsync();
        await transaction.CommitAsync();
        await _audit.LogAsync(isNew ? AuditActionType.Create : AuditActionType.EditOrder, nameof(ServiceOrder),
            order.Id.ToString(), $"Service order {order.OrderNumber}");
        // The order is reloaded so the caller gets the full saved graph with new Ids.
        return (await LoadOrderAsync(db, o => o.Id == order.Id))!;
    }

    /// <summary>Gives the order's deposits back: one refund row for what is held.</summary>
    public async Task<ServiceOrder> RefundDepositsAsync(int orderId, string? note = null, int? userId = null, string? userName = null)
    {
        // Besides this manage permission, the refund also needs the void-payment permission, which
        // is checked once the amount is known.
        await PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.ServiceOrderManage);
        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();
        var order = await context.ServiceOrders.Include(o => o.Payments).FirstOrDefaultAsync(o => o.Id == orderId)
            ?? throw UserErrors.WithText(new ArgumentException("Service order not found."), ServiceOrderKeys.NotFound);
        if (order.InvoiceId != null)
            throw UserErrors.WithText(new ArgumentException("The order is closed."), ServiceOrderKeys.Closed);
        // Held is the net sum of all payments, floored at 0. Deposits of 100 and 30 plus an
        // earlier refund of -30 give 100.
        var held = GetPrepaidAmount(order);
        if (held <= 0)
            throw UserErrors.WithText(new ArgumentException("No deposit to refund."), ServiceOrderKeys.NoDeposit);
        // The void permission is checked only after a refundable amount is found, so an order with
        // nothing held reports NoDeposit first.
        await EnsureCanReversePaymentsAsync(userId);
        // A single negative row for the full held amount brings the net sum to 0, so a repeated
        // call throws NoDeposit.
        await AddPaymentEntityAsync(context, order, -held, ServiceOrderPaymentKind.Refund, note, userId, userName);
        order.UpdatedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
        await transaction.CommitAsync();
        await _audit.LogAsync(AuditActionType.EditOrder, nameof(ServiceOrder), order.Id.ToString(), $"#{order.OrderNumber} -{held:N2}");
        return (await LoadOrderAsync(context, o => o.Id == orderId))!;
    }

    /// <summary>
    /// A blank note is stored as null and any other note is trimmed. Each call adds one entry
    /// stamped with the current UTC time.
    /// </summary>
    private static void AddStatusHistory(JalneVikDbContext ctx, ServiceOrder order, ServiceOrderStatus status, string? note, int? userId, string? userName)
    {
        order.History.Add(new ServiceOrderHistory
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

    /// <summary>
    /// Unlike GetPrepaidAmount, this sum is not floored, so refunds can make it negative.
    /// </summary>
    private static decimal GetPaidAmount(ServiceOrder order) => order.Payments.Sum(p => p.Amount);

    /// <summary>Deposits less refunds: what the order holds of the customer's money.</summary>
    private static decimal GetPrepaidAmount(ServiceOrder order) => Math.Max(0m, order.Payments.Sum(p => p.Amount));

    /// <summary>The first-commit pieces call the stock step by this name; ServiceOrderService.StockConsumption writes it.</summary>
    private Task UpdateStockAsync(JalneVikDbContext ctx, ServiceOrder order, int? userId, bool revert)
        => ApplyStockConsumptionAsync(ctx, order, revert, userId);

    /// <summary>
    /// Each of these wrappers checks only the one permission key it names for the given user.
    /// </summary>
    private Task EnsureCanApplyDiscountAsync(int? userId)
        => PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.PosDiscount);

    private Task EnsureCanReversePaymentsAsync(int? userId)
        => PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.CustomerVoidPayment);

    private Task EnsureCanGrantCreditAsync(int? userId)
        => PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.PosCheckoutDebt);

    /// <summary>Money taken now needs an open drawer shift while the drawer is on, as a sale does.</summary>
    private async Task EnsureCashDrawerOpenAsync(int? userId)
    {
        // The drawer setting defaults to true, so the shift check applies when the setting is
        // absent.
        if (!await _settingsService.GetSettingAsync("CashDrawer.IsEnabled", true)) return;
        using var db = await _contextFactory.CreateDbContextAsync();
        // When no user is passed, the shift is looked up for the current signed-in user.
        if (await GetOpenCashDrawerSessionAsync(db, userId ?? _auth.CurrentUser?.Id) == null)
            throw UserErrors.WithText(new InvalidOperationException("Open a cash drawer shift first."), ServiceOrderKeys.DrawerClosed);
    }

    /// <summary>
    /// The labour share of the discount scales the commissions; what lands on the parts is
    /// taken when the invoice books the order.
    /// </summary>
    private Task ApplyDiscountAsync(JalneVikDbContext context, ServiceOrder order, decimal discount, DiscountScope scope)
        => RecalculateCommissionsAsync(order, discount, scope, context);

    /// <summary>
    /// The share of each line's value left after the order discount (1 = no discount), as
    /// RecalculateCommissionsAsync multiplies it.
    /// </summary>
    private static decimal ComputeOrderDiscountAmount(ServiceOrder order, decimal discount, DiscountScope scope)
    {
        // The result is a multiplier. With Proportional, Total 200 and discount 50 give 0.75. It
        // falls back to proportional when there is no labour.
        if (discount <= 0m) return 1m;
        var labour = order.Lines.Where(l => l.ProductId == null).Sum(l => l.LineTotal);
        // Parts cover part lines plus every material, each material rounded to cents.
        var parts = order.Lines.Sum(l => (l.ProductId != null ? l.LineTotal : 0m) + l.Materials.Sum(m => Math.Round(m.Quantity * m.UnitPrice, 2)));
        if (scope == DiscountScope.Proportional || labour <= 0m)
            return order.Total <= 0m ? 1m : Math.Max(0m, (order.Total - discount) / order.Total);
        // ServiceOnly puts the discount on labour first. Any other scope lets parts absorb it
        // first: parts 80, labour 120 and discount 100 put 20 on labour, giving 1 - 20/120 ≈
        // 0.833.
        var onLabour = scope == DiscountScope.ServiceOnly
            ? Math.Min(discount, labour)
            : Math.Min(Math.Max(0m, discount - parts), labour);
        return 1m - onLabour / labour;
    }

    /// <summary>
    /// The invoice of a finished order: one item per line and material. A negative Adjustment adds
    /// to both SubTotal and DiscountAmount (lines 120 + 80 agreed at 180: SubTotal 200, discount
    /// 20, Total 180); a positive one is its own one-piece item with no cost.
    /// </summary>
    private static async Task<Invoice> BuildInvoiceAsync(JalneVikDbContext context, ServiceOrder order, int userId, decimal prepaid, decimal paidNow, decimal debt, decimal discount)
    {
        // A negative adjustment is shown as extra discount. A positive adjustment gives 0 here and
        // becomes an item instead.
        var agreedOff = Math.Max(-order.Adjustment, 0m);
        // Total subtracts only the checkout discount, because order.Total already includes the
        // adjustment. PaidAmount adds deposits held to money taken now, and any remaining debt
        // marks the invoice unpaid and of debt type.
        var invoice = new Invoice
        {
            InvoiceNumber = $"SO-{order.OrderNumber}",
            CustomerId = order.CustomerId,
            UserId = userId,
            Date = DateTime.UtcNow,
            SubTotal = order.Total + agreedOff,
            DiscountAmount = discount + agreedOff,
            DiscountType = discount + agreedOff > 0m ? DiscountType.FixedAmount : DiscountType.None,
            Total = order.Total - discount,
            PaidAmount = prepaid + paidNow,
            IsPaid = debt <= 0m,
            PaymentType = debt > 0m ? PaymentType.Debt : PaymentType.Cash,
            PaymentMethod = PaymentMethod.Cash,
            Status = InvoiceStatus.Completed,
            ServiceOrderId = order.Id,
            OrderType = nameof(ServiceOrder)
        };
        // A positive adjustment becomes one item at zero cost, so it adds revenue without adding
        // cost.
        if (order.Adjustment > 0m)
            invoice.Items.Add(new InvoiceItem
            {
                ProductName = ReturnRules.PriceAdjustmentName,
                Quantity = 1,
                UnitPrice = order.Adjustment,
                OriginalPrice = order.Adjustment,
                CostPrice = 0m,
                Total = order.Adjustment,
                BaseUnitName = string.Empty
            });
        foreach (var line in order.Lines)
        {
            invoice.Items.Add(new InvoiceItem
            {
                ProductId = line.ProductId,
                SourceServiceItemId = line.ServiceItemId,
                ProductName = line.Name,
                Quantity = line.Quantity,
                UnitPrice = line.UnitPrice,
                OriginalPrice = line.UnitPrice,
                CostPrice = line.UnitCost,
                Total = line.LineTotal
            });
            // A material's name falls back to its product's name, found by FindAsync on the same
            // context, and then to "#" plus the product Id.
            foreach (var mat in line.Materials)
                invoice.Items.Add(new InvoiceItem
                {
                    ProductId = mat.ProductId,
                    ProductName = mat.ProductName ?? (await context.Products.FindAsync(mat.ProductId))?.Name ?? $"#{mat.ProductId}",
                    Quantity = mat.Quantity,
                    UnitPrice = mat.UnitPrice,
                    OriginalPrice = mat.UnitPrice,
                    CostPrice = mat.UnitCost,
                    Total = Math.Round(mat.Quantity * mat.UnitPrice, 2)
                });
        }
        return invoice;
    }

    /// <summary>Date as yyyy-MM-dd, numbers invariant, choices as the option's own spelling.</summary>
    private static string NormalizeFieldValue(AssetField field, string value)
    {
        // Invariant culture is used for parsing and output, so stored values do not depend on the
        // machine's regional settings.
        var culture = System.Globalization.CultureInfo.InvariantCulture;
        switch (field.FieldType)
        {
            case AssetFieldType.Number:
                // Commas become dots first, so "12,5" is read as 12.5 and stored as "12.5".
                if (!decimal.TryParse(value.Replace(',', '.'), System.Globalization.NumberStyles.Number, culture, out var number))
                    throw UserErrors.WithText(new ArgumentException($"'{field.Name}' must be a number."), AppErrorDefinitions.InvalidServiceHomeSchedule, field.Name);
                return number.ToString(culture);
            case AssetFieldType.Date:
                // Dates are parsed with invariant rules and stored as yyyy-MM-dd, with any time
                // part dropped.
                if (!DateTime.TryParse(value, culture, System.Globalization.DateTimeStyles.None, out var date))
                    throw UserErrors.WithText(new ArgumentException($"'{field.Name}' must be a date."), AppErrorDefinitions.InvalidServiceHomeSchedule, field.Name);
                return date.ToString("yyyy-MM-dd", culture);
            case AssetFieldType.Choice:
                // Options are stored one per line and trimmed. The match ignores case but returns
                // the option's own spelling, so "red" against the option "Red" is stored as "Red".
                return (field.Options ?? string.Empty)
                    .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .FirstOrDefault(o => string.Equals(o, value, StringComparison.OrdinalIgnoreCase))
                    ?? throw UserErrors.WithText(new ArgumentException($"'{value}' is not an option of '{field.Name}'."), AppErrorDefinitions.InvalidServiceHomeSchedule, field.Name);
            // Other field types are stored exactly as sent.
            default:
                return value;
        }
    }
}
