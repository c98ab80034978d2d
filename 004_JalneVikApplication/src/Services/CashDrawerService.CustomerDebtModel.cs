/*
 * Manages cash drawer sessions: finding a user's open session, recording cash movements into it,
 * computing its expected balance and closing it with a variance. Each public method opens its own
 * short-lived context from _contextFactory, so entities never cross between calls; only session
 * ids are passed along. The recording methods get the target session from GetOpenSessionAsync, and
 * some of them open a new session through OpenSessionAsync when there is none.
 * CalculateSummaryAsync is the one place where the balance is derived; CloseSessionAsync,
 * GetOpenSessionSummaryAsync and GetSessionDetailsAsync all reuse it, and each loads the session
 * with its Transactions first, which the calculation relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services
{
    public partial class CashDrawerService : ICashDrawerService
    {
        /// <summary>
        /// Returns null when no unclosed session matches. The AllowSharedCashDrawer setting
        /// defaults to false; when it is on, any user's open session is returned, so everyone
        /// records into the same drawer.
        /// </summary>
        public async Task<CashDrawerSession> GetOpenSessionAsync(int userId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            bool allowShared = await _settingService.GetSettingAsync(CacheKeys.AllowSharedCashDrawer, false);

            if (allowShared)
            {
                return await context.CashDrawerSessions
                    .Include(s => s.Transactions)
                    .FirstOrDefaultAsync(s => s.ClosedAt == null);
            }

            return await context.CashDrawerSessions
                .Include(s => s.Transactions)
                .FirstOrDefaultAsync(s => s.UserId == userId && s.ClosedAt == null);
        }

        public async Task CloseSessionAsync(int sessionId, decimal actualAmount, string notes)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // Transactions must be loaded here because CalculateSummaryAsync sums them from the
            // session in memory rather than querying them.
            var session = await context.CashDrawerSessions.Include(s => s.Transactions).FirstOrDefaultAsync(s => s.Id == sessionId);

            if (session == null) throw new ArgumentException("Session not found.", nameof(sessionId));
            if (session.ClosedAt != null) throw UserErrors.WithText(new InvalidOperationException("Session is already closed."), "SESSION_CLOSED");

            // The summary is computed while ClosedAt is still null, so its sales window runs from
            // OpenedAt with no upper bound, up to the moment of the query.
            var summary = await CalculateSummaryAsync(context, session);

            session.ClosedAt = DateTime.UtcNow;
            session.ActualBalance = actualAmount;
            session.ExpectedBalance = summary.ExpectedBalance;
            // Negative variance means cash is short. For example, expected 1,070 and counted 1,050
            // gives a variance of -20.
            session.Variance = actualAmount - summary.ExpectedBalance;
            
            if (!string.IsNullOrEmpty(notes))
            {
                 // New notes are appended to any earlier notes with " | " between them rather than
                 // replacing them.
                 session.Notes = (string.IsNullOrEmpty(session.Notes) ? notes : session.Notes + " | " + notes).Trim();
            }

            // This check comes after the session fields are set but before SaveChangesAsync, so if
            // it throws, nothing is persisted and the context is discarded.
            var user = _userSession.CurrentUser ?? throw new UnauthorizedAccessException(_localization.Get("USER_REQUIRED_CASH_CLOSE"));
            // The closing marker has Amount 0, and its Closing type is not among the types
            // CalculateSummaryAsync sums, so it never changes a balance.
            var closeTrx = new CashDrawerTransaction
            {
                CashDrawerSessionId = sessionId,
                Amount = 0,
                Type = CashDrawerTransactionType.Closing,
                Reason = "Session Closed",
                Date = DateTime.UtcNow,
                UserId = user.Id.ToString(),
                UserName = user.FullName
            };
            context.CashDrawerTransactions.Add(closeTrx);

            await context.SaveChangesAsync();

            // Audit Log
            var details = $"Expected: {session.ExpectedBalance:N2}, Actual: {actualAmount:N2}, Variance: {session.Variance:N2}";
            // The audit entry is written only after the save succeeds, so a failed close leaves no
            // audit record, and a failed audit call does not undo the close.
            await _auditService.LogAsync(
                AuditActionType.CashDrawerClose,
                "تم إغلاق جلسة الصندوق",
                sessionId.ToString(),
                _localization.Get("MSG_SYSTEM_TITLE", "Operation Completion Notice"),
                null,
                details + (string.IsNullOrEmpty(notes) ? "" : " - Notes: " + notes)
            );
        }

        /// <summary>
        /// Matches only by userId and ignores the AllowSharedCashDrawer setting that
        /// GetOpenSessionAsync checks. Returns null when that user has no open session.
        /// </summary>
        public async Task<CashDrawerSessionSummaryDto> GetOpenSessionSummaryAsync(int userId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var session = await context.CashDrawerSessions.Include(s => s.Transactions)
                .FirstOrDefaultAsync(s => s.UserId == userId && s.ClosedAt == null);
            
            if (session == null) return null;
            return await CalculateSummaryAsync(context, session);
        }

        private async Task<CashDrawerSessionSummaryDto> CalculateSummaryAsync(JalneVikDbContext context, CashDrawerSession session)
        {
            // The sales invoices are selected by date window only, OpenedAt through ClosedAt
            // inclusive, so they include sales by any user in that period, not only those linked
            // to this session.
            var salesInSession = await context.Invoices.Where(i => i.Date >= session.OpenedAt && (session.ClosedAt == null || i.Date <= session.ClosedAt) && i.Type == InvoiceType.Sales).ToListAsync();
            var salesTotalIn = salesInSession.Where(i => i.PaymentMethod == PaymentMethod.Cash).Sum(i => i.PaidAmount);

            // The transaction totals read session.Transactions in memory, so a session loaded
            // without Include(s => s.Transactions) would yield zero sums.
            var repreTotalIn = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.CustomerRepayment).Sum(t => t.Amount);
            var depositTotalIn = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.Deposit).Sum(t => t.Amount);
            var withdrawalTotalOut = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.Withdrawal).Sum(t => t.Amount);
            var purchaseRepaymentTotalOut = session.Transactions.Where(t => t.Type == CashDrawerTransactionType.PurchaseRepayment).Sum(t => t.Amount);
            // The type is matched by the start of its enum name. AdjustmentIncrease counts as
            // plus, and every other type whose name starts with Adjustment counts as minus. For
            // example, an increase of 120 and a decrease of 40 give a net of 80.
            var shiftTotal = session.Transactions.Where(t => t.Type.ToString().StartsWith("Adjustment")).Sum(t => t.Type == CashDrawerTransactionType.AdjustmentIncrease ? t.Amount : -t.Amount);

            // Only the sign of the net adjustment decides the side. A positive net goes into
            // totalIn and a negative net goes into totalOut, so both totals stay non-negative. For
            // example, with opening 500, cash sales 700, deposits 100, withdrawals 200 and
            // adjustments -30, the balance is 500 + 800 - 230 = 1,070.
            decimal totalIn = salesTotalIn + repreTotalIn + depositTotalIn + (shiftTotal > 0 ? shiftTotal : 0);
            decimal totalOut = withdrawalTotalOut + purchaseRepaymentTotalOut + (shiftTotal < 0 ? Math.Abs(shiftTotal) : 0);
            // Both the expected balance and SalesAmount use PaidAmount of the cash sales invoices
            // only; a card, cheque or transfer payment never enters the drawer.

            var summary = new CashDrawerSessionSummaryDto
            {
                SalesAmount = salesTotalIn,
                ReturnsAmount = 0,
                PurchasesAmount = 0,
                SupplierDebtPaymentsAmount = 0,
                DebtCollectionsAmount = 0,
                ManualOperationsAmount = 0, 
                WithdrawalsAmount = withdrawalTotalOut,
                ReceiptsAmount = depositTotalIn,
                CalculatedBalance = session.OpeningBalance + totalIn - totalOut,
                ExpectedBalance = session.OpeningBalance + totalIn - totalOut
            };
            // ReturnsAmount, PurchasesAmount, SupplierDebtPaymentsAmount, DebtCollectionsAmount
            // and ManualOperationsAmount are always 0 here. CalculatedBalance and ExpectedBalance
            // always hold the same value.
            return summary;
        }

        /// <summary>
        /// Pages are 1-based and only closed sessions are listed, newest close first. For example,
        /// page 3 with pageSize 20 skips 40 sessions and takes the next 20.
        /// </summary>
        public async Task<List<CashDrawerSessionDetailsDto>> GetSessionHistoryAsync(int page, int pageSize)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var sessions = await context.CashDrawerSessions
                .Where(s => s.ClosedAt != null)
                .OrderByDescending(s => s.ClosedAt)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .Select(s => new CashDrawerSessionDetailsDto
                {
                    Id = s.Id,
                    OpenedAt = s.OpenedAt,
                    ClosedAt = s.ClosedAt,
                    InitialAmount = s.OpeningBalance,
                    ExpectedAmount = s.ExpectedBalance,
                    ActualAmount = s.ActualBalance,
                    Notes = s.Notes,
                    Transactions = s.Transactions.Select(t => new CashDrawerTransactionDto
                    {
                        Id = t.Id,
                        Date = t.Date,
                        Type = t.Type,
                        Amount = t.Amount,
                        Reason = t.Reason,
                        UserName = t.UserName
                    }).ToList()
                })
                .ToListAsync();
            return sessions;
        }

        /// <summary>
        /// Returns null for an unknown id. It works for open as well as closed sessions.
        /// </summary>
        public async Task<CashDrawerSessionDetailsDto> GetSessionDetailsAsync(int sessionId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            bool useLocalTime = await _settingService.GetSettingAsync(CacheKeys.UseLocalBusinessTime, false);
            List<Invoice> sales;
            List<SalesReportDto> returns;
            List<DebtPayment> debtRepayments;

            var session = await context.CashDrawerSessions
                .Include(s => s.Transactions)
                .FirstOrDefaultAsync(s => s.Id == sessionId);

            if (session == null) return null;

            // The summary is computed here in memory, and its values are captured into the query
            // below as constants.
            var summaryData = await CalculateSummaryAsync(context, session);

            sales = await context.Invoices.Where(i => i.Date >= session.OpenedAt && (session.ClosedAt == null || i.Date <= session.ClosedAt) && i.Type == InvoiceType.Sales).ToListAsync();
            returns = await context.Invoices.Where(i => i.Date >= session.OpenedAt && (session.ClosedAt == null || i.Date <= session.ClosedAt) && i.Type == InvoiceType.SalesReturn).Select(i => new SalesReportDto { Id = i.Id, Date = i.Date, CustomerName = i.PartyName, PaymentType = (int)i.PaymentMethod, CostOfGoodsSold = i.TotalCost, Discount = i.DiscountAmount, Profit = i.TotalAmount - i.TotalCost }).ToListAsync();
            debtRepayments = await context.DebtPayments.Include(p => p.CustomerDebt).ThenInclude(d => d.Customer).Where(p => p.Date >= session.OpenedAt && (session.ClosedAt == null || p.Date <= session.ClosedAt)).OrderByDescending(p => p.Date).Take(50).ToListAsync();

            var purchases = await context.Invoices.Where(i => i.Date >= session.OpenedAt && (session.ClosedAt == null || i.Date <= session.ClosedAt) && i.Type == InvoiceType.Purchase).ToListAsync();
            var purchaseReturns = await context.Invoices.Where(i => i.Date >= session.OpenedAt && (session.ClosedAt == null || i.Date <= session.ClosedAt) && i.Type == InvoiceType.PurchaseReturn).ToListAsync();
            var supplierRepayments = await context.DebtPayments.Where(p => p.Date >= session.OpenedAt && (session.ClosedAt == null || p.Date <= session.ClosedAt) && p.Direction == PaymentDirection.Payment).ToListAsync();

            // The session is read a second time so the DTO and its transaction list are built by a
            // database projection. ExpectedAmount is the stored ExpectedBalance, set at close,
            // while CalculatedBalance is recomputed at the moment of the call.
            return await context.CashDrawerSessions
                .Where(s => s.Id == sessionId)
                .Select(s => new CashDrawerSessionDetailsDto
                {
                    Id = s.Id,
                    OpenedAt = s.OpenedAt,
                    ClosedAt = s.ClosedAt,
                    InitialAmount = s.OpeningBalance,
                    ExpectedAmount = s.ExpectedBalance,
                    ActualAmount = s.ActualBalance,
                    Notes = s.Notes,
                    SalesAmount = summaryData.SalesAmount,
                    ReturnsAmount = summaryData.ReturnsAmount,
                    PurchasesAmount = summaryData.PurchasesAmount,
                    SupplierDebtPaymentsAmount = summaryData.SupplierDebtPaymentsAmount,
                    DebtCollectionsAmount = summaryData.DebtCollectionsAmount,
                    ManualOperationsAmount = summaryData.ManualOperationsAmount,
                    WithdrawalsAmount = summaryData.WithdrawalsAmount,
                    ReceiptsAmount = summaryData.ReceiptsAmount,
                    CalculatedBalance = summaryData.CalculatedBalance,
                    Transactions = s.Transactions.Select(t => new CashDrawerTransactionDto
                    {
                        Id = t.Id,
                        Date = t.Date,
                        Type = t.Type,
                        Amount = t.Amount,
                        Reason = t.Reason,
                        UserName = t.UserName
                    }).ToList()
                })
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Unlike RecordTransactionAsync, this method does nothing when the user has no open
        /// session, so the movement is dropped instead of opening a new session.
        /// </summary>
        public async Task RegisterExternalTransactionAsync(int userId, int notificationId, string title, string message, decimal amount, CashDrawerTransactionType type, string securityLogId, CustomerDebt? debt = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // GetOpenSessionAsync uses its own context, and only the session's Id is carried into
            // the new transaction. The shared-drawer setting also applies here.
            var session = await GetOpenSessionAsync(userId);
            if (session == null) return;

            var transaction = new CashDrawerTransaction
            {
                CashDrawerSessionId = session.Id,
                Amount = amount,
                Type = type,
                Reason = $"{title} - {message}",
                Date = DateTime.UtcNow,
                UserId = userId.ToString(),
                UserName = _userSession.CurrentUser?.FullName ?? _localization.Get("MSG_SYSTEM_USER")
            };

            context.CashDrawerTransactions.Add(transaction);
            await context.SaveChangesAsync();
        }

        public async Task RecordTransactionAsync(int userId, decimal amount, CashDrawerTransactionType type, string reason, string relatedEntityId, int? debtId = null, int? paymentId = null, int? supplierDebtId = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // When there is no open session, a new one is opened with an opening balance of 0, so
            // the movement is never lost.
            var session = await GetOpenSessionAsync(userId) ?? await OpenSessionAsync(userId, 0, _localization.Get("NOTE_AUTO_CREATE"));

            var transaction = new CashDrawerTransaction
            {
                CashDrawerSessionId = session.Id,
                Amount = amount,
                Type = type,
                Reason = reason,
                Date = DateTime.UtcNow,
                UserId = userId.ToString(),
                UserName = _userSession.CurrentUser?.FullName ?? _localization.Get("MSG_SYSTEM_USER"),
                RelatedEntityId = relatedEntityId,
                DebtId = debtId,
                PaymentId = paymentId,
                SupplierDebtId = supplierDebtId
            };

            // Each call is a separate save, so a caller that records several movements this way
            // gets one save per movement.
            context.CashDrawerTransactions.Add(transaction);
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// All given transactions are saved together in one SaveChangesAsync call. An empty list
        /// saves nothing, but it can still open a new session.
        /// </summary>
        public async Task RecordBatchTransactionsAsync(int userId, List<CashDrawerTransaction> transactions)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            var session = await GetOpenSessionAsync(userId); 

            if (session == null)
            {
                // The auto-opened session starts at 0, like the one in RecordTransactionAsync, but
                // gets its own batch note.
                session = await OpenSessionAsync(userId, 0, _localization.Get("NOTE_AUTO_CREATE_BATCH"));
            }

            foreach (var tx in transactions)
            {
                // The caller's session id, user id and user name on each entity are overwritten,
                // and the passed objects themselves are changed, so every row is bound to this
                // user's session.
                tx.CashDrawerSessionId = session.Id;
                tx.UserId = userId.ToString(); 
                tx.UserName = _userSession.CurrentUser?.FullName ?? _localization.Get("MSG_SYSTEM_USER");
                context.CashDrawerTransactions.Add(tx);
            }

            await context.SaveChangesAsync();
        }
    }
}
