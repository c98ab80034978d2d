/*
 * Computes each non-deleted worker's commission, sales and payouts from the order-line rows of
 * QueryOrderRows and from WorkerPayments, and records new payouts. Every public method turns the
 * chosen local date range into a half-open UTC range with ToUtcRange, opens its own short-lived
 * context from the factory, loads rows, and then filters and sums in memory. Period figures use
 * only rows inside the range, while the owed balance always uses every row and payment. PayAsync
 * recomputes that balance itself, adds the payment and an optional cash-drawer expense in one
 * transaction, and writes the audit entry after the commit.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services;

/// <summary>
/// Calcula el saldo (crédito) de cada repartidor cruzando las comisiones que generó con los pagos que le hiciste.
/// La comisión se reconoce al CERRAR el pedido, así el monto coincide con el rango de fechas.
/// </summary>
public partial class WorkerEarningsService : IWorkerEarningsService
{
    /// <summary>
    /// Each call creates and disposes its own context from this factory, so no tracked entities are
    /// shared between calls.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly ISettingsService _settings;
    private readonly IAuthService _auth;

    public WorkerEarningsService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, ISettingsService settings, IAuthService auth)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
        _settings = settings;
        _auth = auth;
    }

    // El rango llega como hora LOCAL (elegida en el filtro). Los pedidos y pagos se guardan en UTC, así que convertimos.
    private static (DateTime from, DateTime to) ToUtcRange(DateTime from, DateTime to)
    {
        var utcFrom = DateTime.SpecifyKind(from.Date, DateTimeKind.Local).ToUniversalTime();
        var utcTo = DateTime.SpecifyKind(to.Date.AddDays(1), DateTimeKind.Local).ToUniversalTime();
        return (utcFrom, utcTo);
    }

    public async Task<List<WorkerEarningsDto>> GetEarningsAsync(DateTime from, DateTime to)
    {
        var (utcFrom, utcTo) = ToUtcRange(from, to);
        using var context = await _contextFactory.CreateDbContextAsync();

        // All rows for every worker are loaded once and grouped per worker in the loop below,
        // rather than queried per worker.
        var closed = await QueryOrderRows(context).ToListAsync();

        var payments = await context.WorkerPayments.AsNoTracking()
            .Select(p => new { p.WorkerId, p.Amount, p.Date })
            .ToListAsync();

        var workers = await context.Workers.AsNoTracking().Where(w => !w.IsDeleted).OrderBy(w => w.Name).ToListAsync();

        var result = new List<WorkerEarningsDto>();
        foreach (var worker in workers)
        {
            // Rows are order lines, so one order can appear several times here.
            var row = closed.Where(o => o.WorkerId == worker.Id).ToList();
            var inPeriod = row.Where(o => o.ClosedAt >= utcFrom && o.ClosedAt < utcTo).ToList();
            var totalPaid = payments.Where(p => p.WorkerId == worker.Id).Sum(p => p.Amount);

            var dto = new WorkerEarningsDto
            {
                WorkerId = worker.Id,
                WorkerName = worker.Name,
                IsActive = worker.IsActive,
                Orders = inPeriod.Select(o => o.OrderId).Distinct().Count(),
                Sales = inPeriod.Sum(o => o.LineTotal),
                CommissionEarned = inPeriod.Sum(o => o.Commission),
                PaidInPeriod = payments.Where(p => p.WorkerId == worker.Id && p.Date >= utcFrom && p.Date < utcTo).Sum(p => p.Amount),
                Balance = row.Sum(o => o.Commission) - totalPaid
            };

            // Mostramos repartidores activos y, también, desactivados que tengan movimiento o saldo.
            if (worker.IsActive || dto.Orders > 0 || dto.Balance != 0 || dto.PaidInPeriod != 0)
            {
                result.Add(dto);
            }
        }
        return result;
    }

    public async Task<List<WorkerEarningLineDto>> GetLinesAsync(int workerId, DateTime from, DateTime to)
    {
        var (utcFrom, utcTo) = ToUtcRange(from, to);
        using var context = await _contextFactory.CreateDbContextAsync();

        // The worker filter is applied in the query, but the date filter runs in memory after
        // loading.
        var rows = await QueryOrderRows(context)
            .Where(o => o.WorkerId == workerId)
            .ToListAsync();

        return rows
            .Where(o => o.ClosedAt >= utcFrom && o.ClosedAt < utcTo)
            .Select(o => new WorkerEarningLineDto
            {
                OrderId = o.OrderId,
                OrderNumber = o.OrderNumber.ToString(),
                Date = o.ClosedAt!.Value,
                Name = o.Name,
                Quantity = o.Quantity,
                LineTotal = o.LineTotal,
                Commission = o.Commission
            })
            .OrderByDescending(l => l.Date).ThenByDescending(l => l.OrderNumber).ToList();
    }

    public async Task<List<WorkerPayoutDto>> GetPayoutsAsync(int workerId, DateTime from, DateTime to)
    {
        var (utcFrom, utcTo) = ToUtcRange(from, to);
        using var context = await _contextFactory.CreateDbContextAsync();

        var payments = await context.WorkerPayments.AsNoTracking()
            .Where(p => p.WorkerId == workerId)
            .ToListAsync();

        // All of the worker's payments are loaded, and only those dated within [utcFrom, utcTo)
        // are returned, newest first.
        return payments.Where(p => p.Date >= utcFrom && p.Date < utcTo).Select(p => new WorkerPayoutDto { Date = p.Date, Amount = p.Amount, UserName = p.UserName, Note = p.Note }).OrderByDescending(p => p.Date).ToList();
    }

    public async Task PayAsync(int workerId, decimal amount, string? note = null, int? userId = null, string? userName = null)
    {
        await PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.ServiceOrderManage);

        // Rounding comes before the zero check, so an input such as 0.004 becomes 0 and is
        // rejected. Math.Round uses banker's rounding by default at the midpoint.
        amount = Math.Round(amount, 2);
        if (amount <= 0) throw UserErrors.WithText(new ArgumentException("El monto entregado debe ser mayor a cero."), "Indica un monto mayor a cero.");

        using var context = await _contextFactory.CreateDbContextAsync();
        // Transacción para que el crédito leído y el pago guardado sean atómicos.
        using var transaction = await context.Database.BeginTransactionAsync();

        // Deleted workers are treated as not found, so they can't receive payouts.
        var worker = await context.Workers.FirstOrDefaultAsync(w => w.Id == workerId && !w.IsDeleted);
        if (worker == null) throw UserErrors.WithText(new ArgumentException("Repartidor no encontrado."), "No se encontró el repartidor.");

        // El crédito pendiente se calcula al momento de pagar (no confiamos en el valor mostrado en pantalla).
        var closed = await QueryOrderRows(context)
            .Where(o => o.WorkerId == workerId)
            .ToListAsync();
        var paydOut = await context.WorkerPayments
            .Where(p => p.WorkerId == workerId)
            .ToListAsync();

        var totalCommission = closed.Sum(o => o.Commission);
        var totalPaydOut = paydOut.Sum(p => p.Amount);
        // The credit is the same all-time figure as Balance in GetEarningsAsync, recomputed from
        // the database at payment time.
        var credit = totalCommission - totalPaydOut;

        // An amount equal to the credit is allowed and leaves the balance at exactly zero. For
        // example, commission 150 and paid 100 give a credit of 50, so 50 passes and 60 throws.
        // When the credit is zero or negative, every positive amount is rejected.
        if (amount > credit)
        {
            throw UserErrors.WithText(
                new ArgumentException($"{worker.Name}: el monto excede el crédito pendiente (${credit:N2})."),
                "El monto entregado excede el crédito pendiente de {0} (${1:N2}).",
                worker.Name, credit);
        }

        context.WorkerPayments.Add(new WorkerPayment
        {
            WorkerId = workerId,
            Amount = amount,
            Date = DateTime.UtcNow,
            UserId = userId,
            UserName = userName,
            Note = string.IsNullOrWhiteSpace(note) ? null : note.Trim()
        });

        // Registramos la salida de dinero en una caja abierta: la del usuario que hace el pago o, según el ajuste, cualquiera.
        if (userId.HasValue)
        {
            // When this setting is true, any open session qualifies. When it is false, only a
            // session opened by the paying user qualifies.
            var hasCashDrawer = await _settings.GetSettingAsync<bool>(SettingsKeys.CashDrawerIsShared, false);
            var activeSession = await context.CashDrawerSessions
                .FirstOrDefaultAsync(s => s.ClosedAt == null && (hasCashDrawer || s.UserId == userId.Value));

            // When no open session matches, the payment is still recorded without a drawer
            // transaction.
            if (activeSession != null)
            {
                context.CashDrawerTransactions.Add(new CashDrawerTransaction
                {
                    CashDrawerSessionId = activeSession.Id,
                    Amount = -amount,
                    Type = CashDrawerTransactionType.Expense,
                    Reason = "Pago a repartidor: " + worker.Name,
                    Date = DateTime.UtcNow,
                    UserId = userId.Value.ToString(),
                    UserName = userName ?? "Sistema"
                });
            }
        }

        // The payment and the drawer expense are saved together. If saving or committing throws,
        // disposing the transaction rolls both back.
        await context.SaveChangesAsync();
        await transaction.CommitAsync();

        // The audit entry is written only after the commit, so an audit failure cannot undo a
        // payout that is already stored.
        await _auditService.LogAsync(
            AuditActionType.EditOrder,
            "Worker",
            workerId.ToString(),
            $"Pago a repartidor registrado por ${amount:N2} para {worker.Name}.");
    }

    // Lines of closed, invoiced service orders that carry a worker's commission: an order closed
    // without a sale (cancelled) earns none, as the service report counts it.
    private static IQueryable<OrderEarningRow> QueryOrderRows(JalneVikDbContext context) =>
        context.ServiceOrderLines.AsNoTracking()
            .Where(l => l.CommissionWorkerId != null)
            .Join(context.ServiceOrders.Where(o => o.ClosedAt != null && o.InvoiceId != null), l => l.ServiceOrderId, o => o.Id, (l, o) => new OrderEarningRow
            {
                WorkerId = l.CommissionWorkerId!.Value,
                OrderId = o.Id,
                OrderNumber = o.OrderNumber,
                ClosedAt = o.ClosedAt,
                Name = l.Name,
                Quantity = l.Quantity,
                LineTotal = l.LineTotal,
                Commission = l.CommissionAmount
            });

    /// <summary>
    /// This is one order line attributed to a worker, the shape QueryOrderRows projects into.
    /// ClosedAt is nullable, and every method filters on it before use.
    /// </summary>
    private sealed class OrderEarningRow
    {
        public int WorkerId { get; set; }
        public int OrderId { get; set; }
        public long OrderNumber { get; set; }
        public DateTime? ClosedAt { get; set; }
        public string Name { get; set; } = string.Empty;
        public decimal Quantity { get; set; }
        public decimal LineTotal { get; set; }
        public decimal Commission { get; set; }
    }
}
