/*
 * Manages cash drawer sessions per user: opening one with an opening balance, recording typed cash
 * movements against an open session, closing it with a counted balance, and building summaries,
 * timelines and detail views from the stored rows. Each data method opens its own context from the
 * factory and disposes it on return, so no tracked entities survive between calls. Movements can
 * only be recorded while a session's EndTime is null, and EndSessionAsync sets EndTime, so the
 * order the code needs is a started session, then RecordTransactionAsync calls, then
 * EndSessionAsync. Reporting methods read the same transaction rows and classify them by
 * CashDrawerTransactionType, treating a ManualWithdrawal that carries a SupplierPaymentId as a
 * supplier payment. Audit entries go through the audit service when a session starts and when it
 * ends.
 */
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;

using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Services;

public partial class CashDrawerService : ICashDrawerService
{
    /// <summary>
    /// Supplies the display labels for the summary timeline and the detail views, and the
    /// replacement text used by CleanKeys.
    /// </summary>
    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// Each method creates a fresh context from this factory inside a using declaration, so
    /// contexts are short-lived and never shared between calls of this service.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly ISettingsService _settingsService;
    private readonly IAuthService _authService;
    /// <summary>
    /// Receives one entry when a session starts and one when it ends; those are the only audit
    /// calls in this class.
    /// </summary>
    private readonly IAuditService _auditService;

