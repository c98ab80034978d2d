/*
 * Assembles a full report for one cash drawer session. It loads the session with its user and
 * transactions, takes totals from BuildSessionSummaryAsync, then queries invoices and debt
 * payments dated inside the session's open window. Expenses, supplier payments and returns are
 * filtered from the already loaded transactions. Every source is merged into one activity timeline
 * sorted by time and packed with the raw transactions and the total item quantity sold.
 */
using Microsoft.EntityFrameworkCore;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.DTOs;
using JalneVik.Application.Validators;

namespace JalneVik.Application.Services;

public partial class CashDrawerService : ICashDrawerService
{
    public async Task<CashDrawerSessionDetailsDto> GetSessionDetailsAsync(int sessionId)
    {
        Log.Information("Fetching cash drawer session summary for session {SessionId}", sessionId);

        // The context lives only for this call and is disposed when the method returns, so every
        // query below shares it.
        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        Log.Information("Fetching session details...");
        // Suppliers are eager-loaded through both purchase orders and supplier payments because
        // the transaction lists built later read this in-memory graph without further queries.
        var session = await dbContext.CashDrawerSessions
            .Include(s => s.User)
            .Include(s => s.Transactions).ThenInclude(t => t.PurchaseOrder).ThenInclude(p => p.Supplier)
            .Include(s => s.Transactions).ThenInclude(t => t.SupplierPayment).ThenInclude(p => p.Supplier)
            .FirstOrDefaultAsync(s => s.Id == sessionId);

        Log.Information("Session found: {IsFound}", session != null);

        // An unknown session id stops the method here with an error instead of returning an empty
        // report.
        if (session == null)
            throw UserErrors.WithText(new ArgumentException("Session not found"), "Session not found: {0}");

        Log.Information("Fetching cash drawer session summary...");
        var summary = await BuildSessionSummaryAsync(dbContext, session);

        // For a session that is still open, the window runs up to the current UTC time, so
        // everything recorded so far is included.
        DateTime sessionEndTime = session.ClosedAt ?? DateTime.UtcNow;

        // Check if Debt tracking is enabled
        bool debtTrackingEnabled = await settingsService.GetSettingAsync<bool>("Settings_Master_DebtTracking", false);

        Log.Information("Fetching invoices for session {SessionId}", sessionId);

        // Both date bounds are inclusive and soft-deleted invoices are skipped. With debt tracking
        // on, the user condition is always true, so invoices from every user in the window are
        // listed, not only the session owner's.
        var invoicesEntity = await dbContext.Invoices
            .Include(i => i.Customer)
            .Include(i => i.User)
            .Include(i => i.Items)
                .ThenInclude(ii => ii.Product)
            .Where(i => (session.UserId == i.UserId || debtTrackingEnabled) &&
                        i.Date >= session.OpenedAt &&
                        i.Date <= sessionEndTime &&
                        !i.IsDeleted)
            .OrderByDescending(i => i.Date)
            .ToListAsync();

        Log.Information("Fetched {Count} invoices for session {SessionId}", invoicesEntity.Count);

        var invoices = invoicesEntity.Select(i => i.ToSalesReportDto()).ToList();

        // Uses the same window and user rule as the invoice query above.
        var debtPaymentsEntity = await dbContext.DebtPayments
            .Include(d => d.Customer)
            .Include(d => d.User)
            .Where(d => (session.UserId == d.UserId || debtTrackingEnabled) &&
                        d.PaymentDate >= session.OpenedAt &&
                        d.PaymentDate <= sessionEndTime)
            .OrderByDescending(d => d.PaymentDate)
            .ToListAsync();

        var debtPayments = debtPaymentsEntity.Select(d => d.ToDebtPaymentDto()).ToList();

        // These three lists skip deleted transactions and put the newest first.
        var expenses = session.Transactions
            .Where(t => t.Type == CashDrawerTransactionType.Expense && !t.IsDeleted)
            .OrderByDescending(t => t.Timestamp)
            .ToList();

        var supplierPayments = session.Transactions
            .Where(t => t.Type == CashDrawerTransactionType.SupplierPayment && !t.IsDeleted)
            .OrderByDescending(t => t.Timestamp)
            .ToList();

        var returns = session.Transactions
            .Where(t => t.Type == CashDrawerTransactionType.Return && !t.IsDeleted)
            .OrderByDescending(t => t.Timestamp)
            .ToList();

        var activities = new List<SessionActivityDto>();
        activities.Add(new SessionActivityDto
        {
            Time = session.OpenedAt,
            Description = stringLocalizer.Get("Activity_SessionOpened"),
            Type = CashDrawerTransactionType.SessionOpen.ToString(),
            Icon = "bi-box-arrow-in-right",
            UserName = session.User?.FullName ?? "System"
        });

        // Every invoice is tagged with the sale type; only the icon sets non-sale invoices apart.
        activities.AddRange(invoices.Select(i => new SessionActivityDto
        {
            Time = i.Date,
            Description = string.Format(stringLocalizer.Get("Activity_SaleRecorded"), i.CustomerName),
            Type = nameof(InvoiceType.Sale),
            Icon = i.Type == InvoiceType.Sale ? "bi-cart-check" : "bi-cart-dash",
            Amount = i.Total,
            UserName = i.UserName
        }));

        activities.AddRange(debtPayments.Select(d => new SessionActivityDto
        {
            Time = d.PaymentDate,
            Description = string.Format(stringLocalizer.Get("Activity_DebtPayment"), d.CustomerName),
            Type = nameof(CashDrawerTransactionType.DebtPayment),
            Icon = "bi-cash",
            Amount = d.Amount,
            UserName = d.UserName
        }));

        // Open and close transactions are left out here because those two timeline entries are
        // built from the session's own timestamps.
        activities.AddRange(session.Transactions.Where(t => t.Type != CashDrawerTransactionType.SessionOpen && t.Type != CashDrawerTransactionType.SessionClose && !t.IsDeleted)
            .Select(t => new SessionActivityDto
            {
                Time = t.Timestamp,
                Description = t.Description ?? t.Type.ToString(),
                Type = t.Type.ToString(),
                Icon = GetTransactionIcon(t.Type),
                Amount = t.Amount,
                UserName = t.UserName
            }));

        if (session.ClosedAt.HasValue)
        {
            // The closing user comes from the close transaction if one exists, else the session
            // owner, else "System".
            var closingTransaction = session.Transactions.FirstOrDefault(t => t.Type == CashDrawerTransactionType.SessionClose);
            var sessionClosingUserName = closingTransaction?.UserName ?? session.User?.FullName ?? "System";

            activities.Add(new SessionActivityDto
            {
                Time = session.ClosedAt.Value,
                Description = stringLocalizer.Get("Activity_SessionClosed"),
                Type = CashDrawerTransactionType.SessionClose.ToString(),
                Icon = "bi-box-arrow-right",
                UserName = sessionClosingUserName
            });
        }

        // Sums quantities over every line of every listed invoice; for example, lines of 2 and 1.5
        // units give 3.5.
        decimal totalProductsSold = invoices.SelectMany(i => i.Items).Sum(i => i.Qty);

        Log.Information("Total products sold for session {SessionId}: {TotalProductsSold}", sessionId, totalProductsSold);

        // OrderBy is stable, so entries with the same time keep the order they were added: open,
        // invoices, debt payments, transactions, close.
        var sortedActivities = activities.OrderBy(a => a.Time).ToList();

        // Transactions carries the whole loaded list unfiltered, including the open and close
        // entries.
        var details = new CashDrawerSessionDetailsDto
        {
            Summary = summary,
            Invoices = invoices,
            DebtPayments = debtPayments,
            TotalProductsSold = totalProductsSold,
            Expenses = expenses,
            SupplierPayments = supplierPayments,
            Returns = returns,
            Activities = sortedActivities,
            Transactions = session.Transactions.ToList()
        };
        return details;
    }
}
