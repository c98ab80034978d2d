/*
 * Builds the detailed view of one cash drawer session. It loads the session with its user and its
 * transactions (plus linked purchase orders, supplier payments and suppliers), then queries
 * invoices and debt payments dated inside the session's time window. The transactions are split
 * into expenses, supplier payments and returns. These sources feed a timeline sorted by time. A
 * setting decides whether invoices and payments from other users count, or only the session
 * owner's. All reads go through one context created per call.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using Serilog;


namespace JalneVik.Application.Services;

public partial class CashDrawerService : JalneVik.Application.Interfaces.ICashDrawerService
{
    /// <summary>
    /// Throws ArgumentException when no session has the given id; the summary is computed by
    /// GetSessionSummaryAsync on the same context.
    /// </summary>
    public async Task<CashDrawerSessionDetailsDto> GetSessionDetailsAsync(int sessionId)
    {
        Log.Information("Retrieving session details for Session ID: {SessionId}", sessionId);
        
        // The context is disposed when the method returns, so every query and navigation load must
        // happen before that.
        using var context = await _contextFactory.CreateDbContextAsync();
        
        Log.Information("Fetching CashDrawerSession from database");
        var session = await context.CashDrawerSessions
            .Include(s => s.User)
            .Include(s => s.Transactions)
                .ThenInclude(t => t.PurchaseOrder)
                .ThenInclude(po => po.Supplier)
            .Include(s => s.Transactions)
                .ThenInclude(t => t.SupplierPayment)
                .ThenInclude(sp => sp.Supplier)
            .FirstOrDefaultAsync(s => s.Id == sessionId);

        Log.Information("Session found: {IsFound}", session != null);
        
        if (session == null)
            throw new ArgumentException("Session not found.");

        Log.Information("Getting summary for session");
        var summary = await GetSessionSummaryAsync(context, session);

        // An open session has no ClosedAt, so its window runs to the current UTC time; e.g. a
        // session opened at 08:00 and still open at 12:30 covers 08:00 to 12:30, both ends
        // inclusive.
        var sessionEnd = session.ClosedAt ?? DateTime.UtcNow;
        // When true, the user filter in both queries below is bypassed and every user's invoices
        // and debt payments in the window are included; false is passed as the fallback.
        var includeChildUsers = await _settings.GetSettingAsync<bool>("SalesReport_IncludeChildUsers", false);
        
        Log.Information("Fetching sales for session from DB...");
        // Soft-deleted invoices are excluded; items and products are loaded so mapping and the
        // product count can read them.
        var salesQuery = context.Invoices
            .Include(i => i.Customer)
            .Include(i => i.User)
            .Include(i => i.Items)
            .ThenInclude(it => it.Product)
            .Where(i => (includeChildUsers || i.UserId == session.UserId)
                     && i.Date >= session.OpenedAt && i.Date <= sessionEnd && !i.IsDeleted);
        
        // Materialized once, newest first, and reused for the sales list, the timeline and the
        // product total.
        var invoicesList = await salesQuery.OrderByDescending(i => i.Date).ToListAsync();
        Log.Information("Found {SalesCount} invoices.", invoicesList.Count);
        var sales = invoicesList.Select(MapSalesReport).ToList();

        var debtPaymentsQuery = context.DebtPayments
            .Include(p => p.Customer)
            .Include(p => p.User)
            .Where(p => (includeChildUsers || p.UserId == session.UserId)
                     && p.PaymentDate >= session.OpenedAt && p.PaymentDate <= sessionEnd);
        
        var debtPaymentsList = await debtPaymentsQuery.OrderByDescending(p => p.PaymentDate).ToListAsync();
        var payments = debtPaymentsList.Select(MapDebtPayment).ToList();

        var allTransactions = session.Transactions.ToList();
        // Withdrawals are split by purchase order link: none means expense, present means supplier
        // payment. These come from the session's own transactions, so the child-user setting does
        // not affect them.
        var expenses = allTransactions.Where(t => t.Type == TransactionType.Withdrawal && t.PurchaseOrderId == null).OrderByDescending(t => t.Timestamp).ToList();
        var supplierPayments = allTransactions.Where(t => t.Type == TransactionType.Withdrawal && t.PurchaseOrderId != null).OrderByDescending(t => t.Timestamp).ToList();
        var returns = allTransactions.Where(t => t.Type == TransactionType.Return).OrderByDescending(t => t.Timestamp).ToList();

        // Generate Timeline
        var activities = new List<SessionActivityDto>();

        // 1. Session Open
        activities.Add(new SessionActivityDto
        {
            Time = session.OpenedAt,
            Description = _t.Get("SessionOpeningNote"),
            Type = "Session",
            Icon = "Unlock",
            UserName = session.User?.FullName ?? "Unknown"
        });

        // 2. Invoices
        activities.AddRange(invoicesList.Select(MapSessionActivity));

        // 3. Debt Payments
        activities.AddRange(debtPaymentsList.Select(MapSessionActivity));

        // 4. Internal Operations (Supplier Payments, Expenses, Returns)
        activities.AddRange(allTransactions.Where(IsInternalTransaction).Select(MapSessionActivity));

        // 5. Session Close
        if (session.ClosedAt.HasValue)
        {
            // The closer's name comes from the first transaction matching IsClosingTransaction,
            // falling back to the session owner and then "Unknown".
            var closedByUser = allTransactions.FirstOrDefault(IsClosingTransaction)?.UserName 
                               ?? session.User?.FullName ?? "Unknown";
                               
            activities.Add(new SessionActivityDto
            {
                Time = session.ClosedAt.Value,
                Description = _t.Get("SessionClosingNote"),
                Type = "Session",
                Icon = "Lock",
                UserName = closedByUser
            });
        }

        // Sums item quantities across all included invoices; e.g. one invoice with quantities 2
        // and 1 plus another with 3 gives 6.
        var totalProductsSold = invoicesList.SelectMany(i => i.Items).Sum(i => i.Quantity);
        
        Log.Information("Total products sold calculated: {ProductsCount}", totalProductsSold);

        // OrderBy is stable, so entries with equal times keep insertion order, e.g. the open entry
        // stays before an invoice stamped at the same instant.
        var sortedActivities = activities.OrderBy(a => a.Time).ToList();

        // Transactions is the full unsplit list, alongside the filtered Expenses, SupplierPayments
        // and Returns.
        return new CashDrawerSessionDetailsDto
        {
            Summary = summary,
            Invoices = sales,
            DebtPayments = payments,
            TotalProductsSold = totalProductsSold,
            Expenses = expenses,
            SupplierPayments = supplierPayments,
            Returns = returns,
            Activities = sortedActivities,
            Transactions = session.Transactions.ToList()
        };
    }
}