    public CashDrawerService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        ISettingsService settingsService,
        IAuthService authService,
        IAuditService auditService,
        IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _settingsService = settingsService;
        _authService = authService;
        _auditService = auditService;
    }

    /// <summary>
    /// Creates a session for userId only if that user has no session with a null EndTime; a second
    /// call before closing throws InvalidOperationException and writes nothing. openingBalance is
    /// stored as given, with no range check here, and StartTime is local time from DateTime.Now.
    /// The saved entity is returned after its context has been disposed, so later changes to it are
    /// not tracked.
    /// </summary>
    public async Task<CashDrawerSession> StartSessionAsync(decimal openingBalance, int userId, string? notes = null)
    {
        using var context = _contextFactory.CreateDbContext();
        
        // Ensure no open session exists for this user
        var existingOpen = await context.CashDrawerSessions
            .FirstOrDefaultAsync(s => s.UserId == userId && s.EndTime == null);
            
        // Only this user's sessions are checked, so different users can each hold one open session
        // at the same time.
        if (existingOpen != null)
            throw new InvalidOperationException("لديك جلسة صندوق مفتوحة بالفعل. يرجى إغلاقها أولاً.");

        var session = new CashDrawerSession
        {
            UserId = userId,
            StartTime = DateTime.Now,
            OpeningBalance = openingBalance,
            Notes = notes
        };

        context.CashDrawerSessions.Add(session);
        await context.SaveChangesAsync();

        // The audit call reads session.Id, so it has to follow the save that stores the row; a
        // null notes value is replaced by a fixed placeholder in the message only, not in the
        // stored session.
        await _auditService.LogAsync("StartCashSession", "CashDrawerSession", session.Id.ToString(), 
            $"بدء جلسة صندوق جديدة برصيد افتتاحي: {openingBalance:N2}. الملاحظات: {notes ?? "لا يوجد"}", userId);

        return session;
    }

    /// <summary>
    /// Closes a session by stamping EndTime, storing the counted balance and recomputing the
    /// expected balance from the session's transaction rows for the audit message. A missing id
    /// throws KeyNotFoundException and an already closed session throws InvalidOperationException,
    /// so a session can be closed only once. The method takes no user id; the audit entry is
    /// attributed to the session's own UserId.
    /// </summary>
    public async Task EndSessionAsync(int sessionId, decimal actualBalance, string? notes = null)
    {
        using var context = _contextFactory.CreateDbContext();
        var session = await context.CashDrawerSessions.FirstOrDefaultAsync(s => s.Id == sessionId);
        
        if (session == null)
            throw new KeyNotFoundException("جلسة الصندوق غير موجودة.");

        if (session.EndTime != null)
            throw new InvalidOperationException("هذه الجلسة مغلقة بالفعل.");

        session.EndTime = DateTime.Now;
        session.ActualBalance = actualBalance;
        // Notes is overwritten, so passing null here clears any notes given when the session was
        // started.
        session.Notes = notes;

        // Calculate summary for audit log
        var transactions = await context.CashDrawerTransactions
            .Where(t => t.CashDrawerSessionId == sessionId)
            .ToListAsync();
        
        // Sale, DebtPayment, PurchaseReturn and Income add their signed Amount. Return, Purchase,
        // Expense, SupplierPayment, SalaryPayment and ManualWithdrawal subtract Math.Abs(Amount),
        // so the stored sign does not matter for those types. Every ManualWithdrawal is subtracted
        // exactly once: the second-to-last term catches it when there is no SupplierPaymentId and
        // the last term when there is one. ManualDeposit adds Math.Abs(Amount), while StartSession
        // and EndSession rows do not change the result. Example: opening 100, sale 50, expense stored as -20, return 10 gives
        // 100 + 50 - 20 - 10 = 120.
        var expected = session.OpeningBalance + 
                       transactions.Where(t => t.Type == CashDrawerTransactionType.Sale).Sum(t => t.Amount) +
                       transactions.Where(t => t.Type == CashDrawerTransactionType.DebtPayment).Sum(t => t.Amount) +
                       transactions.Where(t => t.Type == CashDrawerTransactionType.PurchaseReturn).Sum(t => t.Amount) +
                       transactions.Where(t => t.Type == CashDrawerTransactionType.Income).Sum(t => t.Amount) +
                       transactions.Where(t => t.Type == CashDrawerTransactionType.ManualDeposit).Sum(t => Math.Abs(t.Amount)) -
                       transactions.Where(t => t.Type == CashDrawerTransactionType.Return).Sum(t => Math.Abs(t.Amount)) -
                       transactions.Where(t => t.Type == CashDrawerTransactionType.Purchase).Sum(t => Math.Abs(t.Amount)) -
                       transactions.Where(t => t.Type == CashDrawerTransactionType.Expense).Sum(t => Math.Abs(t.Amount)) -
                       transactions.Where(t => t.Type == CashDrawerTransactionType.SupplierPayment || t.Type == CashDrawerTransactionType.SalaryPayment || (t.Type == CashDrawerTransactionType.ManualWithdrawal && !t.SupplierPaymentId.HasValue)).Sum(t => Math.Abs(t.Amount)) -
                       transactions.Where(t => t.Type == CashDrawerTransactionType.ManualWithdrawal && t.SupplierPaymentId.HasValue).Sum(t => Math.Abs(t.Amount)); // ManualWithdrawal WITH SupplierPaymentId is a SupplierPayment

        // A positive difference means more cash was counted than expected and a negative one a
        // shortage: with the expected 120 from the example above and a counted 115, difference is
        // -5. Neither expected nor difference is stored on the session row; they appear only in
        // the audit text.
        var difference = actualBalance - expected;

        // This audit call runs before SaveChangesAsync, so the log entry is requested before the
        // closing changes are written; if the save then fails, the session stays open in the
        // database.
        await _auditService.LogAsync("EndCashSession", "CashDrawerSession", session.Id.ToString(), 
            $"إغلاق جلسة الصندوق. الرصيد الفعلي: {actualBalance:N2}. الرصيد المتوقع: {expected:N2}. الفرق: {difference:N2}", session.UserId);

        // Persists EndTime, ActualBalance and Notes together in one save.
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Appends one movement to an open session, rejecting a missing session with
    /// KeyNotFoundException and a closed one with InvalidOperationException. Amount is stored with
    /// the sign the caller passes; EndSessionAsync takes Math.Abs for outflow types but keeps the
    /// sign for Sale, DebtPayment, PurchaseReturn and Income, so a Sale recorded as -30 lowers the
    /// expected balance by 30. The optional ids decide how the summary timeline and
    /// GetTransactionDetailsAsync classify and link the row; a ManualWithdrawal with
    /// supplierPaymentId set is reported as a supplier payment.
    /// </summary>
    public async Task RecordTransactionAsync(
        int sessionId, 
        decimal amount, 
        CashDrawerTransactionType type, 
        string? reason, 
        int? purchaseOrderId = null,
        int? supplierPaymentId = null,
        int? invoiceId = null,
        int? debtPaymentId = null,
        int? invoiceReturnId = null)
    {
        using var context = _contextFactory.CreateDbContext();
        var session = await context.CashDrawerSessions.FirstOrDefaultAsync(s => s.Id == sessionId);
        
        if (session == null)
            throw new KeyNotFoundException("جلسة الصندوق غير موجودة.");

        if (session.EndTime != null)
            throw new InvalidOperationException("لا يمكن تسجيل معاملات في جلسة مغلقة.");

        // Date comes from the clock at insert time, not from the source document, so the timeline
        // places these rows at the moment they were recorded.
        var transaction = new CashDrawerTransaction
        {
            CashDrawerSessionId = sessionId,
            Amount = amount,
            Type = type,
            Reason = reason,
            Date = DateTime.Now,
            PurchaseOrderId = purchaseOrderId,
            SupplierPaymentId = supplierPaymentId,
            InvoiceId = invoiceId,
            DebtPaymentId = debtPaymentId,
            InvoiceReturnId = invoiceReturnId
        };


        context.CashDrawerTransactions.Add(transaction);
        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Returns the user's open session with the latest StartTime, or null when none is open; the
    /// ordering only matters if the user has more than one open session.
    /// </summary>
    public async Task<CashDrawerSession?> GetCurrentSessionAsync(int userId)
    {
        using var context = _contextFactory.CreateDbContext();
        return await context.CashDrawerSessions
            .OrderByDescending(s => s.StartTime)
            .FirstOrDefaultAsync(s => s.EndTime == null && s.UserId == userId);
    }

    /// <summary>
    /// Uses the same filter as GetCurrentSessionAsync but answers with an existence query, without
    /// loading the row.
    /// </summary>
    public async Task<bool> HasOpenSessionAsync(int userId)
    {
        using var context = _contextFactory.CreateDbContext();
        return await context.CashDrawerSessions.AnyAsync(s => s.UserId == userId && s.EndTime == null);
    }

    /// <summary>
    /// Builds the report for one session from three sources: its CashDrawerTransactions for
    /// per-type counts and totals, its Invoices for the product breakdown and invoice list, and
    /// invoices, debt payments and transactions together for a merged timeline. An unknown id
    /// throws KeyNotFoundException, and an open session is summarized as it stands. Totals for
    /// outflow types use Math.Abs, while Sale, PurchaseReturn and the Other total keep the stored
    /// sign.
    /// </summary>
    public async Task<CashDrawerSessionSummaryDto> GetSessionSummaryAsync(int sessionId)
    {
        using var context = _contextFactory.CreateDbContext();
        var session = await context.CashDrawerSessions.FirstOrDefaultAsync(s => s.Id == sessionId);
        
        if (session == null)
            throw new KeyNotFoundException("جلسة الصندوق غير موجودة.");

        var transactions = await context.CashDrawerTransactions
            .Where(t => t.CashDrawerSessionId == sessionId)
            .ToListAsync();

        var salesCount = transactions.Count(t => t.Type == CashDrawerTransactionType.Sale);
        // Sale rows are summed with their sign, as in EndSessionAsync, whereas debt payments and
        // income below are summed as absolute values, unlike the signed sums used when closing.
        var salesTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.Sale).Sum(t => t.Amount);
        
        var returnsCount = transactions.Count(t => t.Type == CashDrawerTransactionType.Return);
        var returnsTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.Return).Sum(t => Math.Abs(t.Amount));

        var purchasesCount = transactions.Count(t => t.Type == CashDrawerTransactionType.Purchase);
        var purchasesTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.Purchase).Sum(t => Math.Abs(t.Amount));

        // This count takes only SupplierPayment rows, while the total on the next line also takes
        // ManualWithdrawal rows carrying a SupplierPaymentId; those linked rows are excluded from
        // the Other figures, so they add to the total without appearing in any count. In that
        // lambda && binds tighter than ||, so the SupplierPaymentId test applies only to the
        // ManualWithdrawal branch.
        var supplierPaymentsCount = transactions.Count(t => t.Type == CashDrawerTransactionType.SupplierPayment);
        // ManualWithdrawal WITH SupplierPaymentId is actually a SupplierPayment, so include both in total
        var supplierPaymentsTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.SupplierPayment || t.Type == CashDrawerTransactionType.ManualWithdrawal && t.SupplierPaymentId.HasValue).Sum(t => Math.Abs(t.Amount));

        var debtPaymentsCount = transactions.Count(t => t.Type == CashDrawerTransactionType.DebtPayment);
        var debtPaymentsTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.DebtPayment).Sum(t => Math.Abs(t.Amount));

        var incomeCount = transactions.Count(t => t.Type == CashDrawerTransactionType.Income);
        var incomeTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.Income).Sum(t => Math.Abs(t.Amount));

        var expensesCount = transactions.Count(t => t.Type == CashDrawerTransactionType.Expense);
        var expensesTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.Expense).Sum(t => Math.Abs(t.Amount));

        var salaryPaymentsCount = transactions.Count(t => t.Type == CashDrawerTransactionType.SalaryPayment);
        var salaryPaymentsTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.SalaryPayment).Sum(t => Math.Abs(t.Amount));

        var purchaseReturnsCount = transactions.Count(t => t.Type == CashDrawerTransactionType.PurchaseReturn);
        var purchaseReturnsTotal = transactions.Where(t => t.Type == CashDrawerTransactionType.PurchaseReturn).Sum(t => t.Amount);

        // Other takes every type not listed, such as ManualDeposit, StartSession, EndSession and
        // ManualWithdrawal without a SupplierPaymentId, plus any other enum value.
        var otherTransactionsCount = transactions.Count(t => 
            t.Type != CashDrawerTransactionType.Sale && 
            t.Type != CashDrawerTransactionType.Return && 
            t.Type != CashDrawerTransactionType.Purchase && 
            t.Type != CashDrawerTransactionType.SupplierPayment && 
            t.Type != CashDrawerTransactionType.DebtPayment &&
            t.Type != CashDrawerTransactionType.Income &&
            t.Type != CashDrawerTransactionType.Expense &&
            t.Type != CashDrawerTransactionType.SalaryPayment &&
            t.Type != CashDrawerTransactionType.PurchaseReturn &&
            (t.Type != CashDrawerTransactionType.ManualWithdrawal || !t.SupplierPaymentId.HasValue)); // ManualWithdrawal with SupplierPaymentId is a SupplierPayment, not Other

        // Summed with the stored sign, so a withdrawal recorded as -40 and a deposit of 100 give
        // an Other total of 60.
        var otherTransactionsTotal = transactions.Where(t => 
            t.Type != CashDrawerTransactionType.Sale && 
            t.Type != CashDrawerTransactionType.Return && 
            t.Type != CashDrawerTransactionType.Purchase && 
            t.Type != CashDrawerTransactionType.SupplierPayment && 
            t.Type != CashDrawerTransactionType.DebtPayment &&
            t.Type != CashDrawerTransactionType.Income &&
            t.Type != CashDrawerTransactionType.Expense &&
            t.Type != CashDrawerTransactionType.SalaryPayment &&
            t.Type != CashDrawerTransactionType.PurchaseReturn &&
            (t.Type != CashDrawerTransactionType.ManualWithdrawal || !t.SupplierPaymentId.HasValue))
            .Sum(t => t.Amount);

        // Unlike EndSessionAsync, this figure reads the running totals stored on the session row
        // (CashSales, CashReturns and so on) rather than the transaction rows loaded above, so the
        // two expected balances agree only when those stored totals match the rows.
        var expectedBalance = session.OpeningBalance + session.CashSales - session.CashReturns - session.CashPurchases + session.CashDebtPayments - session.CashSupplierPayments + session.CashIncome - session.CashExpenses - session.CashSalaryPayments + session.CashPurchaseReturns;

        // --- 3.1 مبيعات الأصناف (Breakdown by Product) ---
        var invoices = await context.Invoices
            .Where(i => i.CashDrawerSessionId == sessionId && i.Status != JalneVik.Core.Enums.InvoiceStatus.Returned)
            .Include(i => i.Items)
            .Include(i => i.Customer)
            .ToListAsync();

        // Invoices with status Returned were left out of the query above, so this breakdown and
        // the invoice report cover only non-returned invoices. Lines are merged by ProductName:
        // two lines for one name with quantities 2 and 1 and totals 10 and 5 become one row with
        // Quantity 3 and Amount 15, sorted by amount, highest first.
        var salesItemBreakdown = invoices
            .SelectMany(i => i.Items)
            .GroupBy(item => item.ProductName)
            .Select(g => new ProductBreakdownDto
            {
                ProductName = g.Key,
                Quantity = g.Sum(i => i.Quantity),
                Amount = g.Sum(i => i.Total)
            })
            .OrderByDescending(p => p.Amount)
            .ToList();

        // --- 3.2 تقرير الفواتير التفصيلي (Detailed Invoice Report) ---
        var salesReport = invoices.Select(i => new SalesReportDto
        {
            InvoiceId = i.Id,
            InvoiceNumber = i.InvoiceNumber,
            Date = i.Date,
            CustomerName = i.Customer?.Name ?? _localizer.Get(SharedStrings.GeneralDataS298) /* عام */,
            PaymentType = i.PaymentType,
            TotalAmount = i.Total,
            Status = i.Status
        }).OrderByDescending(r => r.Date).ToList();

        // --- 3.3 الجدول الزمني للحركات (Session Activity Timeline) ---
        var activity = new List<SessionActivityDto>();

        // 1. Add Invoices to Activity (including returned ones for visibility in timeline)
        var allInvoices = await context.Invoices
            .Where(i => i.CashDrawerSessionId == sessionId)
            .Include(i => i.User)
            .Include(i => i.Customer)
            .ToListAsync();

        // Returned invoices are included here so a return still shows on the timeline, with the
        // warning type and a counter-clockwise arrow icon; every invoice of the session appears,
        // whatever its payment type.
        activity.AddRange(allInvoices.Select(i => new SessionActivityDto
        {
            Time = i.Date,
            Description = i.Status == JalneVik.Core.Enums.InvoiceStatus.Returned ? _localizer.Get(SharedStrings.InvoiceDataInvT44) /* مرتجع فاتورة رقم #{i.InvoiceNumber} */ : _localizer.Get(SharedStrings.InvoiceDataS329),
            Type = i.Status == JalneVik.Core.Enums.InvoiceStatus.Returned ? "warning" : "success",
            Icon = i.Status == JalneVik.Core.Enums.InvoiceStatus.Returned ? "bi-arrow-counterclockwise" : "bi-receipt",
            UserName = i.User?.FullName ?? "---",
            RelatedEntityId = i.Id,
            RelatedEntityType = "Invoice"
        }));

        // 2. Add Debt Payments
        var debtPayments = await context.DebtPayments
            .Include(d => d.User)
            .Where(d => d.CashDrawerSessionId == sessionId)
            .ToListAsync();

        // Debt payments are read from their own table by CashDrawerSessionId, so a DebtPayment
        // transaction row for the same payment, if one was recorded, also appears below as a
        // separate entry.
        activity.AddRange(debtPayments.Select(d => new SessionActivityDto
        {
            Time = d.PaymentDate,
            Description = _localizer.Get(SharedStrings.DebtDataS70), // سداد دين
            Type = "success",
            Icon = "bi-wallet2",
            UserName = d.User?.FullName ?? "---",
            RelatedEntityId = d.Id,
            RelatedEntityType = "DebtPayment"
        }));


        // 3. Add specific CashDrawerTransactions (Sale, Return, Cash Sessions)
        var transactionsForActivity = await context.CashDrawerTransactions
            .Where(t => t.CashDrawerSessionId == sessionId)
            .ToListAsync();

        // Types without a label case, such as Income, Expense, Purchase and DebtPayment, show
        // their Reason or a generic label. The related entity is picked in order: Purchase rows
        // point at their PurchaseOrderId, then any row with a SupplierPaymentId points at that
        // payment, and all others at the transaction itself; a ManualWithdrawal with
        // SupplierPaymentId 7 yields id 7 and type "SupplierPayment". GetTransactionDetailsAsync
        // handles only "Invoice", "DebtPayment" and "Transaction", so the first two kinds return
        // null there.
        activity.AddRange(transactionsForActivity.Select(t => new SessionActivityDto
        {
            Time = t.Date,
            Description = t.Type switch {
                CashDrawerTransactionType.Sale => _localizer.Get(SharedStrings.GeneralDataS397) /* بيع نقدي */,
                CashDrawerTransactionType.Return => _localizer.Get(SharedStrings.JournalS629) /* مرتجع نقدي */,
                CashDrawerTransactionType.StartSession => _localizer.Get(SharedStrings.ActivityLogS66) /* فتح جلسة عمل */,
                CashDrawerTransactionType.EndSession => _localizer.Get(SharedStrings.ActivityLogS67) /* إغلاق جلسة عمل */,
                CashDrawerTransactionType.PurchaseReturn => _localizer.Get(SharedStrings.AccountStatementDataS292) /* مرتجع مشتريات */,
                CashDrawerTransactionType.ManualDeposit => _localizer.Get(SharedStrings.ActivityLogS59) /* إيداع نقدي */,
                CashDrawerTransactionType.ManualWithdrawal => _localizer.Get(SharedStrings.ActivityLogS60) /* سحب نقدي */,
                CashDrawerTransactionType.SupplierPayment => _localizer.Get(SharedStrings.CashDrawerModalsS223) /* سداد مورد */,
                _ => t.Reason ?? _localizer.Get(SharedStrings.AccountStatementDataS336) /* حركة مالية */
            },
            Type = t.Type == CashDrawerTransactionType.Sale ? "success" :
                   t.Type == CashDrawerTransactionType.PurchaseReturn ? "success" :
                   t.Type == CashDrawerTransactionType.Return ? "warning" :
                   t.Type == CashDrawerTransactionType.SupplierPayment ? "danger" :
                   t.Type == CashDrawerTransactionType.Purchase ? "danger" : "info",
            Icon = t.Type == CashDrawerTransactionType.Sale ? "bi-currency-dollar" :
                   t.Type == CashDrawerTransactionType.PurchaseReturn ? "bi-arrow-return-left" :
                   t.Type == CashDrawerTransactionType.Return ? "bi-arrow-return-left" :
                   t.Type == CashDrawerTransactionType.SupplierPayment ? "bi-cash-stack" :
                   t.Type == CashDrawerTransactionType.Purchase ? "bi-bag" : "bi-info-circle",
            UserName = t.UserName ?? "---",
            Notes = CleanKeys(t.Reason),
            RelatedEntityId = t.Type == CashDrawerTransactionType.Purchase ? t.PurchaseOrderId : 
                              t.SupplierPaymentId.HasValue ? t.SupplierPaymentId :
                              t.Id,
            RelatedEntityType = t.Type == CashDrawerTransactionType.Purchase ? "PurchaseOrder" : 
                                t.SupplierPaymentId.HasValue ? "SupplierPayment" :
                                "Transaction"
        }));

        // Sort activity by time descending
        activity = activity.OrderByDescending(a => a.Time).ToList();

        // Activity was sorted newest first with LINQ's stable sort, so entries with equal Time
        // keep the order invoices, debt payments, transactions. TotalCashFlow leaves out debt
        // payments and Other rows but adds purchase returns: sales 200, income 20, returns 10,
        // purchases 50, supplier payments 30 and expenses 20 give 110. It comes from transaction
        // totals, while ExpectedBalance comes from the session's stored totals.
        return new CashDrawerSessionSummaryDto
        {
            // Sales
            SalesCount = salesCount,
            SalesTotal = salesTotal,
            SalesItemBreakdown = salesItemBreakdown,
            SalesReport = salesReport,
            Activity = activity,

            // Returns
            ReturnsCount = returnsCount,
            ReturnsTotal = returnsTotal,

            // Purchases
            PurchasesCount = purchasesCount,
            PurchasesTotal = purchasesTotal,

            // Supplier Payments
            SupplierPaymentsCount = supplierPaymentsCount,
            SupplierPaymentsTotal = supplierPaymentsTotal,

            // Debt Payments
            DebtPaymentsCount = debtPaymentsCount,
            DebtPaymentsTotal = debtPaymentsTotal,

            // Income
            IncomeCount = incomeCount,
            IncomeTotal = incomeTotal,

            // Expenses
            ExpensesCount = expensesCount,
            ExpensesTotal = expensesTotal,

            // Salaries
            SalaryPaymentsCount = salaryPaymentsCount,
            SalaryPaymentsTotal = salaryPaymentsTotal,

            // Purchase Returns
            PurchaseReturnsCount = purchaseReturnsCount,
            PurchaseReturnsTotal = purchaseReturnsTotal,

            // Other
            OtherTransactionsCount = otherTransactionsCount,
            OtherTransactionsTotal = otherTransactionsTotal,

            // Total
            TotalCashFlow = salesTotal + incomeTotal + purchaseReturnsTotal - returnsTotal - purchasesTotal - supplierPaymentsTotal - expensesTotal - salaryPaymentsTotal,

            ExpectedBalance = expectedBalance
        };
    }

    /// <summary>
    /// Returns the summary together with the session's debt payments, resolving an id that matches
    /// no session through the transaction table first.
    /// </summary>
    public async Task<CashDrawerSessionDetailsDto> GetSessionDetailsAsync(int sessionId)
    {
        // First, try to identify if this is a "Legacy Transaction ID" passed by error from the UI.
        // In older versions, Activity lists sometimes used transaction IDs as session IDs.
        
        using var context = _contextFactory.CreateDbContext();
        // An id that matches no session but matches a transaction row is replaced by that
        // transaction's session id. A row whose session id is 0 or less leaves
        // the id unchanged.
        var transaction = await context.CashDrawerTransactions.FindAsync(sessionId);
        // FindAsync runs first on every call; because of the AnyAsync test, an id that names an
        // existing session is kept even when a transaction with the same id exists.
        if (transaction != null && transaction.CashDrawerSessionId > 0 && !await context.CashDrawerSessions.AnyAsync(s => s.Id == sessionId))
        {
            sessionId = transaction.CashDrawerSessionId;
        }

        // The summary is built with the resolved id in its own context; if that id still names no
        // session, GetSessionSummaryAsync throws KeyNotFoundException and nothing below runs.
        var summary = await GetSessionSummaryAsync(sessionId);
        
        // A second context is opened while the first is still in scope; both are disposed when the
        // method returns.
        using var dController = _contextFactory.CreateDbContext();
        // The query is materialized first and projected in memory, reading each payment's customer
        // name from the Customer loaded by Include.
        var debtPayments = (await dController.DebtPayments
            .Include(d => d.Customer)
            .Where(d => d.CashDrawerSessionId == sessionId)
            .ToListAsync())
            .Select(d => new DebtPaymentDto
            {
                Id = d.Id,
                CustomerName = d.Customer.Name,
                Amount = d.Amount,
                Date = d.PaymentDate,
                Notes = d.Notes
            }).ToList();

        // Invoices and Activity are the same list instances as summary.SalesReport and
        // summary.Activity, not copies, so changing one list changes the other.
        return new CashDrawerSessionDetailsDto
        {
            Summary = summary,
            Invoices = summary.SalesReport,
            DebtPayments = debtPayments,
            Activity = summary.Activity
        };
    }

    /// <summary>
    /// Returns sessions both open and closed with User loaded, newest StartTime first; a null
    /// userId skips the filter and returns every user's sessions.
    /// </summary>
    public async Task<IEnumerable<CashDrawerSession>> GetSessionHistoryAsync(int? userId = null)
    {
        using var context = _contextFactory.CreateDbContext();
        var query = context.CashDrawerSessions.Include(s => s.User).AsQueryable();
        
        if (userId.HasValue)
        {
            query = query.Where(s => s.UserId == userId.Value);
        }

        return await query.OrderByDescending(s => s.StartTime).ToListAsync();
    }

    /// <summary>
    /// Resolves one timeline entry into a detail view, using the RelatedEntityType strings produced
    /// by GetSessionSummaryAsync. Matching is exact and case-sensitive, and any other type, or an
    /// id that finds no row, yields null. Each kind builds its ID differently: invoices use "SAL-"
    /// plus the invoice number, debt payments "DEP-" plus the payment id, and cash rows their
    /// cleaned Reason or, when Reason is null, the type name.
    /// </summary>
    public async Task<TransactionDetailsDto?> GetTransactionDetailsAsync(int id, string type)
    {
        using var context = _contextFactory.CreateDbContext();

        switch (type)
        {
            // Items come from the invoice lines, each keeping its own quantity, unit price and
            // total; Links carries a single entry with the invoice id.
            case "Invoice":
                var invoice = await context.Invoices
                    .Include(i => i.User)
                    .Include(i => i.Items)
                        .ThenInclude(item => item.Product)
                    .FirstOrDefaultAsync(i => i.Id == id);
                
                if (invoice == null) return null;

                return new TransactionDetailsDto
                {
                    Title = _localizer.Get(SharedStrings.InvoiceDataS329) /* فاتورة مبيعات */,
                    ID = $"SAL-{invoice.InvoiceNumber}",
                    Date = invoice.Date,
                    User = invoice.User?.FullName ?? "---",
                    Amount = invoice.Total,
                    Subtotal = invoice.Subtotal,
                    Tax = invoice.Tax,
                    Discount = invoice.DiscountAmount,
                    PaymentMethod = invoice.PaymentType,
                    Links = new List<object> { $"Invoice:{invoice.Id}" },
                    Items = invoice.Items.Select(item => new TransactionItemDto
                    {
                        Description = item.ProductName,
                        Quantity = item.Quantity,
                        UnitPrice = item.UnitPrice,
                        Total = item.Total
                    }).ToList()
                };

            // A debt payment is shown as a single line of quantity 1 whose unit price and total
            // both equal the paid amount, naming the customer or the general label when no
            // customer is loaded.
            case "DebtPayment":
                var debtPayment = await context.DebtPayments
                    .Include(d => d.User)
                    .Include(d => d.Customer)
                    .FirstOrDefaultAsync(d => d.Id == id);

                if (debtPayment == null) return null;

                return new TransactionDetailsDto
                {
                    Title = _localizer.Get(SharedStrings.DebtDataS70) /* تحصيل دين (سداد عميل) */,
                    ID = $"DEP-{debtPayment.Id}",
                    Date = debtPayment.PaymentDate,
                    User = debtPayment.User?.FullName ?? "---",
                    Amount = debtPayment.Amount,
                    Notes = debtPayment.Notes ?? _localizer.Get(SharedStrings.GeneralDataS299) /* تحصيل دين العميل */,
                    PaymentMethod = debtPayment.PaymentMethod.ToString(),
                    Links = new List<object> { $"DebtPayment:{debtPayment.Id}" },
                    Items = new List<TransactionItemDto>
                    {
                        new TransactionItemDto { Description = $"سداد آجل للعميل: {(debtPayment.Customer?.Name ?? _localizer.Get(SharedStrings.GeneralDataS298) /* عام */)}", Quantity = 1, UnitPrice = debtPayment.Amount, Total = debtPayment.Amount }
                    }
                };

            case "Transaction":
                // FindAsync looks the row up by primary key, so id here is a transaction id and
                // not a session id.
                var transaction = await context.CashDrawerTransactions.FindAsync(id);
                if (transaction == null) return null;

                // Reason is cleaned once for ID and once for Notes, so a Reason starting with
                // "~MD" shows the localized deposit text in both; PaymentMethod is the same fixed
                // string for every cash drawer row.
                var dto = new TransactionDetailsDto
                {
                    ID = CleanKeys(transaction.Reason) ?? transaction.Type.ToString(),
                    Date = transaction.Date,
                    Amount = transaction.Amount,
                    Notes = CleanKeys(transaction.Reason),
                    PaymentMethod = "نقدي",
                    User = transaction.UserName ?? transaction.User?.FullName ?? "---",
                    Links = new List<object> { $"Transaction:{transaction.Id}" }
                };

                // Each branch below sets the title, may add a second link to the source document,
                // and adds one line item; the Sale, Return, Purchase and supplier payment lines
                // use Math.Abs, so a Return stored as -25 shows 25.
                if (transaction.Type == CashDrawerTransactionType.Sale)
                {
                    dto.Title = _localizer.Get(SharedStrings.GeneralDataS397) /* بيع نقدي */;
                    dto.Links.Add($"Invoice:{transaction.InvoiceId}");
                    dto.Items.Add(new TransactionItemDto { Description = _localizer.Get(SharedStrings.DashboardS30) /* مبيعات نقدية */, Quantity = 1, UnitPrice = Math.Abs(transaction.Amount), Total = Math.Abs(transaction.Amount) });
                }
                else if (transaction.Type == CashDrawerTransactionType.Return)
                {
                    dto.Title = _localizer.Get(SharedStrings.JournalS629) /* مرتجع نقدي */;
                    dto.Links.Add($"InvoiceReturn:{transaction.InvoiceReturnId}");
                    dto.Items.Add(new TransactionItemDto { Description = _localizer.Get(SharedStrings.DashboardS31) /* مرتجع مبيعات */, Quantity = 1, UnitPrice = Math.Abs(transaction.Amount), Total = Math.Abs(transaction.Amount) });
                }
                else if (transaction.Type == CashDrawerTransactionType.Purchase)
                {
                    dto.Title = _localizer.Get(SharedStrings.PosDataS469) /* مشتريات نقدية */;
                    dto.Links.Add($"PurchaseOrder:{transaction.PurchaseOrderId}");
                    dto.Items.Add(new TransactionItemDto { Description = _localizer.Get(SharedStrings.DashboardS32) /* مشتريات بضاعة */, Quantity = 1, UnitPrice = Math.Abs(transaction.Amount), Total = Math.Abs(transaction.Amount) });
                }
                else if ((transaction.Type == CashDrawerTransactionType.ManualWithdrawal && transaction.SupplierPaymentId.HasValue) || transaction.Type == CashDrawerTransactionType.SupplierPayment)
                {
                    dto.Title = _localizer.Get(SharedStrings.PosDataS468) /* سداد مورد */;
                    // A SupplierPayment row without a SupplierPaymentId keeps only its Transaction
                    // link.
                    if (transaction.SupplierPaymentId.HasValue)
                        dto.Links.Add($"SupplierPayment:{transaction.SupplierPaymentId}");
                    
                    // This line uses the raw Reason rather than CleanKeys, so any "~MW" prefix
                    // appears as stored.
                    dto.Items.Add(new TransactionItemDto { Description = transaction.Reason ?? _localizer.Get(SharedStrings.DashboardS33) /* سداد دفعات للمورد */, Quantity = 1, UnitPrice = Math.Abs(transaction.Amount), Total = Math.Abs(transaction.Amount) });
                }
                else
                {
                    // Every other type, including ManualDeposit, Income, Expense and DebtPayment,
                    // lands here and keeps the signed amount, so a row stored as -40 shows a unit
                    // price and total of -40.
                    dto.Title = _localizer.Get(SharedStrings.LedgerDataS140) /* حركة صندوق */;
                    dto.Items.Add(new TransactionItemDto { Description = _localizer.Get(SharedStrings.AccountStatementDataS336) /* حركة مالية */, Quantity = 1, UnitPrice = transaction.Amount, Total = transaction.Amount });
                }

                // Title is set in every branch above, so the returned view always has one.
                return dto;

            default:
                return null;
        }
    }

    /// <summary>
    /// Turns stored reason strings that begin with one of two marker prefixes into readable text by
    /// swapping the three-character prefix for a localized label; null stays null and any other
    /// text is returned unchanged. Example: "~MD till top-up" becomes the "mat_deposit" text
    /// followed by " till top-up". The comparison is ordinal, so case matters and "~md" is left as
    /// it is.
    /// </summary>
    private string? CleanKeys(string? input)
    {
        if (input == null) return null;
        // Substring(3) keeps everything after the marker, including any leading space, and a
        // reason that is exactly "~MD" returns the label alone.
        if (input.StartsWith("~MD", StringComparison.Ordinal))
            return _localizer.Get("mat_deposit") + input.Substring(3);
        // Checked only after the "~MD" test fails, so at most one prefix is replaced.
        if (input.StartsWith("~MW", StringComparison.Ordinal))
            return _localizer.Get("mat_withdrawal") + input.Substring(3);
        return input;
    }
}
