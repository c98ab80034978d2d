/*
 * Runs the cash drawer sessions of a point-of-sale system and works out their money totals. A
 * cashier opens a session with StartSessionAsync, RecordTransactionAsync adds drawer movements to
 * it, and EndSessionAsync stores the counted cash, keeps the expected balance from the summary and
 * writes an audit entry. GetSessionSummaryAsync and GetSessionDetailsAsync both call the private
 * BuildSessionSummaryAsync, which mixes stored drawer transactions with invoices and debt payments
 * matched by the session's time window. Every public method creates and disposes its own database
 * context, so no tracked entity or state is carried from one call to the next.
 */
using JalneVik.Application.DTOs;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
namespace JalneVik.Application.Services;
/// <summary>
/// Each dependency comes in once through the primary constructor and is copied into a readonly
/// field, and the class keeps no other state.
/// </summary>
public class CashDrawerService(
  IDbContextFactory<JalneVikDbContext> contextFactory,
  ISettingsService settingsService,
  IAuthService authService,
  IAuditService auditService,
  IStringLocalizer localizer) : ICashDrawerService
{
    private readonly IStringLocalizer stringLocalizer = localizer;
    /// <summary>
    /// A factory is used instead of a single context so that each call gets a short-lived context
    /// of its own, which is disposed by the using declaration when the method returns.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> dbContextFactory = contextFactory;
    private readonly ISettingsService settingsService = settingsService;
    private readonly IAuthService authService = authService;
    private readonly IAuditService auditService = auditService;
    /// <summary>
    /// Adds a new Open session stamped with the current UTC time. Nothing here checks for an open
    /// session the user already has, and GetCurrentSessionAsync returns the newest one if there are
    /// several.
    /// </summary>
    public async Task<CashDrawerSession> StartSessionAsync(decimal openingBalance, int userId, string? notes = null)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        var session = new CashDrawerSession
        {
            OpeningBalance = openingBalance,
            StartTime = DateTime.UtcNow,
            Status = CashDrawerSessionStatus.Open,
            UserId = userId,
            Notes = notes,
        };
        context.CashDrawerSessions.Add(session);
        // After the save, EF Core writes any key the database generates back into the entity, so
        // the returned session can be passed as an id to the other methods.
        await context.SaveChangesAsync();
        return session;
    }
    /// <summary>
    /// Closes a session once: a missing id throws KeyNotFoundException and an already closed
    /// session throws InvalidOperationException before any field is changed.
    /// </summary>
    public async Task EndSessionAsync(int sessionId, decimal actualBalance, string? notes = null)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        var session = await context.CashDrawerSessions
            .Include(s => s.User)
            .FirstOrDefaultAsync(s => s.Id == sessionId) ?? throw new KeyNotFoundException($"Session with ID {sessionId} not found.");
        // Because this check runs before the summary is built, a closed session never has its
        // stored balances worked out a second time.
        if (session.Status == CashDrawerSessionStatus.Closed)
        {
            throw new InvalidOperationException(stringLocalizer.Get("UI_Cash_ERR_SessionAlreadyClosed"));
        }
        // Fetch summary and state BEFORE modifying anything
        var summary = await GetSessionSummaryAsync(sessionId);
        // Check for active orders opened during this session
        var hasActiveOrders = await context.PurchaseOrders.AnyAsync(po => 
            po.Supplier.CompanyId == session.User.CompanyId && 
            (po.Status == "Draft" || po.Status == "Pending" || po.Status == "Shortage"));
        // EndTime is still null when the summary is built, so its invoice and debt-payment ranges
        // have no upper end and take in everything dated up to the moment of the query.
        session.EndTime = DateTime.UtcNow;
        // ExpectedBalance is stored at close, so it stays fixed even if later rows would change
        // what BuildSessionSummaryAsync returns.
        session.ExpectedBalance = summary.ExpectedBalance;
        session.ActualBalance = actualBalance;
        session.Notes = notes;
        // DropBalance is set to the same counted amount as ActualBalance.
        session.DropBalance = actualBalance;
        // The flag is true if any purchase order whose supplier has the session user's company is
        // Draft, Pending or Shortage, whenever that order was created.
        session.HasActiveOrders = hasActiveOrders;
        // The currency symbol is read from settings at closing time and stored with the session.
        session.DropCurrency = await settingsService.GetCurrencySymbolAsync();
        session.Status = CashDrawerSessionStatus.Closed;
        // The session was loaded on this context and is already tracked, and Update marks
        // all of its columns as modified for the save.
        context.CashDrawerSessions.Update(session);
        await context.SaveChangesAsync();
        // Difference is counted minus expected, falling back to the opening balance if no expected
        // value is stored. For example, expected 500 and counted 480 give -20. The logger's return
        // value is thrown away.
        _ = await auditService.LogAsync("CASH_DRAWER_SESSION_CLOSED", nameof(CashDrawerSession), session.Id, null, new 
        {
            Opening = session.OpeningBalance,
            Expected = session.ExpectedBalance,
            Actual = session.ActualBalance,
            Difference = session.ActualBalance - (session.ExpectedBalance ?? session.OpeningBalance),
            Status = session.Status
        }, session.User?.FullName);
    }
    /// <summary>
    /// Stores one drawer movement with its amount and sign as given. The summary later uses that
    /// sign to split each category into a Cash part (positive) and an Other part (negative), so
    /// callers decide the split by the sign they pass.
    /// </summary>
    public async Task RecordTransactionAsync(int sessionId, decimal amount, CashDrawerTransactionType type, string reason, int? purchaseOrderId = null, int? supplierPaymentId = null, int? invoiceId = null, int? debtPaymentId = null, int? invoiceReturnId = null)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        // Fetch user to get the name and verify session exists
        var session = await context.CashDrawerSessions.FindAsync(sessionId);
        if (session == null)
        {
            // Unlike the other lookups, a missing session here raises a plain Exception rather
            // than KeyNotFoundException.
            throw new Exception($"Cash Drawer Session with ID {sessionId} not found.");
        }
        // The session owner's name is copied onto the transaction when it is recorded, so a later
        // rename does not change old rows; if no user is found, the localized Unknown text is
        // stored instead.
        var user = await authService.GetUserByIdAsync(session.UserId);
        var transaction = new CashDrawerTransaction
        {
            SessionId = sessionId,
            Amount = amount,
            Type = type,
            Reason = reason,
            PurchaseOrderId = purchaseOrderId,
            SupplierPaymentId = supplierPaymentId,
            InvoiceId = invoiceId,
            InvoiceReturnId = invoiceReturnId,
            DebtPaymentId = debtPaymentId,
            UserName = (user == null) ? (stringLocalizer.Get("UI_Common_Unknown") ) : (user.FullName), Date = DateTime.UtcNow
        };
        context.CashDrawerTransactions.Add(transaction);
        
        await context.SaveChangesAsync();
    }
    /// <summary>
    /// Returns null when the user has no Open session; when there are several, the newest StartTime
    /// wins. User is loaded so callers can show the name.
    /// </summary>
    public async Task<CashDrawerSession?> GetCurrentSessionAsync(int userId)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        // Find any open session for the user
        return await context.CashDrawerSessions
            .Include(s => s.User)
            .Where(s => s.UserId == userId && s.Status == CashDrawerSessionStatus.Open)
            .OrderByDescending(s => s.StartTime)
            .FirstOrDefaultAsync();
    }
    /// <summary>
    /// Runs only an existence query, without loading the session, for checks that do not need the
    /// entity.
    /// </summary>
    public async Task<bool> HasOpenSessionAsync(int userId)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        return await context.CashDrawerSessions
            .AnyAsync(s => s.UserId == userId && s.Status == CashDrawerSessionStatus.Open);
    }
    /// <summary>
    /// Transactions must be loaded here because BuildSessionSummaryAsync reads session.Transactions
    /// for the manual adjustments.
    /// </summary>
    public async Task<CashDrawerSessionSummaryDto> GetSessionSummaryAsync(int sessionId)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        var session = await context.CashDrawerSessions
            .Include(s => s.User)
            .Include(s => s.Transactions)
            .FirstOrDefaultAsync(s => s.Id == sessionId) ?? throw new KeyNotFoundException(string.Format(stringLocalizer.Get("UI_Cash_ERR_SessionNotFormat"), sessionId));
        return await BuildSessionSummaryAsync(context, session);
    }
    /// <summary>
    /// Builds the summary from two kinds of sources. Invoices and debt payments are matched only by
    /// date within StartTime to EndTime (open-ended while EndTime is null), so they count every
    /// user's activity in that window. Drawer transactions are matched by SessionId. The given
    /// context must still be alive, because several queries run against it.
    /// </summary>
    private async Task<CashDrawerSessionSummaryDto> BuildSessionSummaryAsync(JalneVikDbContext context, CashDrawerSession session)
    {
        // 1. Calculate opening balance ensuring it reflects any manual transactions
        var openingBalance = session.OpeningBalance;
        // Check for any ManualAdjustments (IN or OUT) linked to this session
        var manualTransactions = session.Transactions
            .Where(t => t.Type == CashDrawerTransactionType.ManualAdjustment)
            .ToList();
        // ManualAdjustment amounts are folded into the opening balance with their signs. For
        // example, an opening of 100 with adjustments +20 and -5 gives 115, and this value feeds
        // the expected balance.
        if (manualTransactions.Any())
        {
            var manualAdjustmentsTotal = manualTransactions.Sum(t => t.Amount);
            openingBalance += manualAdjustmentsTotal;
        }
        // 2. Base sales query
        var invoicesQuery = context.Invoices.Where(i => i.Date >= session.StartTime && (session.EndTime == null ||(i.Date <= session.EndTime )));
        // 3. Total Sales
        var totalSales = await invoicesQuery.SumAsync(i => i.Total);
        // 4. Cost of Goods Sold (COGS) and Net Profit
        var cogs = await invoicesQuery
            .SelectMany(i => i.Items)
            .SumAsync(ii => ii.Quantity * ii.PurchaseCost);
        // Profit is invoice totals minus the summed quantity times purchase cost of every invoice
        // item in the window.
        var netProfit = totalSales - cogs;
        // 5. Counts and Averages
        var transactionCount = await invoicesQuery.CountAsync();
        // Three invoices totalling 300 give an average of 100; with no invoices the average is 0,
        // so there is no division by zero.
        var averageInvoiceValue = transactionCount > 0 ? totalSales / transactionCount : 0;
        // 6. Debt Payments during session
        var debtPaymentsQuery = context.DebtPayments
            .Include(dp => dp.Customer)
            .Where(dp => dp.PaymentDate >= session.StartTime && (session.EndTime == null || dp.PaymentDate <= session.EndTime));
        // The sum, the count and the list each send their own query over the same filter.
        var debtPaymentsTotal = await debtPaymentsQuery.SumAsync(dp => dp.Amount);
        var debtCount = await debtPaymentsQuery.CountAsync();
        // Customer is included in the query so that o.Customer.Name can be read after ToListAsync;
        // the Select over the list is lazy and is run only when the DTO's DebtPayments is
        // enumerated.
        var debtTransactions = (await debtPaymentsQuery.ToListAsync()).Select(o => new DebtPaymentDto() { Id = o.Id, CustomerName = o.Customer.Name, Amount = o.Amount, Date = o.PaymentDate, Notes = o.Notes });
        // 6.5 Topups during session
        var topupsQuery = context.CashDrawerTransactions
            .Where(t => t.SessionId == session.Id && t.Type == CashDrawerTransactionType.Topup);
        // Topups are summed with their signs, so a negative topup lowers topupsTotal.
        var topupsTotal = await topupsQuery.SumAsync(t => t.Amount);
        var topupCount = await topupsQuery.CountAsync();
        // 6.7 Supplier Refunds during session
        var supplierRefundsQuery = context.CashDrawerTransactions
            .Where(t => t.SessionId == session.Id && t.Type == CashDrawerTransactionType.SupplierRefund);
        // Supplier refunds are added to the drawer in the balance formula below.
        var supplierRefundsTotal = await supplierRefundsQuery.SumAsync(t => t.Amount);
        // 7. Sales Cost (COGS) for this session
        var salesCost = cogs;
        // 8. Refunds during session
        var refundsQuery = context.CashDrawerTransactions
            .Where(t => t.SessionId == session.Id && t.Type == CashDrawerTransactionType.Refund);
        // These refund figures fill RefundTotal and RefundCount; the balance uses refundsForSlip,
        // which sums the same rows from the in-memory list.
        var refundsTotal = await refundsQuery.SumAsync(t => t.Amount);
        var refundCount = await refundsQuery.CountAsync();
        // 9. Payments Breakdown
        var savedTransactions = await context.CashDrawerTransactions
            .Where(t => t.SessionId == session.Id)
            .ToListAsync();
        // Returns linked to a shortage order reduce the cash in the drawer
        var returnsList = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.InvoiceReturn && t.InvoiceReturnId.HasValue).ToList();
        // Only returns that carry an InvoiceReturnId can be linked to a shortage purchase order,
        // and Distinct keeps the IN list of the next query short.
        var returnIds = returnsList.Select(r => r.InvoiceReturnId!.Value).Distinct().ToList();
        // A return counts as a shortage return only if a purchase order has it as
        // SourceInvoiceReturnId and that order's status is Shortage.
        var shortageOrders = await context.PurchaseOrders
            .Where(po => po.SourceInvoiceReturnId.HasValue && returnIds.Contains(po.SourceInvoiceReturnId.Value) && po.Status == "Shortage")
            .Select(po => new { po.Id, po.SourceInvoiceReturnId })
            .ToListAsync();
        var shortageOrderIds = shortageOrders.Select(o => o.Id).ToList();
        var shortageReturnIds = shortageOrders.Select(o => o.SourceInvoiceReturnId!.Value).ToList();
        // These local functions capture the two id lists and are used both by the slip sums and by
        // the return classification further down.
        bool IsShortageReturn(CashDrawerTransaction t) => t.InvoiceReturnId.HasValue && shortageReturnIds.Contains(t.InvoiceReturnId.Value);
        bool IsShortageOrder(CashDrawerTransaction t) => t.PurchaseOrderId.HasValue && shortageOrderIds.Contains(t.PurchaseOrderId.Value);
        // Net cash returns
        var refundsForSlip = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.Refund).Sum(t => t.Amount);
        
        decimal returnsForSlip = 0;
        foreach (var t in savedTransactions)
        {
            // Only RefundReversal rows with no InvoiceReturnId count here, taken as absolute
            // values, so the stored sign does not matter.
            if (t.Type == CashDrawerTransactionType.RefundReversal && !t.InvoiceReturnId.HasValue && !IsShortageReturn(t)) returnsForSlip += Math.Abs(t.Amount);
        }

        decimal returnReversalsForSlip = 0;
        foreach (var t in savedTransactions)
        {
            // InvoiceReturn rows linked to a shortage order are taken as absolute values and
            // subtracted from both the cash sales figure and the drawer balance.
            if (t.Type == CashDrawerTransactionType.InvoiceReturn && IsShortageReturn(t)) 
                returnReversalsForSlip += Math.Abs(t.Amount);
        }
            
        // Net sales
        decimal salesForSlip = 0;
        foreach (var t in savedTransactions)
        {
            // Sales with no PurchaseOrderId count as plain sales, and sales linked to a purchase
            // order go to shortageSalesForSlip below.
            if (t.Type == CashDrawerTransactionType.Sale && !t.PurchaseOrderId.HasValue) salesForSlip += t.Amount;
        }

        decimal shortageSalesForSlip = 0;
        foreach (var t in savedTransactions)
        {
            if (t.Type == CashDrawerTransactionType.Sale && t.PurchaseOrderId.HasValue) shortageSalesForSlip += t.Amount;
        }

        // Sums, as absolute values, the SaleReversal rows whose PurchaseOrderId is not one of the
        // shortage orders.
        decimal saleReversalsForSlip = 0;
        foreach (var t in savedTransactions)
        {
            if (t.Type == CashDrawerTransactionType.SaleReversal 
                && !IsShortageOrder(t) 
                && (!t.InvoiceReturnId.HasValue || (t.Type != CashDrawerTransactionType.InvoiceReturn && t.Type != CashDrawerTransactionType.RefundReversal)) 
                && t.Type != CashDrawerTransactionType.RefundReversal) 
                saleReversalsForSlip += Math.Abs(t.Amount);
        }

        // SupplierPayment rows add to cash sales but are subtracted from the drawer balance;
        // purchaseReversalsForSlip appears only in the cash sales figure.
        var supplierReversalsForSlip = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.SupplierPayment && !IsShortageReturn(t)).Sum(t => t.Amount);
        var purchaseReversalsForSlip = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.PurchaseOrder && !IsShortageOrder(t)).Sum(t => t.Amount);
        // For example, sales 500, sale reversals 20, supplier payments 0, purchase orders 0,
        // refunds 30, returns 10, shortage sales 0 and return reversals 0 give 480, which is
        // reported as TotalSales.
        var cashSalesForSlip = (salesForSlip + saleReversalsForSlip + supplierReversalsForSlip + purchaseReversalsForSlip)     
            - (refundsForSlip + returnsForSlip + shortageSalesForSlip + returnReversalsForSlip);
        // Drawer balance tally
        var calculatedDrawers = openingBalance
            + (salesForSlip + topupsTotal + debtPaymentsTotal + saleReversalsForSlip + supplierRefundsTotal - shortageSalesForSlip)
            - (refundsForSlip + returnsForSlip + supplierReversalsForSlip + shortageSalesForSlip + returnReversalsForSlip);

        // Both this value and calculatedDrawers use the same terms, and shortage sales carry a
        // minus sign twice in each. For example, opening 115, sales 500, topups 50, debt payments
        // 40, sale reversals 20, supplier refunds 10, refunds 30, returns 10 and supplier payments
        // 25, with no shortage rows, give 670.
        var expectedBalance = openingBalance + (salesForSlip + topupsTotal + debtPaymentsTotal + saleReversalsForSlip + supplierRefundsTotal - shortageSalesForSlip - refundsForSlip - returnsForSlip - supplierReversalsForSlip - shortageSalesForSlip - returnReversalsForSlip);
        
        // The SupplierPayment fields are filled from the supplier refund figures; the count calls
        // the synchronous Count on the query.
        var summaryDto = new CashDrawerSessionSummaryDto
        {
            SessionId = session.Id,
            StartTime = session.StartTime,
            EndTime = session.EndTime,
            OpeningBalance = openingBalance,
            ExpectedBalance = expectedBalance,
            TotalSales = cashSalesForSlip,
            CostOfGoodsSold = salesCost,
            NetProfit = netProfit,
            TransactionCount = transactionCount,
            AverageInvoiceValue = averageInvoiceValue,
            DebtPaymentsTotal = debtPaymentsTotal,
            DebtPaymentsCount = debtCount,
            TopupTotal = topupsTotal,
            TopupCount = topupCount,
            SupplierPaymentTotal = supplierRefundsTotal,
            SupplierPaymentCount = supplierRefundsQuery.Count(),
            RefundTotal = refundsTotal,
            RefundCount = refundCount,
            CalculatedDrawerBalance = calculatedDrawers,
            DebtPayments = debtTransactions,
        };
        
        // Specialized Payment Methods
        // -- TopUp
        var topupTransactions = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.Topup).ToList();
        // Each breakdown below splits by sign: positive amounts count as Cash, and negative ones
        // count as Other by absolute value. For example, topups of +100 and -40 give cash 100 from
        // one row and other 40 from one row. Rows with an amount of zero are counted in neither
        // part.
        summaryDto.TopUpCashTotal = topupTransactions.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.TopUpCashCount = topupTransactions.Count(t => t.Amount > 0);
        
        summaryDto.TopUpOtherTotal = topupTransactions.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.TopUpOtherCount = topupTransactions.Count(t => t.Amount < 0);

        // -- SupplierRefund
        var refundTransactions = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.SupplierRefund).ToList();
        // Supplier refunds use the same sign split as topups.
        summaryDto.SupplierRefundCashTotal = refundTransactions.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.SupplierRefundCashCount = refundTransactions.Count(t => t.Amount > 0);
        
        summaryDto.SupplierRefundOtherTotal = refundTransactions.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.SupplierRefundOtherCount = refundTransactions.Count(t => t.Amount < 0);

        // -- Sales
        var salesTransactions = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.Sale && !t.PurchaseOrderId.HasValue).ToList();
        // Only sales with no PurchaseOrderId appear here, which matches salesForSlip.
        summaryDto.SaleCashTotal = salesTransactions.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.SaleCashCount = salesTransactions.Count(t => t.Amount > 0);
        
        summaryDto.SaleOtherTotal = salesTransactions.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.SaleOtherCount = salesTransactions.Count(t => t.Amount < 0);

        // -- Purchases
        var purchaseTransactions = await context.CashDrawerTransactions
            .Where(t => t.SessionId == session.Id && t.Type == CashDrawerTransactionType.PurchaseOrder && !t.PurchaseOrderId.HasValue)
            .ToListAsync();
        // These rows come from a fresh database query with the same session filter, limited to
        // PurchaseOrder rows that have no PurchaseOrderId.
        summaryDto.PurchaseCashTotal = purchaseTransactions.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.PurchaseCashCount = purchaseTransactions.Count(t => t.Amount > 0);
        
        summaryDto.PurchaseOtherTotal = purchaseTransactions.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.PurchaseOtherCount = purchaseTransactions.Count(t => t.Amount < 0);

        // PurchaseOrder rows that do carry a PurchaseOrderId are reported apart as orders, taken
        // from the in-memory list.
        var orderTransactions = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.PurchaseOrder && t.PurchaseOrderId.HasValue).ToList();
        summaryDto.OrdersCashTotal = orderTransactions.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.OrdersCashCount = orderTransactions.Count(t => t.Amount > 0);

        summaryDto.OrdersOtherTotal = orderTransactions.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.OrdersOtherCount = orderTransactions.Count(t => t.Amount < 0);

        // -- Returns & Reversals
        // Identify IDs of Shortage Orders and their associated Returns and Sales
        // (Those already fetched above for calculation)
        shortageOrderIds = shortageOrders.Select(o => o.Id).ToList();
        // The lists are rebuilt from the same shortageOrders, so they hold the same ids; the local
        // functions capture the variables and see the new lists.
        shortageReturnIds = shortageOrders.Select(o => o.SourceInvoiceReturnId!.Value).ToList();

        // Filter transactions: Classified as Returns (Draft or Shortage)
        var returnTransactions = savedTransactions.Where(t => 
            t.Type == CashDrawerTransactionType.InvoiceReturn || 
            (t.Type == CashDrawerTransactionType.RefundReversal && t.InvoiceReturnId.HasValue) || 
            (t.Type == CashDrawerTransactionType.SaleReversal && (t.InvoiceReturnId.HasValue || IsShortageOrder(t)))
        ).ToList();

        // Filter transactions: Classified as Supplier Returns (Shortage or Refunds)
        var supplierReturnTransactions = savedTransactions.Where(t => 
            (t.Type == CashDrawerTransactionType.InvoiceReturn && IsShortageReturn(t)) ||
            t.Type == CashDrawerTransactionType.SupplierRefund || 
            (t.Type == CashDrawerTransactionType.SupplierPayment && IsShortageReturn(t))
        ).ToList();

        // Returns are every InvoiceReturn, RefundReversal rows linked to a return, and
        // SaleReversal rows linked to a return or to a shortage order. A shortage InvoiceReturn
        // also meets the supplier filter, so it is counted in both groups.
        summaryDto.ReturnCashTotal = returnTransactions.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.ReturnCashCount = returnTransactions.Count(t => t.Amount > 0);
        
        summaryDto.ReturnOtherTotal = returnTransactions.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.ReturnOtherCount = returnTransactions.Count(t => t.Amount < 0);

        // Supplier returns are shortage InvoiceReturns, every SupplierRefund, and SupplierPayments
        // tied to a shortage return, split by sign like the rest.
        summaryDto.ReturnSupplierCashTotal = supplierReturnTransactions.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.ReturnSupplierCashCount = supplierReturnTransactions.Count(t => t.Amount > 0);
        
        summaryDto.ReturnSupplierOtherTotal = supplierReturnTransactions.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.ReturnSupplierOtherCount = supplierReturnTransactions.Count(t => t.Amount < 0);

        // -- Debt Payments
        var debtTransactions2 = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.DebtPayment).ToList();
        // These figures come from DebtPayment drawer rows, while DebtPaymentsTotal comes from the
        // DebtPayments table by date, so the two can differ.
        summaryDto.DebtPaymentCashTotal = debtTransactions2.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.DebtPaymentCashCount = debtTransactions2.Count(t => t.Amount > 0);
        
        summaryDto.DebtPaymentOtherTotal = debtTransactions2.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.DebtPaymentOtherCount = debtTransactions2.Count(t => t.Amount < 0);

        // -- Manual Adjustments
        var adjustmentTransactions = savedTransactions.Where(t => t.Type == CashDrawerTransactionType.ManualAdjustment).ToList();
        // Manual adjustments are listed here by sign as well, even though their net total was
        // already added to the opening balance.
        summaryDto.AdjustmentCashTotal = adjustmentTransactions.Where(t => t.Amount > 0).Sum(t => t.Amount);
        summaryDto.AdjustmentCashCount = adjustmentTransactions.Count(t => t.Amount > 0);
        
        summaryDto.AdjustmentOtherTotal = adjustmentTransactions.Where(t => t.Amount < 0).Sum(t => Math.Abs(t.Amount));
        summaryDto.AdjustmentOtherCount = adjustmentTransactions.Count(t => t.Amount < 0);
        
        return summaryDto;
    }
    /// <summary>
    /// A null userId returns every user's sessions; in both cases the newest start comes first and
    /// User is loaded.
    /// </summary>
    public async Task<IEnumerable<CashDrawerSession>> GetSessionHistoryAsync(int? userId = null)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        var query = context.CashDrawerSessions.Include(s => s.User).AsQueryable();
        if (userId.HasValue)
        {
            query = query.Where(s => s.UserId == userId.Value);
        }
        return await query.OrderByDescending(s => s.StartTime).ToListAsync();
    }
    /// <summary>
    /// Loads the session again with its transactions, builds the same summary, and then adds the
    /// invoice list, up to 20 recent activity entries and every transaction row of the session.
    /// </summary>
    public async Task<CashDrawerSessionDetailsDto> GetSessionDetailsAsync(int sessionId)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        var session = await context.CashDrawerSessions
            .Include(s => s.User)
            .Include(s => s.Transactions)
            .FirstOrDefaultAsync(s => s.Id == sessionId) ?? throw new KeyNotFoundException(string.Format(stringLocalizer.Get("UI_Cash_ERR_SessionNotFormat"), sessionId));
        // The summary is built on this method's context, so it must run before the context is
        // disposed at the end of the method.
        var summary = await BuildSessionSummaryAsync(context, session);
        // Fetch the session's invoices
        var sessionInvoices = await context.Invoices
            .Include(i => i.Customer)
            .Include(i => i.User)
            .Where(i => i.Date >= session.StartTime && (session.EndTime == null || i.Date <= session.EndTime))
            .OrderByDescending(i => i.Date)
            .ToListAsync();
        // Invoices with no customer show the localized walk-in customer name.
        var invoices = sessionInvoices
            .Select(k=>new SalesReportDto()
            {
                InvoiceId = k.Id,
                InvoiceNumber = k.InvoiceNumber,
                Date = k.Date,
                CustomerName = k.Customer?.Name??stringLocalizer.Get("UI_Walkin_Customer"),
                PaymentType = k.PaymentType,
                TotalAmount = k.Total,
                Status = k.Status
            })
            .ToList();
        // 1. Fetch transactions once
        var transactions = await context.CashDrawerTransactions
            .Where(t => t.SessionId == session.Id)
            .OrderByDescending(t => t.Date)
            .ToListAsync();

        // 2. Recent activity: invoices, debt payments and drawer transactions
        var debtPayments = await context.DebtPayments
            .Include(dp => dp.User)
            .Include(dp => dp.Customer)
            .Where(dp => dp.PaymentDate >= session.StartTime && (session.EndTime == null || dp.PaymentDate <= session.EndTime))
            .ToListAsync();
        // A Draft invoice becomes a "Sale" entry with the ShoppingCart icon; any other status
        // becomes a "Return" entry with the Cash icon.
        var invoiceActivities = sessionInvoices.Select(i => new SessionActivityDto
        {
            Time = i.Date,
            Description = (i.Status == Core.Enums.InvoiceStatus.Draft ? (stringLocalizer.Get("UI_Cash_TransactionDraft") ) : (stringLocalizer.Get("UI_Cash_TransactionSale"))),
            Type = i.Status == Core.Enums.InvoiceStatus.Draft ? ("Sale") : ("Return"),
            Icon = i.Status == Core.Enums.InvoiceStatus.Draft ? ("ShoppingCart") : ("Cash"),
            UserName = i.User?.FullName ?? stringLocalizer.Get("UI_Status_Unknown"),
            RelatedEntityId = i.Id,
            RelatedEntityType = "Invoice"
        });
        // Every debt payment in the window becomes a "Sale" entry, whichever user took it.
        var debtActivities = debtPayments.Select(dp => new SessionActivityDto
        {
            Time = dp.PaymentDate,
            Description = (stringLocalizer.Get("UI_Cash_TransactionDebtPayment")),
            Type = ("Sale"),
            Icon = ("ScrollText"),
            UserName = dp.User?.FullName ?? (stringLocalizer.Get("UI_Status_Unknown")),
            RelatedEntityId = dp.Id,
            RelatedEntityType = "DebtPayment"
        });
        // ManualAdjustment rows, SaleReversal rows and RefundReversal rows without a return link
        // are left out of the activity feed. Purchase order rows point to their order, supplier
        // payments with an id point to that payment, and every other row points to the transaction
        // itself.
        var transactionActivities = transactions
            .Where(t => t.Type != CashDrawerTransactionType.ManualAdjustment
                && !(t.Type == CashDrawerTransactionType.RefundReversal && !t.InvoiceReturnId.HasValue)
                && t.Type != CashDrawerTransactionType.SaleReversal)
            .Select(t => new SessionActivityDto
            {
                Time = t.Date,
                Description = t.Type switch
                {
                    CashDrawerTransactionType.Topup => stringLocalizer.Get("UI_Cash_TransactionTopUp"),
                    CashDrawerTransactionType.Sale => stringLocalizer.Get("UI_Cash_TransactionCashSale"),
                    CashDrawerTransactionType.DebtPayment => stringLocalizer.Get("UI_Cash_TransactionDebtCollection"),
                    CashDrawerTransactionType.InvoiceReturn => stringLocalizer.Get("UI_Cash_TransactionReturn"),
                    CashDrawerTransactionType.ShortageSale => stringLocalizer.Get("UI_Cash_TransactionShortageSale"),
                    CashDrawerTransactionType.SupplierPayment => stringLocalizer.Get("UI_Cash_TransactionSupplierPayment"),
                    CashDrawerTransactionType.SupplierRefund => stringLocalizer.Get("UI_Cash_TransactionSupplierRefund"),
                    CashDrawerTransactionType.Refund => stringLocalizer.Get("UI_Cash_TransactionRefund"),
                    CashDrawerTransactionType.PurchaseOrder => t.Reason ?? stringLocalizer.Get("UI_Cash_TransactionPurchaseOrder"),
                    CashDrawerTransactionType.RefundReversal => stringLocalizer.Get("UI_Cash_TransactionRefundReversal"),
                    CashDrawerTransactionType.DebtRefund => stringLocalizer.Get("UI_Cash_RefundCustomerDebt"),
                    _ => stringLocalizer.Get("UI_Cash_TransactionOther")
                },
                Type = t.Type switch
                {
                    CashDrawerTransactionType.Sale => "Payment",
                    CashDrawerTransactionType.RefundReversal => "Return",
                    CashDrawerTransactionType.DebtRefund => "Payment",
                    CashDrawerTransactionType.PurchaseOrder => "Payment",
                    CashDrawerTransactionType.SupplierRefund => "Return",
                    _ => "Sale"
                },
                Icon = t.Type switch
                {
                    CashDrawerTransactionType.Topup => "Wallet",
                    CashDrawerTransactionType.DebtPayment => "Wallet",
                    CashDrawerTransactionType.SupplierPayment => "Truck",
                    CashDrawerTransactionType.InvoiceReturn => "RotateCcw",
                    CashDrawerTransactionType.ShortageSale => "PackageX",
                    CashDrawerTransactionType.SupplierRefund => "ArrowLeftRight",
                    CashDrawerTransactionType.Refund => "ArrowLeftRight",
                    CashDrawerTransactionType.PurchaseOrder => "ShoppingBag",
                    CashDrawerTransactionType.RefundReversal => "RefreshCw",
                    CashDrawerTransactionType.DebtRefund => "HandCoins",
                    _ => "Banknote"
                },
                UserName = t.UserName ?? stringLocalizer.Get("UI_Status_Unknown"),
                Notes = LocalizeReason(t.Reason),
                RelatedEntityId = t.Type == CashDrawerTransactionType.PurchaseOrder
                    ? t.PurchaseOrderId
                    : (t.Type == CashDrawerTransactionType.SupplierPayment && t.SupplierPaymentId.HasValue ? t.SupplierPaymentId : t.Id),
                RelatedEntityType = t.Type == CashDrawerTransactionType.PurchaseOrder
                    ? "PurchaseOrder"
                    : (t.Type == CashDrawerTransactionType.SupplierPayment && t.SupplierPaymentId.HasValue ? "SupplierPayment" : "CashDrawerTransaction")
            });
        // The three lazy sequences run here; after merging them, only the 20 newest entries by
        // time are kept.
        summary.RecentActivity = invoiceActivities.Concat(debtActivities).Concat(transactionActivities)
            .OrderByDescending(a => a.Time)
            .Take(20)
            .ToList();

        // 3. Fetch Debt Payments in Memory Range (with Customer Names)
        var debtPaymentsTransactions = await context.DebtPayments
            .Include(dp => dp.Customer)
            .Include(dp => dp.User)
            .Where(dp => dp.PaymentDate >= session.StartTime && (session.EndTime == null || dp.PaymentDate <= session.EndTime))
            .OrderByDescending(dp => dp.PaymentDate)
            .Select(dp => new 
            {
                Date = dp.PaymentDate,
                UserName = dp.User!.FullName,
                Type = CashDrawerTransactionType.DebtPayment,
                Amount = dp.Amount,
                Reason = stringLocalizer.Get("UI_Cash_TransactionDebtPayment") + (!string.IsNullOrEmpty(dp.Customer.Name) ? $" ({dp.Customer.Name})" : ""),
                PaymentMethods = (dp.CashAmount > 0 ? "Cash: " + dp.CashAmount : "") +
                                 (dp.OtherAmount > 0 ? (dp.CashAmount > 0 ? " | " : "") + "Other: " + dp.OtherAmount : "")
            })
            .ToListAsync();

        // Map to DTOs in memory
        var transactionDtos = transactions.Select(t => new TransactionDetailsDto
        {
            Id = t.Id,
            Date = t.Date,
            UserName = t.UserName,
            Type = t.Type,
            Amount = t.Amount,
            Reason = t.Reason,
            // Format Payment Methods - distinguish Cash vs Other
            PaymentMethods = (t.CashAmount > 0 ? "Cash: " + t.CashAmount : "") + 
                             (t.OtherAmount > 0 ? (t.CashAmount > 0 ? " | " : "") + "Other: " + t.OtherAmount : ""),
            RelatedEntityId = t.InvoiceReturnId ?? t.InvoiceId ?? t.Id,
            RelatedEntityType = (t.InvoiceReturnId.HasValue ? "InvoiceReturn" : (t.InvoiceId.HasValue ? "Invoice" : "CashDrawerTransaction"))
        });

        // Debt payment rows are given Id and RelatedEntityId of 0, so only RelatedEntityType tells
        // them apart. Payment methods are written like "Cash: 30 | Other: 20"; the bar appears
        // only when both parts are positive, and the text is empty when neither is.
        var debtDtos = debtPaymentsTransactions.Select(dp => new TransactionDetailsDto
        {
            Id = 0,
            Date = dp.Date,
            UserName = dp.UserName,
            Type = dp.Type,
            Amount = dp.Amount,
            Reason = dp.Reason,
            PaymentMethods = dp.PaymentMethods,
            RelatedEntityId = 0,
            RelatedEntityType = "DebtPayment"
        });

        // 4. Combine and Sort
        var allTransactions = transactionDtos.Concat(debtDtos)
            .OrderByDescending(t => t.Date)
            .ToList();
        // The transaction and debt rows are merged and sorted newest first, and Session is
        // returned as the entity loaded above with its User and Transactions.
        return new CashDrawerSessionDetailsDto
        {
            Session = session,
            Summary = summary,
            RecentTransactions = allTransactions,
            Invoices = invoices
        };
    }
    /// <summary>
    /// Picks the lookup by the type string: "Invoice" or "Sale", "InvoiceReturn" and "DebtPayment"
    /// each have their own branch, and any other value is treated as the id of a manual adjustment.
    /// A missing row gives null rather than an exception.
    /// </summary>
    public async Task<TransactionDetailsDto?> GetTransactionDetailsAsync(int id, string type)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        if (type == "Invoice" || type == "Sale")
        {
            var invoice = await context.Invoices
                .Include(i => i.Customer)
                .Include(i => i.Items)
                .Include(i => i.User)
                .FirstOrDefaultAsync(i => i.Id == id);
            // Reason lists each item as "name x quantity", joined by commas.
            if (invoice == null) return null;
            
            return new TransactionDetailsDto
            {
                Id = invoice.Id,
                Date = invoice.Date,
                UserName = invoice.User!.FullName,
                Type = CashDrawerTransactionType.Sale,
                Amount = invoice.Total,
                Reason = string.Join(", ", invoice.Items.Select(ii => $"{ii.ProductName} x {ii.Quantity}")),
                PaymentMethods = invoice.PaymentType,
                RelatedEntityId = id,
                RelatedEntityType = "Invoice"
            };
        }
        // Returns always show the localized external-provider text as their payment method.
        if (type == "InvoiceReturn")
        {
            var ret = await context.InvoiceReturns
                .Include(r => r.Supplier)
                .FirstOrDefaultAsync(r => r.Id == id);
            if (ret == null) return null;
            
            return new TransactionDetailsDto
            {
                Id = ret.Id,
                Date = ret.ReturnDate,
                UserName = ret.ProcessedBy!,
                Type = CashDrawerTransactionType.InvoiceReturn,
                Amount = ret.TotalRefund,
                Reason = stringLocalizer.Get("UI_Cash_TransactionReturn") + $" - {ret.Reason}",
                PaymentMethods = stringLocalizer.Get("UI_Payment_ExternalProvider"),
                RelatedEntityId = id,
                RelatedEntityType = "InvoiceReturn"
            };
        }
        // The cash and other parts are formatted the same way as in GetSessionDetailsAsync.
        if (type == "DebtPayment")
        {
            var payment = await context.DebtPayments
                .Include(p => p.Customer)
                .Include(p => p.User)
                .FirstOrDefaultAsync(p => p.Id == id);
            if (payment == null) return null;
            return new TransactionDetailsDto
            {
                Id = payment.Id,
                Date = payment.PaymentDate,
                UserName = payment.User!.FullName,
                Type = CashDrawerTransactionType.DebtPayment,
                Amount = payment.Amount,
                Reason = string.Format(stringLocalizer.Get("UI_Cash_TransactionDebtPaymentFormat"), payment.Customer.Name),
                PaymentMethods = (payment.CashAmount > 0 ? ("Cash: " + payment.CashAmount) : "") +
                                 (payment.OtherAmount > 0 ? ((payment.CashAmount > 0 ? " | " : "") + "Other: " + payment.OtherAmount) : ""),
                RelatedEntityId = id,
                RelatedEntityType = "DebtPayment"
            };
        }

        // Only show backfilled ManualAdjustments in historical view
        var adjustment = await context.CashDrawerTransactions.FirstOrDefaultAsync(t => t.Id == id && t.Type == CashDrawerTransactionType.ManualAdjustment);
        // Only ManualAdjustment rows qualify, so a transaction of another type with this id also
        // gives null. Its related type is reported as "ClosingTransaction".
        if (adjustment == null) return null;

        return new TransactionDetailsDto
        {
            Id = adjustment.Id,
            Date = adjustment.Date,
            UserName = adjustment.UserName,
            Type = CashDrawerTransactionType.ManualAdjustment,
            Amount = adjustment.Amount,
            Reason = adjustment.Reason,
            PaymentMethods = stringLocalizer.Get("UI_Payment_Cash"),
            RelatedEntityId = id,
            RelatedEntityType = "ClosingTransaction"
        };
    }
    /// <summary>
    /// Swaps a known English prefix for its localized text and keeps the rest of the string. For
    /// example, "Refund for Invoice INV-12" becomes the localized text followed by "INV-12". The
    /// match is exact and case-sensitive, and any other reason, null included, is returned as it
    /// is.
    /// </summary>
    private string? LocalizeReason(string? reason)
    {
        if (reason == null) return null;
        if (reason.StartsWith("Refund for Invoice ", StringComparison.Ordinal))
        {
            // 19 is the length of the matched prefix, so the slice keeps only the text after it.
            return stringLocalizer.Get("UI_Cash_RefundInvoice") + reason[19..];
        }
        if (reason.StartsWith("Refund for Customer/Debt Return (Invoice ", StringComparison.Ordinal))
        {
            return stringLocalizer.Get("UI_Cash_RefundCustomerDebt") + reason[41..];
        }
        if (reason.StartsWith("Refund for Debt Payment ", StringComparison.Ordinal))
        {
            // 24 is the length of "Refund for Debt Payment ", so only the text after the prefix is
            // added.
            return stringLocalizer.Get("UI_Cash_RefundDebtPayment") + reason[24..];
        }
        return reason;
    }
}
