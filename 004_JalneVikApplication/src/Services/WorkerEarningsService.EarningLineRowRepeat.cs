/*
 * Reports and pays out worker commissions on order lines. Each public method opens its own
 * short-lived context from the factory. Date filters all go through Range, which turns an
 * inclusive local day span into a half-open UTC window. The report, line and payout queries load
 * rows into memory and then filter them by that window. A worker's balance is always lifetime
 * commission minus lifetime payments, both in the report and in PayAsync, which refuses to pay
 * more than that balance and can also record a matching withdrawal from a cash drawer.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class WorkerEarningsService : IWorkerEarningsService
{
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

    /// <summary>
    /// One order line credited to a worker; ClosedAt is nullable, and a null value fails every
    /// window comparison below.
    /// </summary>
    private sealed class EarningLineRow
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

    // Converte o intervalo inclusivo em yyyy-MM-dd (Kind Local) num intervalo UTC semiaberto.
    private static (DateTime FromUtc, DateTime ToExclUtc) Range(DateTime from, DateTime to)
    {
        // Time of day is dropped, so from equal to to gives local midnight of that day through
        // local midnight of the next day, both converted to UTC.
        var fromUtc = DateTime.SpecifyKind(from.Date, DateTimeKind.Local).ToUniversalTime();
        var toUtc = DateTime.SpecifyKind(to.Date.AddDays(1), DateTimeKind.Local).ToUniversalTime();
        return (fromUtc, toUtc);
    }

    public async Task<List<WorkerEarningsDto>> GetEarningsAsync(DateTime from, DateTime to)
    {
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        var (fromUtc, toUtc) = Range(from, to);

        // Every worker's lines and every payment are loaded once and then split per worker in
        // memory, so there is no query per worker.
        var lines = await OrderItemsWithSaleDay(ctx)
            .ToListAsync();

        var payments = await ctx.WorkerPayments.AsNoTracking()
            .Select(p => new { p.WorkerId, p.Amount, p.Date })
            .ToListAsync();

        var workers = await ctx.Workers.AsNoTracking()
            .Where(w => !w.IsDeleted)
            .OrderBy(w => w.Name)
            .ToListAsync();

        var result = new List<WorkerEarningsDto>();
        foreach (var w in workers)
        {
            var items = lines.Where(l => l.WorkerId == w.Id).ToList();
            // Only the period figures use this window; Balance below uses all items, including
            // lines with a null ClosedAt.
            var valid = items.Where(l => l.ClosedAt >= fromUtc && l.ClosedAt < toUtc).ToList();

            var paidAll = payments.Where(p => p.WorkerId == w.Id).Sum(p => p.Amount);
            var paidRange = payments.Where(p => p.WorkerId == w.Id && p.Date >= fromUtc && p.Date < toUtc).Sum(p => p.Amount);

            var dto = new WorkerEarningsDto
            {
                WorkerId = w.Id,
                WorkerName = w.Name,
                IsActive = w.IsActive,
                Orders = valid.Select(l => l.OrderId).Distinct().Count(),
                Sales = valid.Sum(l => l.LineTotal),
                CommissionEarned = valid.Sum(l => l.Commission),
                PaidInPeriod = paidRange,
                Balance = items.Sum(l => l.Commission) - paidAll
            };

            // Active workers are always listed; inactive ones appear only if they had orders or
            // payments in the period or have a nonzero balance.
            if (w.IsActive || dto.Orders > 0 || dto.Balance != 0 || dto.PaidInPeriod != 0)
                result.Add(dto);
        }

        return result;
    }

    public async Task<List<WorkerEarningLineDto>> GetLinesAsync(int workerId, DateTime from, DateTime to)
    {
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        var (fromUtc, toUtc) = Range(from, to);

        // The worker filter runs in the query, while the date window is applied after loading.
        var lines = await OrderItemsWithSaleDay(ctx)
            .Where(x => x.WorkerId == workerId)
            .ToListAsync();

        return lines
            .Where(l => l.ClosedAt >= fromUtc && l.ClosedAt < toUtc)
            .Select(l => new WorkerEarningLineDto
            {
                OrderId = l.OrderId,
                OrderNumber = l.OrderNumber,
                Date = l.ClosedAt!.Value,
                Name = l.Name,
                Quantity = l.Quantity,
                LineTotal = l.LineTotal,
                Commission = l.Commission
            })
            .OrderByDescending(l => l.Date).ThenByDescending(l => l.OrderNumber)
            .ToList();
    }

    public async Task<List<WorkerPayoutDto>> GetPayoutsAsync(int workerId, DateTime from, DateTime to)
    {
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        var (fromUtc, toUtc) = Range(from, to);

        var rows = await ctx.WorkerPayments.AsNoTracking()
            .Where(p => p.WorkerId == workerId)
            .ToListAsync();

        return rows
            .Where(p => p.Date >= fromUtc && p.Date < toUtc)
            .Select(p => new WorkerPayoutDto { Date = p.Date, Amount = p.Amount, UserName = p.UserName, Note = p.Note })
            .OrderByDescending(p => p.Date)
            .ToList();
    }

    public async Task PayAsync(int workerId, decimal amount, string? note = null, int? userId = null, string? userName = null)
    {
        // Permission is checked before any validation or database work.
        await _contextFactory.RequirePermissionAsync(_auth, userId, "Workers");

        // Rounding comes before the check, so an amount that rounds to zero, such as 0.004, is
        // rejected.
        amount = Math.Round(amount, 2);
        if (amount <= 0)
            throw UserErrors.WithText(new ArgumentException("Valor inválido."), "Valor inválido.");

        await using var ctx = await _contextFactory.CreateDbContextAsync();
        // The balance read and the new payment share one transaction, so the check and the insert
        // commit together.
        await using var tx = await ctx.Database.BeginTransactionAsync();

        var worker = await ctx.Workers.FirstOrDefaultAsync(w => w.Id == workerId && !w.IsDeleted);
        if (worker == null) throw UserErrors.WithText(new ArgumentException("Trabalhador não encontrado."), "Trabalhador não encontrado.");

        var items = await OrderItemsWithSaleDay(ctx).Where(x => x.WorkerId == workerId).ToListAsync();
        var earned = items.Sum(l => l.Commission);

        var paid = (await ctx.WorkerPayments.Where(p => p.WorkerId == workerId).ToListAsync()).Sum(p => p.Amount);
        var balance = earned - paid;

        // Example: earned 150, already paid 100, so the balance is 50; asking to pay 60 throws
        // with the worker's name and the 50.
        if (amount > balance)
            throw UserErrors.WithText(new ArgumentException($"{worker.Name} só tem {balance:c2} para receber."), "O trabalhador '{0}' só tem {1:c2} para receber.", worker.Name, balance);

        ctx.WorkerPayments.Add(new WorkerPayment
        {
            WorkerId = workerId,
            Amount = amount,
            Date = DateTime.UtcNow,
            UserId = userId,
            UserName = userName,
            Note = string.IsNullOrWhiteSpace(note) ? null : note.Trim()
        });

        // A drawer movement is attempted only when a user id is known.
        if (userId.HasValue)
        {
            var allowNegativeCash = await _settings.GetSettingAsync("Financeiro.DineroRapidoNegativo", false);
            // With the setting off, only an open session of this user matches; with it on, the
            // first open session of any user matches. If none matches, the payment is still saved
            // with no drawer entry.
            var session = await ctx.CashDrawerSessions.FirstOrDefaultAsync(s => s.ClosedAt == null && (allowNegativeCash || s.UserId == userId.Value));
            if (session != null)
            {
                ctx.CashDrawerTransactions.Add(new CashDrawerTransaction
                {
                    CashDrawerSessionId = session.Id,
                    Amount = -amount,
                    Type = CashDrawerTransactionType.WithdrawalOther,
                    Reason = $"Comissão — {worker.Name}",
                    Date = DateTime.UtcNow,
                    UserId = userId.Value.ToString(),
                    UserName = userName ?? ""
                });
            }
        }

        await ctx.SaveChangesAsync();
        await tx.CommitAsync();

        // Auditing runs after the commit, so a failure here does not undo the payment.
        await _auditService.LogAsync(AuditActionType.WorkerCommissionPaid, "WorkerPayment", workerId.ToString(), $"Pagou {amount:c2} de comissão a {worker.Name}");

    }
}
