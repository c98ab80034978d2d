/*
 * Keeps each customer's running debt balance (Customer.TotalDebt) in step with debt payments and
 * manual debt adjustments, and reads that debt back as lists. Every method opens and disposes its
 * own context from the factory, so calls share no tracked entities. Write methods change the
 * balance step by step, save, and then write an audit entry. RecalculateDebtAsync instead rebuilds
 * the balance from scratch, using the same filters as the statement ledger. The history and
 * statement methods merge invoices, payments and adjustments into one DebtHistoryItemDto list in
 * which payments carry negative amounts.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Application.DTOs;
using System.Text.Json;

namespace JalneVik.Application.Services;

public class DebtService : IDebtService
{
    /// <summary>
    /// Audit descriptions are fetched with the "en" culture, while history and statement labels use
    /// the localizer's default culture.
    /// </summary>
    private readonly IStringLocalizer _localizer;
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;

    public DebtService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
    }

    /// <summary>
    /// The balance is lowered by the payment amount. The first save stores the payment and the new
    /// balance before CustomerLedger.ChooseAsync and SettleAsync run against the context. The
    /// second save stores whatever those two calls change.
    /// </summary>
    public async Task RecordPaymentAsync(int customerId, decimal amount, string notes, int userId, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true, IReadOnlyList<int>? invoiceIds = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var customer = await context.Customers.FindAsync(customerId);
        // A missing customer throws before anything is added to the context.
        if (customer == null) throw new Exception("Customer not found");

        var payment = new DebtPayment
        {
            CustomerId = customerId,
            Amount = amount,
            PaymentMethod = paymentMethod,
            AffectsCashDrawer = affectsCashDrawer,
            PaymentDate = DateTime.UtcNow,
            UserId = userId,
            Notes = notes
        };

        context.DebtPayments.Add(payment);
        // Example: a TotalDebt of 500 and an amount of 120 leave 380.
        customer.TotalDebt -= amount;
        
        await context.SaveChangesAsync();
        // A null invoiceIds list is passed on as an empty array, so the ledger call always
        // receives a list.
        await CustomerLedger.ChooseAsync(context, payment, invoiceIds ?? Array.Empty<int>());
        await CustomerLedger.SettleAsync(context, customerId);
        await context.SaveChangesAsync();

        // NewBalance is read after both saves. Date is a fresh UtcNow, not the payment's
        // PaymentDate, so the two can differ by the time the saves took.
        var newValuesJson = JsonSerializer.Serialize(new { 
            Customer = customer.Name, 
            Amount = amount, 
            NewBalance = customer.TotalDebt, 
            Notes = notes,
            Date = DateTime.UtcNow
        });
        
        // The audit is written after the data is already saved. If it fails, the payment and the
        // balance change stay in place.
        await _auditService.LogExplicitAsync(
            userId, 
            "User", 
            AuditActionType.DebtPaymentReceived, 
            "Customer", 
            customerId.ToString(), 
            _localizer.Get("Debt_Legacy_180", "en"), 
            null, 
            newValuesJson
        );
    }

    /// <summary>
    /// Adds the amount to the balance as given and keeps a DebtAdjustment row. That row is what
    /// RecalculateDebtAsync, the statement and the manual-debt list later read. Example: a balance
    /// of 380 plus 50 gives 430.
    /// </summary>
    public async Task AddManualDebtAsync(int customerId, decimal amount, string reason, int userId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var customer = await context.Customers.FindAsync(customerId);
        if (customer == null) throw new Exception("Customer not found");

        var adjustment = new DebtAdjustment
        {
            CustomerId = customerId,
            Amount = amount,
            Reason = reason,
            Date = DateTime.UtcNow,
            UserId = userId
        };

        context.DebtAdjustments.Add(adjustment);
        customer.TotalDebt += amount;
        
        await context.SaveChangesAsync();

        var newValuesJson = JsonSerializer.Serialize(new { 
            Customer = customer.Name, 
            Amount = amount, 
            Reason = reason,
            NewBalance = customer.TotalDebt,
            Date = DateTime.UtcNow
        });

        await _auditService.LogExplicitAsync(
            userId, 
            "User", 
            AuditActionType.ManualDebtAdded, 
            "Customer", 
            customerId.ToString(), 
            _localizer.Get("Debt_ManualEntryAudit", "en"), 
            null, 
            newValuesJson
        );
    }

    /// <summary>
    /// Reverses AddManualDebtAsync by subtracting the stored amount, then marks the row voided.
    /// Voided rows drop out of the recalculation, the statement and the manual-debt list, but they
    /// still appear in the history with IsVoided set.
    /// </summary>
    public async Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var adjustment = await context.DebtAdjustments.FirstOrDefaultAsync(a => a.Id == adjustmentId);
        if (adjustment == null) throw new Exception("Debt adjustment not found");
        // Refusing a second void keeps the same amount from being subtracted twice.
        if (adjustment.IsVoided) throw new InvalidOperationException("Debt adjustment already voided.");

        var customer = await context.Customers.FindAsync(adjustment.CustomerId);
        if (customer == null) throw new Exception("Customer not found");

        // Reverse balance
        customer.TotalDebt -= adjustment.Amount;
        
        adjustment.IsVoided = true;
        // Appends a bracketed suffix to the reason: the localized format with voidReason as its
        // argument. The history and statement show Reason as both Reference and Notes, so the
        // suffix appears there too.
        adjustment.Reason = $"{adjustment.Reason} [{string.Format(_localizer.Get("Debt_VoidedByReason", "en"), voidReason)}]";
        
        await context.SaveChangesAsync();

        var newValuesJson = JsonSerializer.Serialize(new { 
            Customer = customer.Name, 
            Amount = adjustment.Amount, 
            VoidReason = voidReason,
            NewBalance = customer.TotalDebt,
            Date = DateTime.UtcNow
        });

        await _auditService.LogExplicitAsync(
            userId, 
            "User", 
            AuditActionType.ManualDebtVoided, 
            "DebtAdjustment", 
            adjustmentId.ToString(), 
            _localizer.Get("Debt_ManualEntryVoidAudit", "en"), 
            null, 
            newValuesJson
        );
    }

    /// <summary>
    /// Returns only adjustments that are not voided, oldest first and untracked.
    /// </summary>
    public async Task<IEnumerable<DebtAdjustment>> GetManualDebtsAsync(int customerId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.DebtAdjustments
            .AsNoTracking()
            .Where(a => a.CustomerId == customerId && !a.IsVoided)
            .OrderBy(a => a.Date)
            .ToListAsync();
    }
    
    /// <summary>
    /// Builds the full history view, newest first. It lists every non-cancelled invoice, whether
    /// cash or debt, along with all payments and all adjustments, including voided ones. Because
    /// cash invoices and voided rows are included, the amounts here do not sum to the balance. Use
    /// GetDebtStatementLedgerAsync for that.
    /// </summary>
    public async Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int customerId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        // 1. Invoices
        var invoices = await context.Invoices
            .AsNoTracking()
            .Where(i => i.CustomerId == customerId && i.Status != JalneVik.Core.Enums.InvoiceStatus.Cancelled)
            .Select(i => new { i.Id, i.Date, i.InvoiceNumber, i.Total, i.PaymentType, i.Notes, i.PaymentMethod })
            .ToListAsync();

        // 1.5 Get Loyalty Redemptions for these invoices
        var redemptions = await context.LoyaltyRedemptions
            .AsNoTracking()
            .Where(r => r.CustomerId == customerId)
            .ToDictionaryAsync(r => r.InvoiceId);

        // The invoice rows are mapped in memory after loading, so each invoice can be looked up in
        // the redemption dictionary by its Id.
        var invoiceItems = invoices.Select(i => {
            var hasRedemption = redemptions.ContainsKey(i.Id);
            var redemptionNote = hasRedemption ? _localizer.Get("Debt_Legacy_181") : "";
            // When both texts are present they are joined as "notes - redemption". When only one
            // is present, that one is used. When neither is present, the result is an empty
            // string.
            var finalNotes = string.IsNullOrEmpty(i.Notes) ? redemptionNote : string.IsNullOrEmpty(redemptionNote) ? i.Notes : i.Notes + " - " + redemptionNote;

            // Debt invoices get one type label and all other payment types get another. IsPaid is
            // true only for Cash, so a non-cash, non-debt invoice gets the second label while
            // IsPaid stays false.
            return new DebtHistoryItemDto
            {
                Id = i.Id,
                Date = i.Date,
                Type = i.PaymentType == JalneVik.Core.Enums.PaymentType.Debt ? _localizer.Get("Debt_Legacy_182") : _localizer.Get("Debt_Legacy_183"),
                Reference = i.InvoiceNumber,
                Amount = i.Total,
                Notes = finalNotes,
                InvoiceId = i.Id,
                IsPaid = i.PaymentType == JalneVik.Core.Enums.PaymentType.Cash,
                PaymentMethod = i.PaymentMethod
            };
        }).ToList();

        // 2. Payments (Debt Repayment)
        var payments = await context.DebtPayments
            .AsNoTracking()
            .Where(p => p.CustomerId == customerId)
            .Select(p => new DebtHistoryItemDto
            {
                Id = p.Id,
                Date = p.PaymentDate,
                Type = _localizer.Get("Debt_Legacy_030"),
                Reference = _localizer.Get("Debt_Legacy_184"),
                Amount = -p.Amount,
                Notes = p.Notes,
                InvoiceId = null,
                IsPaid = true,
                IsVoided = p.IsVoided,
                PaymentMethod = p.PaymentMethod
            })
            .ToListAsync();

        // 3. Manual Adjustments
        var adjustments = await context.DebtAdjustments
            .AsNoTracking()
            .Where(a => a.CustomerId == customerId)
            .Select(a => new DebtHistoryItemDto
            {
                Id = a.Id,
                Date = a.Date,
                Type = _localizer.Get("Debt_ManualEntryType"),
                Reference = a.Reason,
                Amount = a.Amount,
                Notes = a.Reason,
                InvoiceId = null,
                IsPaid = false,
                IsVoided = a.IsVoided
            })
            .ToListAsync();

        // Combine and Sort
        return invoiceItems.Concat(payments).Concat(adjustments).OrderByDescending(x => x.Date).ToList();
    }

    /// <summary>
    /// Lists only the rows that count toward the balance, oldest first. These are debt-type
    /// non-cancelled invoices, non-voided payments (negated) and non-voided adjustments, matching
    /// the filters in RecalculateDebtAsync. A running sum of Amount therefore ends at the
    /// recalculated balance. Example: invoice 1000, payment -400, adjustment 50 gives 650.
    /// </summary>
    public async Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int customerId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        var invoiceItems = await context.Invoices
            .AsNoTracking()
            .Where(i => i.CustomerId == customerId && i.PaymentType == JalneVik.Core.Enums.PaymentType.Debt && i.Status != JalneVik.Core.Enums.InvoiceStatus.Cancelled)
            .Select(i => new DebtHistoryItemDto
            {
                Id = i.Id,
                Date = i.Date,
                Type = _localizer.Get("Debt_Legacy_182"),
                Reference = i.InvoiceNumber,
                Amount = i.Total,
                Notes = i.Notes,
                InvoiceId = i.Id,
                PaymentMethod = i.PaymentMethod
            })
            .ToListAsync();

        var payments = await context.DebtPayments
            .AsNoTracking()
            .Where(p => p.CustomerId == customerId && !p.IsVoided)
            .Select(p => new DebtHistoryItemDto
            {
                Id = p.Id,
                Date = p.PaymentDate,
                Type = _localizer.Get("Debt_Legacy_030"),
                Reference = _localizer.Get("Debt_Legacy_184"),
                Amount = -p.Amount,
                Notes = p.Notes,
                PaymentMethod = p.PaymentMethod
            })
            .ToListAsync();

        var adjustments = await context.DebtAdjustments
            .AsNoTracking()
            .Where(a => a.CustomerId == customerId && !a.IsVoided)
            .Select(a => new DebtHistoryItemDto
            {
                Id = a.Id,
                Date = a.Date,
                Type = _localizer.Get("Debt_ManualEntryType"),
                Reference = a.Reason,
                Amount = a.Amount,
                Notes = a.Reason
            })
            .ToListAsync();

        return invoiceItems.Concat(payments).Concat(adjustments).OrderBy(x => x.Date).ToList();
    }

    /// <summary>
    /// Overwrites the balance that the write methods maintain step by step with a total rebuilt
    /// from the stored rows. An unknown customer returns silently, with no exception.
    /// </summary>
    public async Task RecalculateDebtAsync(int customerId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var customer = await context.Customers.FindAsync(customerId);
        if (customer == null) return;

        // 1. Calculate from Invoices (Debt Sales only)
        var totalDebtInvoices = await context.Invoices
            .Where(i => i.CustomerId == customerId && i.PaymentType == JalneVik.Core.Enums.PaymentType.Debt && i.Status != JalneVik.Core.Enums.InvoiceStatus.Cancelled)
            .SumAsync(i => (decimal?)i.Total) ?? 0;

        // 2. Subtract Payments
        var totalPayments = await context.DebtPayments
            .Where(p => p.CustomerId == customerId && !p.IsVoided)
            .SumAsync(p => (decimal?)p.Amount) ?? 0;

        // 3. Add Manual Adjustments
        var totalAdjustments = await context.DebtAdjustments
            .Where(a => a.CustomerId == customerId && !a.IsVoided)
            .SumAsync(a => (decimal?)a.Amount) ?? 0;

        // Casting each sum to decimal? means an empty set comes back as null and then becomes 0
        // through ??. Example: debt invoices 1000, payments 400, adjustments 50 give 1000 - 400 +
        // 50 = 650.
        customer.TotalDebt = totalDebtInvoices - totalPayments + totalAdjustments;
        
        await context.SaveChangesAsync();
    }
    /// <summary>
    /// An unknown customer yields 0, the default decimal, which looks the same as a zero balance.
    /// </summary>
    public async Task<decimal> GetCurrentBalanceAsync(int customerId)
    {
         using var context = await _contextFactory.CreateDbContextAsync();
         return await context.Customers
            .AsNoTracking()
            .Where(c => c.Id == customerId)
            .Select(c => c.TotalDebt)
            .FirstOrDefaultAsync();
    }
}
