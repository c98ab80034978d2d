/*
 * Records, voids and reports a supplier's debt movements: purchase orders, payments and manual
 * debt adjustments, stored through Entity Framework Core. Each method that changes data opens its
 * own context and transaction and calls SupplierLedger.SettleAsync for the supplier before
 * committing. Where a row is added or voided, it is saved first, so settlement sees it. Cash
 * payments that touch the drawer add a negative drawer transaction inside the same transaction,
 * and voiding such a payment can add a positive one back. Audit entries are written after the
 * commit, and the read methods merge the three sources into DebtHistoryItemDto rows.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Application.Common;
using JalneVik.Core.Interfaces;
namespace JalneVik.Application.Services;

public partial class SupplierDebtService : ISupplierDebtService
{
    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// Every method creates its own short-lived context from this factory and disposes it, so no
    /// tracked entities are shared between calls.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IAuthService _authService;
    private readonly ICashDrawerService _cashDrawerService;
    public SupplierDebtService(
        IDbContextFactory<JalneVikDbContext> contextFactory, 
        IAuditService auditService, 
        IAuthService authService,
        ICashDrawerService cashDrawerService,
        IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _authService = authService;
        _cashDrawerService = cashDrawerService;
    }

    public async Task<SupplierPayment> RecordPaymentAsync(
        int supplierId, decimal amount, string notes, int userId,
        JalneVik.Core.Enums.PaymentMethod paymentMethod = JalneVik.Core.Enums.PaymentMethod.Cash,
        bool affectsCashDrawer = true,
        IReadOnlyList<int>? orderIds = null)
    {
        // Rounding happens before validation, so 10.005 becomes 10.01 and is accepted, while 0.004
        // rounds to 0.00 and is rejected.
        amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        if (amount <= 0) throw new ArgumentException(AppTextCatalog.AmountGreaterThan0);

        var user = _authService.CurrentUser;
        if (user == null) throw new UnauthorizedAccessException(_localizer.Get("Error_NotLoggedIn"));

        using var context = await _contextFactory.CreateDbContextAsync();

        CashDrawerSession? currentSession = null;
        // An open drawer session is required only for cash payments that affect the drawer. Other
        // methods, or cash with affectsCashDrawer false, skip the lookup and add no drawer row.
        if (affectsCashDrawer && paymentMethod == JalneVik.Core.Enums.PaymentMethod.Cash)
        {
            currentSession = await _cashDrawerService.GetCurrentSessionAsync(user.Id);
            if (currentSession == null)
                throw new InvalidOperationException(_localizer.Get("Debt_Error_NoOpenSession"));
        }

        // The session lookup runs before the transaction starts, so a missing session fails before
        // anything is written.
        await using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            var supplier = await context.Suppliers.FindAsync(supplierId);
            if (supplier == null) throw new Exception("Supplier_Error_NotFound");

            var payment = new SupplierPayment
            {
                SupplierId = supplierId,
                Amount = amount,
                PaymentMethod = paymentMethod,
                AffectsCashDrawer = affectsCashDrawer,
                PaymentDate = DateTime.UtcNow,
                UserId = user.Id,
                Notes = notes
            };

            context.SupplierPayments.Add(payment);
            // This first save gives the payment its Id, which ChooseAsync and the drawer
            // transaction's SupplierPaymentId both need.
            await context.SaveChangesAsync();

            // Explicitly chosen orders are allocated first; the ledger settles the rest.
            if (orderIds != null && orderIds.Count > 0)
                await SupplierLedger.ChooseAsync(context, payment, orderIds);

            // Settlement runs whether or not orders were chosen. The second save stores whatever
            // SettleAsync changed on the tracked entities.
            await SupplierLedger.SettleAsync(context, supplierId);
            await context.SaveChangesAsync();

            // Cash leaving the drawer: negative amount, linked to the payment.
            if (currentSession != null)
            {
                // The reason text is the localized template formatted with the supplier name.
                // UserId is stored as the user's Id converted to a string.
                context.CashDrawerTransactions.Add(new CashDrawerTransaction
                {
                    CashDrawerSessionId = currentSession.Id,
                    Amount = -amount,
                    Type = CashDrawerTransactionType.SupplierPayment,
                    Reason = string.Format(_localizer.Get("Debt_Log_DrawerOutReason", ""), supplier.Name),
                    Date = DateTime.UtcNow,
                    UserId = user.Id.ToString(),
                    UserName = user.FullName,
                    SupplierPaymentId = payment.Id
                });
                await context.SaveChangesAsync();
            }

            await transaction.CommitAsync();
            // The flag stops the catch block from rolling back an already committed transaction.
            // If the audit call below throws, the payment stays saved and the exception still
            // reaches the caller.
            committed = true;

            // NewBalance is read from the tracked supplier after settlement and saving, so it
            // reflects the state written in this call.
            var payloadSafe = System.Text.Json.JsonSerializer.Serialize(new
            {
                Supplier = supplier.Name,
                Amount = amount,
                NewBalance = supplier.TotalDebt,
                Notes = notes,
                Date = DateTime.UtcNow
            });
            await _auditService.LogExplicitAsync(user.Id, "Suppliers", AuditActionType.SupplierPayment, "SupplierPayment", supplierId.ToString(), _localizer.Get("Debt_Log_PaymentSubject", ""), null, payloadSafe);

            return payment;
        }
        catch (Exception)
        {
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Adds a signed manual adjustment to a supplier's debt; only an amount that rounds to zero is
    /// refused. The adjustment's UserId comes from the userId parameter, while the audit entry uses
    /// the logged-in user.
    /// </summary>
    public async Task AddManualDebtAsync(int supplierId, decimal amount, string reason, int userId)
    {
        var user = _authService.CurrentUser;
        if (user == null) throw new UnauthorizedAccessException(_localizer.Get("Error_NotLoggedIn"));

        amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        if (amount == 0) throw new InvalidOperationException(_localizer.Get("Debt_Error_ZeroAmount"));

        using var context = await _contextFactory.CreateDbContextAsync();
        // There is no try/catch here. An exception leaves the transaction uncommitted, and
        // disposing it through await using rolls it back.
        await using var transaction = await context.Database.BeginTransactionAsync();

        var supplier = await context.Suppliers.FindAsync(supplierId);
        if (supplier == null) throw new Exception("Supplier_Error_NotFound");

        var adjustment = new SupplierDebtAdjustment
        {
            SupplierId = supplierId,
            Amount = amount,
            Reason = reason,
            Date = DateTime.UtcNow,
            UserId = userId
        };
        context.SupplierDebtAdjustments.Add(adjustment);
        await context.SaveChangesAsync();

        await SupplierLedger.SettleAsync(context, supplierId);
        await context.SaveChangesAsync();
        await transaction.CommitAsync();

        var payloadSafe = System.Text.Json.JsonSerializer.Serialize(new
        {
            Supplier = supplier.Name,
            Amount = amount,
            Reason = reason,
            NewBalance = supplier.TotalDebt,
            Date = DateTime.UtcNow
        });
        await _auditService.LogExplicitAsync(user.Id, "Suppliers", AuditActionType.ManualDebtAdded, "SupplierDebtAdjustment", supplierId.ToString(), _localizer.Get("Debt_Log_ManualAdjustSubject", ""), null, payloadSafe);
    }

    /// <summary>
    /// Voiding sets a flag and edits the reason text instead of deleting the row, so the adjustment
    /// still appears in the full history with IsVoided set.
    /// </summary>
    public async Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId)
    {
        var user = _authService.CurrentUser;
        if (user == null) throw new UnauthorizedAccessException(_localizer.Get("Error_NotLoggedIn"));

        using var context = await _contextFactory.CreateDbContextAsync();
        await using var transaction = await context.Database.BeginTransactionAsync();

        var adjustment = await context.SupplierDebtAdjustments
            .FirstOrDefaultAsync(a => a.Id == adjustmentId);
        
        if (adjustment == null) throw new Exception("Debt_Error_AdjustmentNotFound");
        // A second void of the same adjustment is refused, so the void text is never appended
        // twice.
        if (adjustment.IsVoided) throw new InvalidOperationException("Debt_Error_AlreadyVoided");

        var supplier = await context.Suppliers.FindAsync(adjustment.SupplierId);
        if (supplier == null) throw new Exception("Supplier_Error_NotFound");

        adjustment.IsVoided = true;
        // The reason becomes the old text, a newline, and then the formatted void text built from
        // voidReason.
        adjustment.Reason = string.Concat(adjustment.Reason, "\n", string.Format(_localizer.Get("Debt_Log_VoidReason", ""), voidReason), ")");
        await context.SaveChangesAsync();

        await SupplierLedger.SettleAsync(context, supplier.Id);
        await context.SaveChangesAsync();
        await transaction.CommitAsync();

        var payloadSafe = System.Text.Json.JsonSerializer.Serialize(new
        {
            Supplier = supplier.Name,
            Amount = adjustment.Amount,
            VoidReason = voidReason,
            NewBalance = supplier.TotalDebt,
            Date = DateTime.UtcNow
        });
        await _auditService.LogExplicitAsync(user.Id, "Suppliers", AuditActionType.ManualDebtVoided, "SupplierDebtAdjustment", adjustmentId.ToString(), _localizer.Get("Debt_Log_VoidSubject", ""), null, payloadSafe);
    }

    /// <summary>
    /// Returns only adjustments that are not voided, oldest first. AsNoTracking is used because the
    /// results are not saved back.
    /// </summary>
    public async Task<IEnumerable<SupplierDebtAdjustment>> GetManualDebtsAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.SupplierDebtAdjustments
            .AsNoTracking()
            .Where(a => a.SupplierId == supplierId && !a.IsVoided)
            .OrderBy(a => a.Date)
            .ToListAsync();
    }

    /// <summary>
    /// Builds the full history, including cancelled or deleted orders and voided payments and
    /// adjustments. Each of these is flagged rather than dropped.
    /// </summary>
    public async Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        var orders = await context.PurchaseOrders
            .AsNoTracking()
            .Where(o => o.SupplierId == supplierId)
            .Select(o => new {
                o.Id, o.OrderDate, o.OrderNumber, o.Total, o.PaidAmount, o.Notes, o.Status, o.PaymentMethod
            })
            .ToListAsync();

        // Only open orders carry a settlement state. Remaining never goes negative, so Total 100
        // with Paid 120 shows 0 remaining and counts as paid. Cancelled and deleted orders are
        // flagged as voided.
        var orderHistory = orders.Select(o => {
            // Orders in any status other than Completed get IsPaid false, zero paid and remaining
            // amounts, and a null SettlementStatus.
            var open = o.Status == PurchaseOrderStatus.Completed;
            return new DebtHistoryItemDto
            {
                Id = o.Id,
                Date = o.OrderDate,
                Type = _localizer.Get("Common_Purchase"),
                Reference = o.OrderNumber,
                Amount = o.Total,
                Notes = o.Notes,
                InvoiceId = o.Id,
                IsVoided = o.Status == PurchaseOrderStatus.Cancelled || o.Status == PurchaseOrderStatus.Deleted,
                PaymentMethod = o.PaymentMethod,
                // Only open orders carry a settlement state.
                IsPaid = open && o.PaidAmount >= o.Total,
                PaidAmount = open ? o.PaidAmount : 0m,
                RemainingAmount = open ? Math.Max(0m, o.Total - o.PaidAmount) : 0m,
                SettlementStatus = open ? LedgerText.Status(o.Total, o.PaidAmount) : null
            };
        }).ToList();

        // Maps payment Id to its Settles value. GetValueOrDefault below yields the type's default
        // for payments missing from the map.
        var settlesPayments = await SettledByReferenceAsync(context, supplierId);

        var payments = await context.SupplierPayments
            .AsNoTracking()
            .Where(p => p.SupplierId == supplierId)
            .ToListAsync();
        // MovedDrawerCash is true only for payment Ids contained in the set returned here for
        // these payments.
        var movedDrawerCash = await DrawerCash.LeftAsync(context, payments);
        // Payment amounts are negated so they reduce the debt shown beside order totals. Every
        // payment row is marked IsPaid.
        var paymentHistory = payments.Select(p => new DebtHistoryItemDto
        {
            Id = p.Id, Date = p.PaymentDate, Type = _localizer.Get("Debt_Movement_SupplierPayment"), Reference = _localizer.Get("Payment_Reference_Out"),
            Amount = -p.Amount, Notes = p.Notes, InvoiceId = null, IsPaid = true, IsVoided = p.IsVoided,
            PaymentMethod = p.PaymentMethod,
            Settles = settlesPayments.GetValueOrDefault(p.Id),
            MovedDrawerCash = movedDrawerCash.Contains(p.Id)
        }).ToList();

        var adjustments = (await context.SupplierDebtAdjustments
            .AsNoTracking()
            .Where(a => a.SupplierId == supplierId)
            .ToListAsync())
            .Select(MapAdjustment)
            .ToList();

        // OrderByDescending is a stable sort, so rows with equal dates keep the concatenation
        // order: orders, then payments, then adjustments.
        return orderHistory.Concat(paymentHistory).Concat(adjustments).OrderByDescending(h => h.Date).ToList();
    }

    /// <summary>
    /// Kind picks the label: credit, debit, and every other kind falls back to the initial label. A
    /// zero or negative amount counts as paid and carries no paid or remaining amount. For example,
    /// Amount 50 with PaidAmount 20 gives Remaining 30 and a status. The same row voided gives
    /// Remaining 0 and a null status but still shows PaidAmount 20.
    /// </summary>
    private DebtHistoryItemDto MapAdjustment(SupplierDebtAdjustment a)
    {
        return new DebtHistoryItemDto
        {
            Id = a.Id,
            Date = a.Date,
            Type = _localizer.Get(a.Kind == JalneVik.Core.Entities.SupplierDebtAdjustment.KindCredit
                ? "Common_Credit" : a.Kind == JalneVik.Core.Entities.SupplierDebtAdjustment.KindDebit
                    ? "Common_Debit" : "Common_Initial"),
            Reference = LedgerText.LineText(a.Kind, a.Reason, key => _localizer.Get(key)),
            Amount = a.Amount,
            Notes = LedgerText.LineText(a.Kind, a.Reason, key => _localizer.Get(key)),
            InvoiceId = null,
            IsPaid = a.Amount <= 0 || a.PaidAmount >= a.Amount,
            IsVoided = a.IsVoided,
            PaidAmount = a.Amount > 0 ? a.PaidAmount : 0m,
            RemainingAmount = a.Amount > 0 && !a.IsVoided ? Math.Max(0m, a.Amount - a.PaidAmount) : 0m,
            SettlementStatus = a.Amount > 0 && !a.IsVoided ? LedgerText.Status(a.Amount, a.PaidAmount) : null
        };
    }

    /// <summary>
    /// Builds the statement from on-account orders only, as filtered by SupplierLedger.OnAccount.
    /// Voided payments and voided adjustments are left out, and rows are sorted oldest first.
    /// </summary>
    public async Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        var orders = await SupplierLedger.OnAccount(context.PurchaseOrders.AsNoTracking(), supplierId)
            .ToListAsync();
        // Cash expenses are looked up per order Id. Orders with no entry get 0 from
        // GetValueOrDefault below.
        var cashExpenses = await SupplierLedger.CashExpensesAsync(context, SupplierLedger.OnAccount(context.PurchaseOrders, supplierId));

        var orderRows = orders.Select(o => {
            var cashExpense = cashExpenses.GetValueOrDefault(o.Id);
            // The cash expense is removed from both total and paid, each floored at zero. For
            // example, Total 100, PaidAmount 50 and cash expense 30 give entry debt 70, settled 20
            // and remaining 50. A cash expense of 120 gives entry debt 0, and the order shows as
            // paid.
            var entryDebt = Math.Max(0m, o.Total - cashExpense);
            var settled = Math.Max(0m, o.PaidAmount - cashExpense);
            return new DebtHistoryItemDto
            {
                Id = o.Id,
                Date = o.ReceivedDate ?? o.OrderDate,
                Type = _localizer.Get("Common_Purchase"),
                Reference = o.OrderNumber,
                Amount = entryDebt,
                Notes = o.Notes,
                InvoiceId = o.Id,
                PaymentMethod = o.PaymentMethod,
                PaidAmount = settled,
                RemainingAmount = Math.Max(0m, entryDebt - settled),
                SettlementStatus = LedgerText.Status(entryDebt, settled),
                IsPaid = entryDebt - settled <= 0
            };
        }).ToList();

        var settlesPayments = await SettledByReferenceAsync(context, supplierId);

        var payments = (await context.SupplierPayments
            .AsNoTracking()
            .Where(p => p.SupplierId == supplierId && !p.IsVoided)
            .ToListAsync())
            .Select(p => new DebtHistoryItemDto {
                Id = p.Id, Date = p.PaymentDate,
                Type = _localizer.Get("Debt_Movement_SupplierPayment"),
                Reference = _localizer.Get("Payment_Reference_Out"),
                Amount = -p.Amount, Notes = p.Notes,
                PaymentMethod = p.PaymentMethod,
                Settles = settlesPayments.GetValueOrDefault(p.Id)
            });

        var adjustments = (await context.SupplierDebtAdjustments
            .AsNoTracking()
            .Where(a => a.SupplierId == supplierId && !a.IsVoided)
            .ToListAsync())
            .Select(MapAdjustment);

        // Sorted ascending, so reading top to bottom follows the debt as it built up. Equal dates
        // keep the orders, payments and adjustments order.
        return orderRows.Concat(payments).Concat(adjustments).OrderBy(h => h.Date).ToList();
    }

    /// <summary>
    /// Runs settlement alone inside a transaction, with no audit entry. It can be called to bring a
    /// supplier's stored figures back in line with its rows.
    /// </summary>
    public async Task RecalculateDebtAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        await using var transaction = await context.Database.BeginTransactionAsync();
        await SupplierLedger.SettleAsync(context, supplierId);
        await context.SaveChangesAsync();
        await transaction.CommitAsync();
    }

    /// <summary>
    /// A missing supplier yields 0 from FirstOrDefaultAsync, the same result as a supplier with no
    /// debt.
    /// </summary>
    public async Task<decimal> GetCurrentBalanceAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Suppliers
            .AsNoTracking()
            .Where(s => s.Id == supplierId)
            .Select(s => s.TotalDebt)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Voids a payment and, when cash left the drawer for it, puts the amount back. The session
    /// used is the current user's open session at void time, not necessarily the one the cash left
    /// from.
    /// </summary>
    public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null)
    {
        var user = _authService.CurrentUser;
        if (user == null) throw new UnauthorizedAccessException(_localizer.Get("Error_NotLoggedIn"));

        using var context = await _contextFactory.CreateDbContextAsync();
        var currentSession = await _cashDrawerService.GetCurrentSessionAsync(user.Id);
        await using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            var payment = await context.SupplierPayments.FindAsync(paymentId);
            if (payment == null) throw new ArgumentException("Debt_Error_PaymentNotFound");
            if (payment.IsVoided) throw new InvalidOperationException("Debt_Error_AlreadyVoided");

            var returnCash = currentSession != null
                && (await DrawerCash.LeftAsync(context, new[] { payment })).Contains(payment.Id);
            if (returnCash)
            {
                // The positive amount offsets the negative drawer row written when the payment was
                // recorded. It is linked to the same payment through SupplierPaymentId.
                context.CashDrawerTransactions.Add(new CashDrawerTransaction
                {
                    CashDrawerSessionId = currentSession!.Id, Amount = payment.Amount,
                    Type = CashDrawerTransactionType.VoidSupplierPayment,
                    Reason = string.Format(_localizer.Get("Drawer_Reason_SupplierPaymentReturn", ""), payment.Id, reason),
                    Date = DateTime.UtcNow, UserId = user.Id.ToString(), UserName = user.FullName, SupplierPaymentId = payment.Id
                });
            }
            payment.IsVoided = true;
            var timestampText = DateTime.UtcNow.ToString(JalneVik.Core.Constants.BusinessConstants.UiTimestampFormat);
            // The message holds the user's name, a UTC timestamp in the UI format, and the reason.
            // It replaces empty notes or is added on a new line.
            var voidMessage = $"[{user.FullName}, {timestampText}] - {reason})";
            if (string.IsNullOrEmpty(payment.Notes)) payment.Notes = voidMessage;
            else payment.Notes += $"\n{voidMessage}";
            // The void flag and drawer row are saved before settlement, so SettleAsync runs with
            // the payment already marked voided.
            await context.SaveChangesAsync();

            await SupplierLedger.SettleAsync(context, payment.SupplierId);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();
            committed = true;

            // Unlike the other audit calls, the payload here is the plain reason text rather than
            // a JSON object.
            await _auditService.LogExplicitAsync(
                user.Id,
                "Suppliers",
                AuditActionType.SupplierPaymentVoided,
                "SupplierPayment",
                paymentId.ToString(),
                _localizer.Get("Debt_Log_PaymentVoidSubject", ""),
                null,
                reason);
        }
        catch (Exception)
        {
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }
}
