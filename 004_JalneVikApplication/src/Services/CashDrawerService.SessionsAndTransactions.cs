/*
 * Opens, closes and reports on cash drawer sessions, records drawer transactions and customer
 * returns, and resolves single timeline entries into detail records. Every public method creates
 * its own database context from the factory and disposes it on return, so no tracked entities
 * carry over between calls. Two settings shape the behaviour: CashDrawer.IsEnabled gates the
 * session checks, and CashDrawer.IsShared lets any user's open session count and widens the
 * invoice and debt payment queries to all users. CalculateSessionSummaryInternalAsync computes the
 * expected balance for closing, summaries and details, and it reads the session's loaded
 * Transactions, so callers must include them first. Audit entries are written only after the
 * related save has run.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Text.Json;

using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Services;

public class CashDrawerService : ICashDrawerService
{
    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// Kept as a factory rather than one injected context, so each method works in its own unit of
    /// work and concurrent calls do not share change tracking.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly ISettingsService _settingsService;
    private readonly IAuthService _authService;
    private readonly IAuditService _auditService;

    public CashDrawerService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        ISettingsService settingsService,
        IAuthService authService,
        IAuditService auditService,
        JalneVik.Core.Interfaces.IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _settingsService = settingsService;
        _authService = authService;
        _auditService = auditService;
    }

    /// <summary>
    /// Opens a new session for userId and returns the saved entity. It refuses when the drawer is
    /// disabled or when an open session already blocks it. The new row keeps ClosedAt null, which
    /// is what every open-session query in this class looks for, and its UTC OpenedAt becomes the
    /// lower bound of the invoice and debt payment window used by the summary.
    /// </summary>
    public async Task<CashDrawerSession> StartSessionAsync(decimal openingBalance, int userId, string? notes = null)
    {
        // Check if Cash Drawer system is enabled
        if (!await _settingsService.GetSettingAsync("CashDrawer.IsEnabled", true))
        {
            // Thrown before any context is created, so a disabled drawer leaves the session tables
            // untouched.
            throw new InvalidOperationException("Cash Drawer system is disabled.");
        }

        using var context = await _contextFactory.CreateDbContextAsync();
        

        // Check for existing open session
        bool isShared = await _settingsService.GetSettingAsync<bool>("CashDrawer.IsShared", false);
        
        CashDrawerSession? existingSession;
        // In shared mode an open session by any user blocks opening another; otherwise only the
        // same user's open session does, so several users can each have one open.
        if (isShared)
        {
            existingSession = await context.CashDrawerSessions.FirstOrDefaultAsync(s => s.ClosedAt == null);
        }
        else
        {
            existingSession = await context.CashDrawerSessions.FirstOrDefaultAsync(s => s.UserId == userId && s.ClosedAt == null);
        }

        if (existingSession != null)
        {
            throw new InvalidOperationException("A session is already open.");
        }

        var session = new CashDrawerSession
        {
            UserId = userId,
            OpenedAt = DateTime.UtcNow,
            OpeningBalance = openingBalance,
            Notes = notes
        };

        context.CashDrawerSessions.Add(session);
        // Saving before the audit call means session.Id holds the stored key when it is logged
        // below.
        await context.SaveChangesAsync();

        // The audit detail shows the opening balance with two decimals in the current culture's
        // format and, when notes were given, appends them on a new line; for example 1250 with
        // notes "float" gives "Opening Balance: 1,250.00" followed by "float" on the next line
        // under an English culture.
        await _auditService.LogAsync(
            AuditActionType.CashDrawerSessionOpened, 
            "CashDrawerSession", 
            session.Id.ToString(), 
            _localizer.Get("CashDrawer_Legacy_148", "en"),
            null, 
            $"Opening Balance: {openingBalance:N2}" + (string.IsNullOrEmpty(notes) ? "" : "\n" + notes));

        return session;
    }

    /// <summary>
    /// Closes an open session by storing the counted cash, the computed expected balance and their
    /// difference, then adds a zero-amount closing transaction. An unknown id throws
    /// ArgumentException and a session that already has ClosedAt throws InvalidOperationException,
    /// so a session can be closed only once.
    /// </summary>
    public async Task EndSessionAsync(int sessionId, decimal actualBalance, string? notes = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var session = await context.CashDrawerSessions
            .Include(s => s.Transactions)
            .FirstOrDefaultAsync(s => s.Id == sessionId);

        if (session == null) throw new ArgumentException("Session not found", nameof(sessionId));
        if (session.ClosedAt != null) throw new InvalidOperationException("Session is already closed.");

        // The summary runs while ClosedAt is still null, so its window ends at the current UTC
        // time and takes in everything recorded up to the close; Transactions were included above
        // because the calculation reads them.
        var summary = await CalculateSessionSummaryInternalAsync(context, session);

        session.ClosedAt = DateTime.UtcNow;
        session.ActualBalance = actualBalance;
        session.ExpectedBalance = summary.ExpectedBalance;
        // Variance is actual minus expected, so a shortage is negative: 500.00 expected with
        // 480.00 counted gives -20.00.
        session.Variance = actualBalance - summary.ExpectedBalance;
        
        if (!string.IsNullOrEmpty(notes))
        {
            // New notes are appended after a line break and the result trimmed; when the session
            // had no notes the concatenation starts with a bare line break, which the trim
            // removes, leaving only the new text.
            session.Notes = (session.Notes + "\n" + notes).Trim();
        }

        // A missing current user throws here after the session fields were changed in memory but
        // before SaveChanges, so the close is not persisted.
        var currentUser = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("CashDrawer_Legacy_149"));

        // Record audit transaction for the closing shift
        var closingTransaction = new CashDrawerTransaction
        {
            CashDrawerSessionId = sessionId,
            Amount = 0, // Informational, doesn't affect balance
            Type = CashDrawerTransactionType.SessionClosed,
            Reason = "Close Shift",
            Date = DateTime.UtcNow,
            UserId = currentUser.Id.ToString(),
            UserName = currentUser.FullName
        };
        // This row has Type SessionClosed and the closing user's name, which
        // GetSessionDetailsAsync reads to show who closed the session. Its zero amount leaves the
        // expected balance unchanged, since the summary sums only other types.
        context.CashDrawerTransactions.Add(closingTransaction);

        // One SaveChanges stores the session update and the closing transaction together.
        await context.SaveChangesAsync();

        // The audit text repeats the three stored figures with two decimals and adds any new notes
        // after a Notes: prefix.
        string details = $"Expected: {session.ExpectedBalance:N2}, Actual: {actualBalance:N2}, Variance: {session.Variance:N2}";
        await _auditService.LogAsync(AuditActionType.CashDrawerSessionClosed, "CashDrawerSession", sessionId.ToString(), _localizer.Get("CashDrawer_Legacy_150", "en"), null, details + (string.IsNullOrEmpty(notes) ? "" : "\nNotes: " + notes));
    }

    /// <summary>
    /// Stores one drawer transaction with the given amount and optional links to the document
    /// behind it. The amount is saved as passed; the summary later adds ManualIn amounts as stored
    /// but takes absolute values for ManualOut, Expense, CustomerReturn, SupplierPayment and both
    /// void types, so for those the caller's sign does not change the expected balance.
    /// </summary>
    public async Task RecordTransactionAsync(
        int sessionId, 
        decimal amount, 
        CashDrawerTransactionType type, 
        string reason, 
        int? purchaseOrderId = null, 
        int? supplierPaymentId = null,
        int? invoiceId = null,
        int? debtPaymentId = null,
        int? invoiceReturnId = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        // The session is looked up even when the drawer is disabled, but it is only checked inside
        // the enabled branch below.
        var session = await context.CashDrawerSessions.FindAsync(sessionId);
        
        // If drawer is disabled, we don't require an open session for financial tracking
        if (await _settingsService.GetSettingAsync("CashDrawer.IsEnabled", true))
        {
            // With the drawer enabled the session must exist and be open; with it disabled neither
            // check runs.
            if (session == null) throw new ArgumentException("Session not found");
            if (session.ClosedAt != null) throw new InvalidOperationException("Session is closed.");
        }
        
        // Unlike ProcessReturnAsync, this method needs a signed-in user and throws
        // UnauthorizedAccessException without one, before anything is added to the context.
        var currentUser = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("CashDrawer_Legacy_151"));

        // A sessionId of zero or less becomes a null session link, which is how transactions get
        // recorded while the drawer is disabled; positive ids are stored as given.
        var transaction = new CashDrawerTransaction
        {
            CashDrawerSessionId = sessionId <= 0 ? null : sessionId,
            Amount = amount,
            Type = type,
            Reason = reason,
            Date = DateTime.UtcNow,
            PurchaseOrderId = purchaseOrderId,
            SupplierPaymentId = supplierPaymentId,
            InvoiceId = invoiceId,
            DebtPaymentId = debtPaymentId,
            InvoiceReturnId = invoiceReturnId,
            UserId = currentUser.Id.ToString(),
            UserName = currentUser.FullName
        };

        // The stopwatch times the save and, for audited types, the audit call; both timings go to
        // the console only.
        var sw = System.Diagnostics.Stopwatch.StartNew();
        context.CashDrawerTransactions.Add(transaction);
        await context.SaveChangesAsync();
        Console.WriteLine($"[PERF] CashDrawer Row Save: {sw.ElapsedMilliseconds}ms");

        sw.Restart();
        // Only manual cash in, manual cash out and expenses get an audit entry here; every other
        // type is saved without one from this method. The action starts as CashDrawerIn and is
        // replaced for ManualOut and Expense.
        if (type == CashDrawerTransactionType.ManualIn || type == CashDrawerTransactionType.ManualOut || type == CashDrawerTransactionType.Expense)
        {
            var auditAction = AuditActionType.CashDrawerIn;
            if (type == CashDrawerTransactionType.ManualOut) auditAction = AuditActionType.CashDrawerOut;
            if (type == CashDrawerTransactionType.Expense) auditAction = AuditActionType.ExpenseRecorded;
               
            // The change record is JSON holding the type name, amount, reason and the
            // transaction's UTC date; transaction.Id is usable as the entity key because the save
            // above has already run.
            var changes = JsonSerializer.Serialize(new { Type = type.ToString(), Amount = amount, Reason = reason, ActionDate = transaction.Date });
            await _auditService.LogAsync(
                auditAction, 
                nameof(CashDrawerTransaction), 
                transaction.Id.ToString(), 
                _localizer.Get("CashDrawer_Legacy_152", "en"), 
                null, 
                changes, 
                reason);
            Console.WriteLine($"[PERF] CashDrawer Transaction Audit: {sw.ElapsedMilliseconds}ms");
        }
        sw.Stop();
    }

    /// <summary>
    /// Returns the open session that applies to userId, with its transactions, or null when none is
    /// open. In shared mode userId is ignored and an open session of any user is returned. The
    /// drawer-enabled setting is not consulted here.
    /// </summary>
    public async Task<CashDrawerSession?> GetCurrentSessionAsync(int userId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        bool isShared = await _settingsService.GetSettingAsync<bool>("CashDrawer.IsShared", false);
        
        if (isShared)
        {
            return await context.CashDrawerSessions
                .Include(s => s.Transactions)
                .FirstOrDefaultAsync(s => s.ClosedAt == null);
        }
        else
        {
            return await context.CashDrawerSessions
                .Include(s => s.Transactions)
                .FirstOrDefaultAsync(s => s.UserId == userId && s.ClosedAt == null);
        }
    }

    /// <summary>
    /// Reports whether an open session applies to userId, using the same shared or per-user rule as
    /// GetCurrentSessionAsync but without loading the row.
    /// </summary>
    public async Task<bool> HasOpenSessionAsync(int userId)
    {
        // A disabled drawer reports true, so any check that demands an open session passes with
        // none.
        if (!await _settingsService.GetSettingAsync("CashDrawer.IsEnabled", true))
        {
            return true;
        }

        using var context = await _contextFactory.CreateDbContextAsync();

        bool isShared = await _settingsService.GetSettingAsync<bool>("CashDrawer.IsShared", false);

        if (isShared)
        {
            return await context.CashDrawerSessions.AnyAsync(s => s.ClosedAt == null);
        }
        else
        {
            return await context.CashDrawerSessions.AnyAsync(s => s.UserId == userId && s.ClosedAt == null);
        }
    }

    /// <summary>
    /// Returns the balance summary for any session, open or closed; Transactions are included
    /// because the calculation reads them from the entity. An unknown id throws ArgumentException.
    /// </summary>
    public async Task<CashDrawerSessionSummaryDto> GetSessionSummaryAsync(int sessionId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var session = await context.CashDrawerSessions
            .Include(s => s.Transactions)
            .FirstOrDefaultAsync(s => s.Id == sessionId);

        if (session == null) throw new ArgumentException("Session not found");

        return await CalculateSessionSummaryInternalAsync(context, session);
    }

    /// <summary>
    /// Builds the full report for one session: the summary, invoices and debt payments in the
    /// session window, typed transaction lists, a time-sorted activity timeline and the number of
    /// items sold. Timeline entries carry RelatedEntityType and RelatedEntityId values, and the
    /// Invoice, DebtPayment, SupplierPayment and CashDrawerTransaction values match the type
    /// strings GetTransactionDetailsAsync accepts.
    /// </summary>
    public async Task<CashDrawerSessionDetailsDto> GetSessionDetailsAsync(int sessionId)
    {
        Serilog.Log.Information("🏦 CashDrawerService: Fetching session details for ID {SessionId}", sessionId);

        using var context = await _contextFactory.CreateDbContextAsync();
        
        Serilog.Log.Information("🏦 CashDrawerService: Executing main session query with includes...");

        // User feeds the opening and closing entries; the supplier paths are loaded so the
        // Transactions list handed back in the dto already carries supplier names.
        var session = await context.CashDrawerSessions
            .Include(s => s.User)
            .Include(s => s.Transactions)
                .ThenInclude(t => t.PurchaseOrder)
                    .ThenInclude(po => po.Supplier)
            .Include(s => s.Transactions)
                .ThenInclude(t => t.SupplierPayment)
                    .ThenInclude(sp => sp.Supplier)
            .FirstOrDefaultAsync(s => s.Id == sessionId);

        Serilog.Log.Information("🏦 CashDrawerService: Main query finished. Session found: {IsFound}", session != null);

        // An unknown id throws ArgumentException rather than producing an empty report.
        if (session == null) throw new ArgumentException("Session not found");

        Serilog.Log.Information("🏦 CashDrawerService: Calculating session summary...");
        // Reuse the shared calculation logic
        var summary = await CalculateSessionSummaryInternalAsync(context, session);

        // An open session's window ends now in UTC, a closed one at ClosedAt; both queries below
        // treat the start and end as inclusive.
        var endDate = session.ClosedAt ?? DateTime.UtcNow;
        
        // Fetch Invoices directly (bypass repository for this dashboard view)
        bool isShared = await _settingsService.GetSettingAsync<bool>("CashDrawer.IsShared", false);
        
        Serilog.Log.Information("🏦 CashDrawerService: Fetching invoices for report...");
        // Invoices of every status except deleted ones are loaded, cancelled ones included, so
        // they can appear in the list and timeline; the user filter drops away in shared mode. The
        // summary counts only active cash invoices, so this list can hold more than the cash sales
        // figure reflects.
        var reportInvoices = await context.Invoices
            .Include(i => i.Customer)
            .Include(i => i.User)
            .Include(i => i.Items)
                .ThenInclude(item => item.Product)
            .Where(i => (isShared || i.UserId == session.UserId) &&
                        i.Date >= session.OpenedAt && i.Date <= endDate && 
                        !i.IsDeleted)
            .OrderByDescending(i => i.Date)
            .ToListAsync();
        Serilog.Log.Information("🏦 CashDrawerService: Invoices loaded: {Count}", reportInvoices.Count);

        // Invoices without a customer get a localized fallback name, and the list keeps the
        // newest-first order of the query.
        var invoiceDtos = reportInvoices.Select(i => new SalesReportDto
        {
            InvoiceId = i.Id,
            InvoiceNumber = i.InvoiceNumber,
            Date = i.Date,
            CustomerName = i.Customer?.Name ?? _localizer.Get("SalesReportDto_Legacy_017"),
            PaymentType = i.PaymentType,
            TotalAmount = i.Total,
            Status = i.Status
        }).ToList();

        // Fetch Debt Payments directly
        var rawDebtPayments = await context.DebtPayments
            .Include(d => d.Customer)
            .Include(d => d.User)
            .Where(d => (isShared || d.UserId == session.UserId) && 
                        d.PaymentDate >= session.OpenedAt && d.PaymentDate <= endDate)
            .OrderByDescending(d => d.PaymentDate)
            .ToListAsync();

        // Each debt payment dto carries customer name, amount, date and notes; the query used the
        // same shared-or-owner rule and inclusive window as the invoices.
        var debtPaymentsList = rawDebtPayments.Select(d => new DebtPaymentDto
        {
            Id = d.Id,
            CustomerName = d.Customer.Name,
            Amount = d.Amount,
            Date = d.PaymentDate,
            Notes = d.Notes
        }).ToList();

        // Fetch Transactions
        var expenses = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.Expense).OrderByDescending(t => t.Date).ToList();
        // The expense, supplier payment and return lists each take every session transaction of
        // that type, newest first, and are returned as entities rather than dtos.
        var purchases = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.SupplierPayment).OrderByDescending(t => t.Date).ToList();
        // In the timeline built next, SessionClosed, Sale and DebtPayment transactions are left
        // out: closing gets its own entry from ClosedAt, and sales and debt payments are shown
        // from the invoice and debt payment records instead. Among the remaining transactions,
        // ManualIn and Purchase are tagged Info, VoidSupplierPayment Success and all others
        // Warning; Purchase entries link to their purchase order, supplier payments with a
        // SupplierPaymentId link to that payment, and the rest link to the transaction itself.
        var returns = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.CustomerReturn).OrderByDescending(t => t.Date).ToList();

        // Build Activity Timeline
        var activities = new List<SessionActivityDto>();

        // 0. Session Opening
        activities.Add(new SessionActivityDto
        {
            Time = session.OpenedAt,
            Description = _localizer.Get("CashDrawer_Legacy_153"),
            Type = "Info",
            Icon = "Login",
            UserName = session.User?.FullName ?? "Unknown"
        });

        // 1. Invoices
        activities.AddRange(reportInvoices.Select(i => new SessionActivityDto
        {
            Time = i.Date,
            Description = i.Status == InvoiceStatus.Cancelled ? _localizer.Get("CashDrawer_Legacy_154") : _localizer.Get("CashDrawer_Legacy_155"),
            Type = i.Status == InvoiceStatus.Cancelled ? "Warning" : "Success",
            Icon = i.Status == InvoiceStatus.Cancelled ? "FileCancelOutline" : "FileDocumentOutline",
            UserName = i.User?.FullName ?? "Unknown",
            RelatedEntityId = i.Id,
            RelatedEntityType = "Invoice"
        }));

        // 2. Debt Payments
        activities.AddRange(rawDebtPayments.Select(d => new SessionActivityDto
        {
            Time = d.PaymentDate,
            Description = _localizer.Get("CashDrawer_Legacy_156"),
            Type = "Success",
            Icon = "CashRegister",
            UserName = d.User?.FullName ?? "Unknown",
            RelatedEntityId = d.Id,
            RelatedEntityType = "DebtPayment"
        }));

        // 3. Transactions (Expenses, Purchases, etc.)
        activities.AddRange(session.Transactions.Where(t => t.Type != CashDrawerTransactionType.SessionClosed && t.Type != CashDrawerTransactionType.Sale && t.Type != CashDrawerTransactionType.DebtPayment).Select(t => new SessionActivityDto
        {
            Time = t.Date,
            Description = t.Type switch 
            {
                CashDrawerTransactionType.Expense => _localizer.Get("CashDrawer_Legacy_049"),
                CashDrawerTransactionType.ManualIn => _localizer.Get("CashDrawer_Legacy_050"),
                CashDrawerTransactionType.ManualOut => _localizer.Get("CashDrawer_Legacy_051"),
                CashDrawerTransactionType.CustomerReturn => _localizer.Get("CashDrawer_Legacy_035"),
                CashDrawerTransactionType.InvoiceVoidAdjustment => _localizer.Get("CashDrawer_Legacy_052"),
                CashDrawerTransactionType.SupplierPayment => _localizer.Get("CashDrawer_Legacy_036"),
                CashDrawerTransactionType.VoidSupplierPayment => _localizer.Get("CashDrawer_Legacy_029"),
                CashDrawerTransactionType.VoidCustomerPayment => _localizer.Get("CashDrawer_Legacy_037"),
                CashDrawerTransactionType.Purchase => t.Reason ?? _localizer.Get("CashDrawer_Legacy_157"),
                _ => _localizer.Get("CashDrawer_Legacy_158")
            },
            Type = t.Type == CashDrawerTransactionType.ManualIn ? "Info" :
                   t.Type == CashDrawerTransactionType.Purchase ? "Info" :
                   t.Type == CashDrawerTransactionType.VoidSupplierPayment ? "Success" :
                   t.Type == CashDrawerTransactionType.VoidCustomerPayment ? "Warning" : "Warning",
            Icon = t.Type == CashDrawerTransactionType.Expense ? "CashMinus" :
                   t.Type == CashDrawerTransactionType.ManualOut ? "CashMinus" :
                   t.Type == CashDrawerTransactionType.SupplierPayment ? "TruckFast" :
                   t.Type == CashDrawerTransactionType.CustomerReturn ? "CartArrowUp" :
                   t.Type == CashDrawerTransactionType.InvoiceVoidAdjustment ? "FileCancel" :
                   t.Type == CashDrawerTransactionType.VoidSupplierPayment ? "Restore" :
                   t.Type == CashDrawerTransactionType.VoidCustomerPayment ? "Restore" :
                   t.Type == CashDrawerTransactionType.Purchase ? "ClipboardList" : "BankTransfer",
            UserName = t.UserName ?? "Unknown",
            Notes = t.Reason,
            RelatedEntityId = t.Type == CashDrawerTransactionType.Purchase ? t.PurchaseOrderId : 
                              (t.Type == CashDrawerTransactionType.SupplierPayment && t.SupplierPaymentId != null ? t.SupplierPaymentId : t.Id),
            RelatedEntityType = t.Type == CashDrawerTransactionType.Purchase ? "PurchaseOrder" :
                                (t.Type == CashDrawerTransactionType.SupplierPayment && t.SupplierPaymentId != null ? "SupplierPayment" : "CashDrawerTransaction")
        }));

        // 4. Session Closing
        if (session.ClosedAt != null)
        {
            // The closing entry names the user of the SessionClosed transaction that
            // EndSessionAsync writes, falling back to the session owner and then to Unknown.
            var closingUser = session.Transactions.FirstOrDefault(t => t.Type == CashDrawerTransactionType.SessionClosed)?.UserName ?? session.User?.FullName ?? "Unknown";
            activities.Add(new SessionActivityDto
            {
                Time = session.ClosedAt.Value,
                Description = _localizer.Get("CashDrawer_Legacy_159"),
                Type = "Info",
                Icon = "Logout",
                UserName = closingUser
            });
        }

        // Quantities are summed over every loaded invoice whatever its status; for example one
        // invoice with lines of 2 and 3 units and another with 1 unit give 6.
        var totalProductsSold = reportInvoices.SelectMany(i => i.Items).Sum(item => item.Quantity);
        Serilog.Log.Information("🏦 CashDrawerService: Total products sold calculated: {TotalProducts}", totalProductsSold);

        // Sorting puts the timeline oldest first; because LINQ OrderBy is stable, entries sharing
        // a timestamp stay in insertion order, with the opening entry first and the closing entry
        // last.
        var finalActivities = activities.OrderBy(a => a.Time).ToList();

        // Transactions hands back the full loaded list, SessionClosed rows included, next to the
        // filtered lists.
        var dto = new CashDrawerSessionDetailsDto
        {
            Summary = summary,
            Invoices = invoiceDtos,
            DebtPayments = debtPaymentsList,
            TotalProductsSold = totalProductsSold,
            Expenses = expenses,
            SupplierPayments = purchases,
            Returns = returns,
            Activities = finalActivities,
            Transactions = session.Transactions.ToList()
        };

        return dto;
    }

    /// <summary>
    /// Computes the cash the drawer should hold. Invoice and debt payment totals come from database
    /// queries over the session window, manual, expense, return, supplier and void totals come from
    /// session.Transactions, which the caller must have loaded, and old invoice voids are queried
    /// separately. Example: opening 100, cash sales 300, debt payments 50, manual in 20, manual out
    /// 10, expenses 15, returns 25, supplier payments 40, supplier payment voids 5 and old invoice
    /// voids 30 give 100 + 300 + 50 + 20 - 10 - 15 - 25 - 40 + 5 - 30 = 355.
    /// </summary>
    private async Task<CashDrawerSessionSummaryDto> CalculateSessionSummaryInternalAsync(JalneVikDbContext context, CashDrawerSession session)
    {
        // An open session is measured up to the current UTC time.
        var endDate = session.ClosedAt ?? DateTime.UtcNow;
        // Shared mode counts sales and debt payments by every user in the window, not only the
        // session owner's.
        bool isShared = await _settingsService.GetSettingAsync<bool>("CashDrawer.IsShared", false);

        // Only active, non-deleted cash invoices flagged AffectsCashDrawer count, so other payment
        // types and cancelled invoices add nothing; dates are inclusive at both ends.
        var cashSales = await context.Invoices
            .Where(i => (isShared || i.UserId == session.UserId) && 
                        i.Date >= session.OpenedAt && i.Date <= endDate &&
                        i.PaymentType == PaymentType.Cash && 
                        i.AffectsCashDrawer &&
                        i.Status == InvoiceStatus.Active && !i.IsDeleted)
            .SumAsync(i => i.Total);

        // Debt payments count only when flagged AffectsCashDrawer; no payment type filter applies
        // to them here.
        var debtPayments = await context.DebtPayments
            .Where(d => (isShared || d.UserId == session.UserId) && 
                        d.PaymentDate >= session.OpenedAt && d.PaymentDate <= endDate &&
                        d.AffectsCashDrawer)
            .SumAsync(d => d.Amount);

        // ManualIn is summed as stored, so its sign matters; every outflow and void total below
        // takes absolute values, so the stored sign of those rows is ignored.
        var manualIn = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.ManualIn).Sum(t => t.Amount);
        var manualOut = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.ManualOut).Sum(t => Math.Abs(t.Amount));
        var expenses = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.Expense).Sum(t => Math.Abs(t.Amount));
        var returns = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.CustomerReturn).Sum(t => Math.Abs(t.Amount));
        var supplierPayments = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.SupplierPayment).Sum(t => Math.Abs(t.Amount));
        var voidSupplierPayments = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.VoidSupplierPayment).Sum(t => Math.Abs(t.Amount));
        var voidCustomerPayments = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.VoidCustomerPayment).Sum(t => Math.Abs(t.Amount));

        // Old invoice void adjustments (where Date < OpenedAt)
        var oldInvoiceVoids = Math.Abs(await context.CashDrawerTransactions
            .Include(t => t.Invoice)
            .Where(t => t.CashDrawerSessionId == session.Id && 
                        t.Type == CashDrawerTransactionType.InvoiceVoidAdjustment &&
                        (t.Invoice == null || t.Invoice.Date < session.OpenedAt))
            .SumAsync(t => t.Amount));

        // Void adjustments for invoices dated before OpenedAt, or with no linked invoice, are
        // subtracted separately because such invoices lie outside the cash sales query, while an
        // invoice inside the window counts in cash sales only while its status is Active. The
        // absolute value of their net sum is used. Voided supplier payments are added back and
        // voided customer payments subtracted.
        var expectedBalance = session.OpeningBalance + cashSales + debtPayments + manualIn - manualOut - expenses - returns - supplierPayments 
                              + voidSupplierPayments - voidCustomerPayments - oldInvoiceVoids;

        // The dto leaves out the void and old-invoice totals; they show only through
        // ExpectedBalance.
        return new CashDrawerSessionSummaryDto
        {
            SessionId = session.Id,
            OpeningBalance = session.OpeningBalance,
            CashSales = cashSales,
            DebtPayments = debtPayments,
            ManualIn = manualIn,
            ManualOut = manualOut,
            Expenses = expenses,
            SupplierPayments = supplierPayments,
            Returns = returns,
            ExpectedBalance = expectedBalance
        };
    }

    /// <summary>
    /// Lists closed sessions only, latest close first, with their users loaded; a null userId
    /// returns every user's history.
    /// </summary>
    public async Task<IEnumerable<CashDrawerSession>> GetSessionHistoryAsync(int? userId = null)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        var query = context.CashDrawerSessions.Where(s => s.ClosedAt != null);

        if (userId.HasValue)
        {
            query = query.Where(s => s.UserId == userId.Value);
        }
        
        return await query
            .Include(s => s.User)
            .OrderByDescending(s => s.ClosedAt)
            .ToListAsync();
    }



    /// <summary>
    /// Records a customer return as a negative drawer transaction and adds the quantity back to
    /// stock with a matching stock movement. The session is checked only when the drawer is
    /// enabled, and a sessionId of zero or less stores no session link.
    /// </summary>
    public async Task ProcessReturnAsync(int sessionId, int productId, decimal quantity, decimal returnAmount, string? reason)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // The explicit transaction wraps the single SaveChanges below, so the cash row, stock
        // change and movement are stored together or not at all.
        using var transaction = await context.Database.BeginTransactionAsync();
        // The flag keeps a failure in the audit call after commit from attempting a rollback of
        // committed work; that failure is still rethrown, so the caller sees an error even though
        // the return was saved.
        bool committed = false;
        try
        {
            // Fetch product to update stock
            var product = await context.Products.FindAsync(productId);
            // A missing product throws before anything is added to the context.
            if (product == null) throw new ArgumentException("Product not found");

            // The current user may be null here; the cash row then gets no user id and the name
            // Unknown.
            var currentUser = _authService.CurrentUser;
            
            // Debug log for return processing
            bool isDrawerEnabled = await _settingsService.GetSettingAsync("CashDrawer.IsEnabled", true);
            Serilog.Log.Information(">>> DEBUG_RETURN: ProcessReturnAsync called. sessionId={SessionId}, productId={ProductId}, quantity={Quantity}, returnAmount={ReturnAmount}, isDrawerEnabled={IsDrawerEnabled}",
                sessionId, productId, quantity, returnAmount, isDrawerEnabled);

            // Only validate session if drawer is enabled
            if (isDrawerEnabled)
            {
                var session = await context.CashDrawerSessions.FindAsync(sessionId);
                if (session == null) throw new ArgumentException("Session not found");
                if (session.ClosedAt != null) throw new InvalidOperationException("Session is closed.");
            }

            // Record transaction (Negative Amount to reduce drawer cash)
            var cashTransaction = new CashDrawerTransaction
            {
                CashDrawerSessionId = sessionId <= 0 ? null : sessionId,
                Amount = -Math.Abs(returnAmount),
                Type = CashDrawerTransactionType.CustomerReturn,
                Reason = reason ?? string.Format(_localizer.Get("CashDrawer_Legacy_160", "en"), product.Name, quantity),
                Date = DateTime.UtcNow,
                UserId = currentUser?.Id.ToString(),
                UserName = currentUser?.FullName ?? "Unknown"
            };

            // Amount was forced negative whatever sign the caller passed, so 5 and -5 both store
            // -5; without a reason the text is formatted from the product name and quantity.
            context.CashDrawerTransactions.Add(cashTransaction);
            Serilog.Log.Information(">>> DEBUG_RETURN: CashDrawerTransaction (Type=Return, Amount={Amount}, Date={Date:o}, SessionId={SessionId}) added to context, about to SaveChanges. isDrawerEnabled={IsDrawerEnabled}",
                cashTransaction.Amount, cashTransaction.Date, cashTransaction.CashDrawerSessionId, isDrawerEnabled);

            // Update Stock and record movement (ALWAYS perform this)
            decimal stockBefore = product.Quantity;
            // Stock rises by the returned quantity and the movement records both balances: 10 in
            // stock with 3 returned stores 10 before and 13 after.
            product.Quantity += quantity;
            product.UpdatedAt = DateTime.UtcNow;
            // Use current user id when available; fall back to user 1
            int performingUserId = currentUser?.Id ?? 1;
            // The movement reference is built from the current UTC tick count.
            context.StockMovements.Add(new StockMovement
            {
                ProductId = productId,
                UserId = performingUserId,
                Type = MovementType.Return,
                Quantity = quantity,
                BalanceBefore = stockBefore,
                BalanceAfter = product.Quantity,
                Reason = reason,
                Reference = "Return-" + DateTime.UtcNow.Ticks,
                Date = DateTime.UtcNow
            });

            // Nothing reaches the database before this save, which sends the cash row, stock
            // change and movement together inside the open transaction.
            await context.SaveChangesAsync();
            await transaction.CommitAsync();
            committed = true;
            
            // The audit runs after commit and outside the database transaction.
            await _auditService.LogAsync(
                AuditActionType.ReturnCreated,
                "Product",
                productId.ToString(),
                _localizer.Get("CashDrawer_Legacy_161", "en"),
                null,
                $"Product: {product.Name}, Qty: {quantity}, Amount: {returnAmount:N2}",
                null);
        }
        catch (Exception)
        {
            // Rolls back only when the commit was not reached; the exception is rethrown either
            // way.
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Resolves one timeline entry into a detail dto by the type string the timeline assigns:
    /// SupplierPayment, Invoice, DebtPayment or CashDrawerTransaction. Any other string, or an id
    /// with no matching row, returns null. TransactionType carries the kind shown to the caller,
    /// such as Sale for invoices and CustomerPayment for debt payments.
    /// </summary>
    public async Task<TransactionDetailsDto?> GetTransactionDetailsAsync(int id, string type)
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        if (type == "SupplierPayment")
        {
            var p = await context.SupplierPayments
                .Include(p => p.Supplier)
                .Include(p => p.User)
                .FirstOrDefaultAsync(p => p.Id == id);
            
            if (p == null) return null;

            return new TransactionDetailsDto
            {
                Id = p.Id,
                Type = "SupplierPayment",
                Date = p.PaymentDate,
                Amount = p.Amount,
                PartyName = p.Supplier.Name,
                PartyLabel = _localizer.Get("TransactionDetailsDto_Legacy_021"),
                UserName = p.User?.FullName ?? "Unknown",
                Description = _localizer.Get("CashDrawer_Legacy_036"),
                IconKey = "TruckFast",
                TransactionType = "SupplierPayment"
            };
        }
        else if (type == "Invoice")
        {
            var i = await context.Invoices
                .Include(i => i.Customer)
                .Include(i => i.Items).ThenInclude(it => it.Product)
                .Include(i => i.User)
                .FirstOrDefaultAsync(i => i.Id == id);

            if (i == null) return null;

            // Items are listed as name with quantity in parentheses, joined by commas; two lines
            // give for example "Bread (2), Milk (1.5)".
            var items = i.Items != null ? string.Join(", ", i.Items.Select(it => $"{it.ProductName} ({it.Quantity})")) : string.Empty;
            string discountPart = "";
            // Manual and loyalty discounts are combined into one total, and the discount line
            // appears only when that total is positive.
            decimal totalDiscount = i.DiscountAmount + i.LoyaltyDiscount;
            if (totalDiscount > 0)
            {
                // The loyalty label is chosen whenever any loyalty discount exists, even if a
                // manual discount is part of the total.
                string label = i.LoyaltyDiscount > 0 ? _localizer.Get("CashDrawer_Legacy_162") : _localizer.Get("CashDrawer_Legacy_053");
                string currency = _localizer.Get("Currency_DZ");
                // Percentage discounts show the rate with up to two decimals plus the combined
                // total rounded to whole units, so 12.5 with a 150.4 total shows 12.5% and 150;
                // otherwise only the rounded amount shows. Either form starts with a line break so
                // it sits on its own line in the notes.
                if (i.DiscountType == DiscountType.Percentage && i.DiscountPercentage > 0)
                {
                    discountPart = $"\n{label}: {i.DiscountPercentage:0.##}% ({totalDiscount:N0} {currency})";
                }
                else
                {
                    discountPart = $"\n{label}: {totalDiscount:N0} {currency}";
                }
            }

            return new TransactionDetailsDto
            {
                Id = i.Id,
                Type = "Invoice",
                Date = i.Date,
                Amount = i.Total,
                PartyName = i.Customer?.Name ?? _localizer.Get("SalesReportDto_Legacy_017"),
                PartyLabel = _localizer.Get("CashDrawer_Legacy_082"),
                Reference = i.InvoiceNumber,
                UserName = i.User?.FullName ?? "Unknown",
                Description = string.Format(_localizer.Get("CashDrawer_Legacy_165"), i.PaymentType),
                Notes = string.Format(_localizer.Get("CashDrawer_Legacy_166"), items, discountPart),
                IconKey = "Cart",
                TransactionType = "Sale"
            };
        }
        else if (type == "DebtPayment")
        {
            // The linked invoice supplies the reference number; without one a localized fallback
            // is used.
            var p = await context.DebtPayments
                .Include(p => p.Customer)
                .Include(p => p.Invoice)
                .Include(p => p.User)
                .FirstOrDefaultAsync(p => p.Id == id);

            if (p == null) return null;
            return new TransactionDetailsDto
            {
                Id = p.Id,
                Type = "DebtPayment",
                Date = p.PaymentDate,
                Amount = p.Amount,
                Reference = p.Invoice?.InvoiceNumber ?? _localizer.Get("CashDrawer_Legacy_167"),
                PartyName = p.Customer?.Name ?? _localizer.Get("CashDrawer_Legacy_168"),
                PartyLabel = _localizer.Get("TransactionDetailsDto_Legacy_022"),
                UserName = p.User?.FullName ?? "Unknown",
                Description = _localizer.Get("CashDrawer_Legacy_169"),
                Notes = p.Notes,
                IconKey = "CashRegister",
                TransactionType = "CustomerPayment"
            };
        }
        else if (type == "CashDrawerTransaction")
        {
            // Every navigation a transaction type may use for its party or reference is loaded in
            // one query, along with the session's user for the user name fallback.
            var t = await context.CashDrawerTransactions
                .Include(t => t.CashDrawerSession)
                    .ThenInclude(s => s.User)
                .Include(t => t.SupplierPayment)
                    .ThenInclude(sp => sp.Supplier)
                .Include(t => t.PurchaseOrder)
                    .ThenInclude(po => po.Supplier)
                .Include(t => t.Invoice)
                    .ThenInclude(i => i.Customer)
                .Include(t => t.DebtPayment)
                    .ThenInclude(dp => dp.Customer)
                .FirstOrDefaultAsync(t => t.Id == id);

            if (t == null) return null;

            // Map back to unified structure
            string icon = "Information";
            // These defaults stay in place for types the switches below do not list, such as
            // Purchase.
            string desc = _localizer.Get("CashDrawer_Legacy_170");
            
            icon = t.Type switch
            {
                CashDrawerTransactionType.SupplierPayment => "TruckFast",
                CashDrawerTransactionType.Expense => "CashMinus",
                CashDrawerTransactionType.ManualIn => "CashPlus",
                CashDrawerTransactionType.ManualOut => "CashMinus",
                CashDrawerTransactionType.CustomerReturn => "CartArrowUp",
                CashDrawerTransactionType.InvoiceVoidAdjustment => "FileCancel",
                CashDrawerTransactionType.VoidSupplierPayment => "Restore",
                CashDrawerTransactionType.VoidCustomerPayment => "Restore",
                CashDrawerTransactionType.Sale => "Cart",
                CashDrawerTransactionType.DebtPayment => "CashPlus",
                _ => icon
            };
            
            desc = t.Type switch
            {
                CashDrawerTransactionType.SupplierPayment => _localizer.Get("CashDrawer_Legacy_036"),
                CashDrawerTransactionType.Expense => _localizer.Get("CashDrawer_Legacy_049"),
                CashDrawerTransactionType.ManualIn => _localizer.Get("CashDrawer_Legacy_050"),
                CashDrawerTransactionType.ManualOut => _localizer.Get("CashDrawer_Legacy_051"),
                CashDrawerTransactionType.CustomerReturn => _localizer.Get("CashDrawer_Legacy_035"),
                CashDrawerTransactionType.InvoiceVoidAdjustment => _localizer.Get("CashDrawer_Legacy_052"),
                CashDrawerTransactionType.VoidSupplierPayment => _localizer.Get("CashDrawer_Legacy_029"),
                CashDrawerTransactionType.VoidCustomerPayment => _localizer.Get("CashDrawer_Legacy_037"),
                CashDrawerTransactionType.Sale => _localizer.Get("CashDrawer_Legacy_083"),
                CashDrawerTransactionType.DebtPayment => _localizer.Get("CashDrawer_Legacy_084"),
                _ => desc
            };
            // The party starts as a localized default and is replaced below only when the type has
            // a linked record that names one.
            string defaultParty = _localizer.Get("CashDrawer_Legacy_171");
            string defaultPartyLabel = _localizer.Get("TransactionDetailsDto_Legacy_081");
            string? reason = t.Reason;

            // Sales and debt payments change party and label only when their link exists; supplier
            // payments and both void types set the label unconditionally and the party only when
            // the linked name is present.
            if (t.Type == CashDrawerTransactionType.Sale && t.Invoice != null)
            {
                defaultParty = t.Invoice.Customer?.Name ?? _localizer.Get("SalesReportDto_Legacy_017");
                defaultPartyLabel = _localizer.Get("CashDrawer_Legacy_082");
            }
            else if (t.Type == CashDrawerTransactionType.DebtPayment && t.DebtPayment?.Customer != null)
            {
                defaultParty = t.DebtPayment.Customer.Name;
                defaultPartyLabel = _localizer.Get("TransactionDetailsDto_Legacy_022");
            }
            else if (t.Type == CashDrawerTransactionType.SupplierPayment)
            {
                defaultPartyLabel = _localizer.Get("TransactionDetailsDto_Legacy_021");
                if (t.SupplierPayment?.Supplier != null)
                {
                    defaultParty = t.SupplierPayment.Supplier.Name;
                }
            }
            else if (t.Type == CashDrawerTransactionType.VoidSupplierPayment)
            {
                // A voided supplier payment takes its supplier from the linked purchase order
                // rather than from a supplier payment link.
                defaultPartyLabel = _localizer.Get("TransactionDetailsDto_Legacy_021");
                if (t.PurchaseOrder?.Supplier != null)
                {
                    defaultParty = t.PurchaseOrder.Supplier.Name;
                }
            }
            else if (t.Type == CashDrawerTransactionType.VoidCustomerPayment)
            {
                defaultPartyLabel = _localizer.Get("TransactionDetailsDto_Legacy_022");
                if (t.DebtPayment?.Customer != null)
                {
                    defaultParty = t.DebtPayment.Customer.Name;
                }
            }

            // The purchase order number wins over the invoice number when both are linked; with
            // neither the reference is null.
            string? reference = t.PurchaseOrder?.OrderNumber ?? t.Invoice?.InvoiceNumber;

            // Amount is shown without sign, so inflows and outflows both appear positive; the user
            // name falls back from the transaction's own name to the session owner's and then to
            // Unknown.
            return new TransactionDetailsDto
            {
                Id = t.Id,
                Type = "CashDrawerTransaction",
                Date = t.Date,
                Amount = Math.Abs(t.Amount),
                PartyName = defaultParty,
                PartyLabel = defaultPartyLabel,
                Reference = reference,
                UserName = !string.IsNullOrEmpty(t.UserName) ? t.UserName : (!string.IsNullOrEmpty(t.CashDrawerSession?.User?.FullName) ? t.CashDrawerSession.User.FullName : "Unknown"),
                Notes = reason,
                Description = desc,
                IconKey = icon,
                TransactionType = t.Type.ToString()
            };
        }

        // Reached only for a type string none of the branches above match.
        return null;
    }
}
