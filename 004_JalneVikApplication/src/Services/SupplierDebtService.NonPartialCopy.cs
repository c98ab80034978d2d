/*
 * Keeps each supplier's running TotalDebt in step with payments, manual debt adjustments and their
 * voids, and builds read-only views from purchase orders, payments and adjustments. Every method
 * opens its own short-lived context from the factory, so no tracked entities carry over between
 * calls. Recording and voiding a payment run inside a database transaction and, for cash paid from
 * the drawer, also write a cash drawer transaction linked to the payment. The audit entry is
 * written only after the commit. The write methods move TotalDebt by each amount, while
 * RecalculateDebtAsync rebuilds it from every stored purchase order plus the non-voided payments
 * and adjustments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Payments lower the debt, manual adjustments raise it by their signed amount, and voiding either
/// one reverses its effect on TotalDebt.
/// </summary>
public class SupplierDebtService : ISupplierDebtService
{
    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// A factory rather than one context, so each async operation gets its own context and disposes
    /// it at the end of the method.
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
        int supplierId,
        decimal amount,
        string notes,
        int userId,
        PaymentMethod paymentMethod = PaymentMethod.Cash,
        bool affectsCashDrawer = true)
    {
        // Every write path needs a signed-in user, because the payment, the drawer entry and the
        // audit log all take their user from here.
        var currentUser = _authService.CurrentUser
                          ?? throw new UnauthorizedAccessException(_localizer.Get("SupplierDebt_Legacy_232"));
        
        using var context = await _contextFactory.CreateDbContextAsync();

        CashDrawerSession? session = null;
        // The drawer session is only needed when cash leaves the drawer, so other payment methods
        // skip the lookup.
        if (affectsCashDrawer && paymentMethod == PaymentMethod.Cash)
        {
            session = await _cashDrawerService.GetCurrentSessionAsync(currentUser.Id);
        }

        // This check runs before the transaction opens, so a missing session fails without writing
        // anything.
        if (affectsCashDrawer && paymentMethod == PaymentMethod.Cash && session == null)
        {
            throw new InvalidOperationException(_localizer.Get("SupplierDebt_Legacy_233"));
        }

        // The payment, the debt change and the drawer entry commit together or not at all.
        using var transaction = await context.Database.BeginTransactionAsync();
        try
        {
            var supplier = await context.Suppliers.FindAsync(supplierId);
            if (supplier == null) throw new Exception("Supplier not found");

            var payment = new SupplierPayment
            {
                SupplierId = supplierId,
                Amount = amount,
                PaymentMethod = paymentMethod,
                AffectsCashDrawer = affectsCashDrawer,
                PaymentDate = DateTime.UtcNow,
                UserId = currentUser.Id,
                Notes = notes
            };
            context.SupplierPayments.Add(payment);

            // No bound is placed on amount, so paying 700 against a debt of 500 leaves TotalDebt
            // at -200.
            supplier.TotalDebt -= amount;

            // This first save generates payment.Id, which the drawer transaction below needs for
            // its SupplierPaymentId link.
            await context.SaveChangesAsync();

            // Sync with Cash Drawer
            if (session != null)
            {
                // A negative amount records cash leaving the drawer; paying 200 writes -200 to the
                // session.
                var transactionRecord = new CashDrawerTransaction
                {
                    CashDrawerSessionId = session.Id,
                    Amount = -amount,
                    Type = CashDrawerTransactionType.PayoutCashPayment,
                    Reason = string.Format(_localizer.Get("SupplierDebt_Legacy_234", "en"), supplier.Name),
                    Date = DateTime.UtcNow,
                    UserId = currentUser.Id.ToString(),
                    UserName = currentUser.FullName,
                    SupplierPaymentId = payment.Id
                };
                context.CashDrawerTransactions.Add(transactionRecord);
                await context.SaveChangesAsync();
            }

            // Only after this commit is the payment permanent; any exception before it reaches the
            // catch and rolls back.
            await transaction.CommitAsync();
            
            // The JSON snapshot holds the debt after the payment, so a debt of 500 less 200 is
            // logged as NewDebt 300.
            var jsonAfter = System.Text.Json.JsonSerializer.Serialize(new { SupplierName = supplier.Name, Amount = amount, NewDebt = supplier.TotalDebt, Notes = notes, Date = DateTime.UtcNow });
            await _auditService.LogExplicitAsync(currentUser.Id, "User", AuditActionType.SupplierDebtPayment, "Supplier", supplierId.ToString(), _localizer.Get("SupplierDebt_Legacy_235", "en"), null, jsonAfter);

            return payment;
        }
        catch (Exception)
        {
            // Rollback undoes both saves, so no payment stays without its debt change or drawer
            // entry.
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Adds a signed adjustment to the supplier's debt without a drawer entry or an explicit
    /// transaction.
    /// </summary>
    public async Task AddManualDebtAsync(int supplierId, decimal amount, string reason, int userId)
    {
        var currentUser = _authService.CurrentUser
                          ?? throw new UnauthorizedAccessException(_localizer.Get("SupplierDebt_Legacy_232"));
        
        using var context = await _contextFactory.CreateDbContextAsync();
        // The adjustment row and the debt change go out in the one SaveChangesAsync below.
        var supplier = await context.Suppliers.FindAsync(supplierId) ?? throw new Exception("Supplier not found");
        // The adjustment stores the userId argument, while the audit entry below uses the
        // signed-in user's id.
        var adjustment = new SupplierDebtAdjustment
        {
            SupplierId = supplierId,
            Amount = amount,
            Reason = reason,
            Date = DateTime.UtcNow,
            UserId = userId
        };
        context.SupplierDebtAdjustments.Add(adjustment);
        // A positive amount raises the debt and a negative one lowers it; 150 on a debt of 900
        // gives 1050.
        supplier.TotalDebt += amount;
        await context.SaveChangesAsync();
        
        var jsonAfter = System.Text.Json.JsonSerializer.Serialize(new { SupplierName = supplier.Name, Amount = amount, Reason = reason, NewDebt = supplier.TotalDebt, Date = DateTime.UtcNow });
        await _auditService.LogExplicitAsync(currentUser.Id, "User", AuditActionType.SupplierDebtCreated, "Supplier", supplierId.ToString(), _localizer.Get("Debt_ManualEntryAudit", "en"), null, jsonAfter);
    }

    /// <summary>
    /// Reverses one manual adjustment by taking its amount back off the supplier's debt and
    /// flagging it voided.
    /// </summary>
    public async Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId)
    {
        var currentUser = _authService.CurrentUser
                          ?? throw new UnauthorizedAccessException(_localizer.Get("Customer_Legacy_088"));
        
        using var context = await _contextFactory.CreateDbContextAsync();
        var adjustment = await context.SupplierDebtAdjustments.FirstOrDefaultAsync(a => a.Id == adjustmentId);
        if (adjustment == null) throw new Exception("Debt adjustment not found");
        // This guard stops a second void from subtracting the same amount twice.
        if (adjustment.IsVoided) throw new InvalidOperationException("Debt adjustment already voided.");
        
        var supplier = await context.Suppliers.FindAsync(adjustment.SupplierId);
        if (supplier == null) throw new Exception("Supplier not found");
        
        // Subtracting the signed amount undoes the earlier addition; voiding a 150 adjustment
        // takes a debt of 1050 back to 900.
        supplier.TotalDebt -= adjustment.Amount;
        adjustment.IsVoided = true;
        // The void reason is appended to the original reason, so the adjustment keeps both texts.
        adjustment.Reason += $" [{string.Format(_localizer.Get("Debt_VoidedByReason", "en"), voidReason)}]";
        await context.SaveChangesAsync();
        
        var jsonAfter = System.Text.Json.JsonSerializer.Serialize(new { SupplierName = supplier.Name, AmountDeducted = adjustment.Amount, Reason = voidReason, NewDebt = supplier.TotalDebt, Date = DateTime.UtcNow });
        await _auditService.LogExplicitAsync(currentUser.Id, "User", AuditActionType.SupplierDebtVoided, "SupplierDebtAdjustment", adjustmentId.ToString(), _localizer.Get("Debt_ManualEntryVoidAudit", "en"), null, jsonAfter);
    }

    /// <summary>
    /// Lists a supplier's active manual adjustments, oldest first.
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
    /// Merges purchase orders, payments and adjustments into one list, newest first, including
    /// voided entries with IsVoided set.
    /// </summary>
    public async Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        // Every purchase order is listed; cancelled and deleted orders are flagged as voided
        // rather than left out.
        var invoices = await context.PurchaseOrders
            .AsNoTracking()
            .Where(po => po.SupplierId == supplierId)
            .Select(po => new DebtHistoryItemDto
            {
                Id = po.Id,
                Date = po.OrderDate,
                Type = _localizer.Get("SupplierDebt_Legacy_236"),
                Reference = po.OrderNumber,
                Amount = po.Total,
                Notes = po.Notes,
                InvoiceId = po.Id,
                IsVoided = po.Status == PurchaseOrderStatus.Cancelled || po.Status == PurchaseOrderStatus.Deleted,
                PaymentMethod = po.PaymentMethod
            })
            .ToListAsync();

        // Payments carry a negated amount, so a payment of 200 shows as -200 next to positive
        // order totals.
        var payments = await context.SupplierPayments
            .AsNoTracking()
            .Where(p => p.SupplierId == supplierId)
            .Select(p => new DebtHistoryItemDto
            {
                Id = p.Id,
                Date = p.PaymentDate,
                Type = _localizer.Get("Debt_Legacy_030"),
                Reference = _localizer.Get("SupplierDebt_Legacy_237"),
                Amount = -p.Amount, // Negative signals a payment
                Notes = p.Notes,
                InvoiceId = null,
                IsVoided = p.IsVoided,
                PaymentMethod = p.PaymentMethod
            })
            .ToListAsync();

        // Adjustments use their reason as both Reference and Notes, and leave PaymentMethod unset.
        var adjustments = await context.SupplierDebtAdjustments
            .AsNoTracking()
            .Where(a => a.SupplierId == supplierId)
            .Select(a => new DebtHistoryItemDto
            {
                Id = a.Id,
                Date = a.Date,
                Type = _localizer.Get("Debt_ManualEntryType"),
                Reference = a.Reason,
                Amount = a.Amount,
                Notes = a.Reason,
                InvoiceId = null,
                IsVoided = a.IsVoided
            })
            .ToListAsync();

        // The three lists are merged in memory after three separate queries, then sorted by date,
        // newest first.
        return invoices.Concat(payments).Concat(adjustments).OrderByDescending(x => x.Date).ToList();
    }

    /// <summary>
    /// Builds the statement lines oldest first, leaving out cancelled orders, voided payments and
    /// voided adjustments.
    /// </summary>
    public async Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        // 1. Purchase Orders — exclude Cancelled
        var orders = await context.PurchaseOrders
            .AsNoTracking()
            .Where(po => po.SupplierId == supplierId && po.Status != PurchaseOrderStatus.Cancelled)
            .ToListAsync();

        // These ids limit the expense query below to the orders kept on the statement.
        var orderIds = orders.Select(po => po.Id).ToList();

        // 2. Cash expenses linked to POs — exclude from statement (paid at creation)
        var cashExpensesByOrder = await context.PurchaseOrderExpenses
            .AsNoTracking()
            .Where(e => e.IsCashPayment && orderIds.Contains(e.PurchaseOrderId))
            .GroupBy(e => e.PurchaseOrderId)
            .Select(g => new { OrderId = g.Key, Total = g.Sum(e => e.Amount) })
            .ToDictionaryAsync(x => x.OrderId, x => x.Total);

        // Each order line shows only what was left owing after cash expenses; an order of 1000
        // with cash expenses of 150 and 50 shows as 800.
        var invoices = orders.Select(po => new DebtHistoryItemDto
        {
            Id = po.Id,
            Date = po.OrderDate,
            Type = _localizer.Get("SupplierDebt_Legacy_236"),
            Reference = po.OrderNumber,
            Amount = po.Total - cashExpensesByOrder.GetValueOrDefault(po.Id),
            Notes = po.Notes,
            InvoiceId = po.Id,
            PaymentMethod = po.PaymentMethod
        }).ToList();

        // 3. Supplier Payments — exclude voided
        var payments = await context.SupplierPayments
            .AsNoTracking()
            .Where(p => p.SupplierId == supplierId && !p.IsVoided)
            .Select(p => new DebtHistoryItemDto
            {
                Id = p.Id,
                Date = p.PaymentDate,
                Type = _localizer.Get("Debt_Legacy_030"),
                Reference = _localizer.Get("SupplierDebt_Legacy_237"),
                Amount = -p.Amount,
                Notes = p.Notes,
                InvoiceId = null,
                IsVoided = p.IsVoided,
                PaymentMethod = p.PaymentMethod
            })
            .ToListAsync();

        // 4. Manual Adjustments — exclude voided
        var adjustments = await context.SupplierDebtAdjustments
            .AsNoTracking()
            .Where(a => a.SupplierId == supplierId && !a.IsVoided)
            .Select(a => new DebtHistoryItemDto
            {
                Id = a.Id,
                Date = a.Date,
                Type = _localizer.Get("Debt_ManualEntryType"),
                Reference = a.Reason,
                Amount = a.Amount,
                Notes = a.Reason,
                InvoiceId = null,
                IsVoided = a.IsVoided
            })
            .ToListAsync();

        // Sorting oldest first puts the lines in the order they happened, unlike the newest-first
        // history list.
        var combined = invoices
            .Concat(payments)
            .Concat(adjustments)
            .OrderBy(x => x.Date)
            .ToList();

        return combined;
    }

    /// <summary>
    /// Rebuilds TotalDebt from stored records instead of trusting the incremental updates made by
    /// the other methods.
    /// </summary>
    public async Task RecalculateDebtAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        var supplier = await context.Suppliers.FindAsync(supplierId);
        // An unknown supplier id returns without error and without saving.
        if (supplier == null) return;

        // Summing as decimal? makes an empty set give null, which becomes 0 instead of failing.
        // Orders are summed whatever their status, and cash expenses are not subtracted.
        var totalOrders = (await context.PurchaseOrders
            .Where(po => po.SupplierId == supplierId)
            .SumAsync(po => (decimal?)po.Total)).GetValueOrDefault();

        var totalPayments = (await context.SupplierPayments
            .Where(p => p.SupplierId == supplierId && !p.IsVoided)
            .SumAsync(p => (decimal?)p.Amount)).GetValueOrDefault();

        var totalAdjustments = (await context.SupplierDebtAdjustments
            .Where(a => a.SupplierId == supplierId && !a.IsVoided)
            .SumAsync(a => (decimal?)a.Amount)).GetValueOrDefault();

        // For example orders 2000, payments 700 and adjustments 100 give a debt of 1400.
        supplier.TotalDebt = totalOrders - totalPayments + totalAdjustments;
        await context.SaveChangesAsync();
    }

    public async Task<decimal> GetCurrentBalanceAsync(int supplierId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // Reads only the stored TotalDebt; an unknown supplier returns 0, the same as a supplier
        // with no debt.
        var supplier = await context.Suppliers.AsNoTracking().Where(s => s.Id == supplierId).Select(s => s.TotalDebt).FirstOrDefaultAsync();
        return supplier;
    }

    /// <summary>
    /// Reverses a payment by adding its amount back to the debt, returning cash to the drawer when
    /// the payment took it from there.
    /// </summary>
    public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null)
    {
        var currentUser = _authService.CurrentUser
                          ?? throw new UnauthorizedAccessException(_localizer.Get("Customer_Legacy_088"));
        
        using var context = await _contextFactory.CreateDbContextAsync();
        
        // Unlike RecordPaymentAsync, the session is fetched for every payment method, and a
        // missing session is not an error.
        var session = await _cashDrawerService.GetCurrentSessionAsync(currentUser.Id);
        // No exception: if session == null, skip cash drawer transaction

        using var transaction = await context.Database.BeginTransactionAsync();
        try
        {
            var payment = await context.SupplierPayments.FindAsync(paymentId);
            // Both checks fall inside the try, so they go through the rollback before rethrowing.
            if (payment == null) throw new ArgumentException("Payment not found");
            if (payment.IsVoided) throw new InvalidOperationException("Payment is already voided");

            // Reverse the balance update (which was subtracted when paying) by ADDING it back to their debt.
            var supplier = await context.Suppliers.FindAsync(payment.SupplierId);
            // If the supplier row is missing, the debt is left unchanged but the payment is still
            // voided.
            if (supplier != null)
            {
                // This adds the amount back to what the store owes the supplier.
                supplier.TotalDebt += payment.Amount;
            }

            // Add a void entry to the cash drawer transactions (Refund Supplier Cash Payment = Added cash back to the drawer!)
            if (session != null && payment.AffectsCashDrawer && payment.PaymentMethod == PaymentMethod.Cash)
            {
                // A positive amount records cash coming back into the drawer, the mirror of the
                // negative payout written when the payment was made.
                var transactionRecord = new CashDrawerTransaction
                {
                    CashDrawerSessionId = session.Id,
                    Amount = payment.Amount,
                    Type = CashDrawerTransactionType.RefundSupplierCashPayment,
                    Reason = string.Format(_localizer.Get("SupplierDebt_Legacy_238", "en"), payment.Id, reason),
                    Date = DateTime.UtcNow,
                    UserId = currentUser.Id.ToString(),
                    UserName = currentUser.FullName,
                    SupplierPaymentId = payment.Id
                };
                context.CashDrawerTransactions.Add(transactionRecord);
            }

            // Mark payment as voided
            payment.IsVoided = true;
            // The timestamp is written in UTC.
            var timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm");
            var voidNote = $"[Voided by {currentUser.FullName} on {timestamp}: {reason}]";
            // The void note is appended on a new line so the original payment notes are kept.
            payment.Notes = string.IsNullOrEmpty(payment.Notes) ? voidNote : payment.Notes + "\n" + voidNote;

            // One save writes the debt change, the drawer entry and the void flag together inside
            // the transaction.
            await context.SaveChangesAsync();
            await transaction.CommitAsync();
            
            // The free-text reason is passed as the audit's after value, not a JSON snapshot as in
            // the other methods.
            await _auditService.LogExplicitAsync(currentUser.Id, "User", AuditActionType.SupplierDebtVoided, "SupplierPayment", paymentId.ToString(), _localizer.Get("CashDrawer_Legacy_029", "en"), null, reason);
        }
        catch (Exception)
        {
            // Rolling back leaves the payment active and the debt as it was.
            await transaction.RollbackAsync();
            throw;
        }
    }
}
