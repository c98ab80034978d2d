/*
 * Applies a refund to an invoice and creates invoices. RecordRefundAsync subtracts the amount from
 * ReturnedAmount. Credit invoices are then saved and the customer's ledger is settled. Other
 * invoices get PaidAmount recomputed and a cash drawer transaction added to the caller's context,
 * which is not saved here. CreateInvoiceAsync checks the user id, then passes a new context to an
 * overload.
 */
using oa;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Infrastructure.Services;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    private async Task RecordRefundAsync(JalneVikDbContext db, Invoice invoice, decimal amount, int? cashDrawerSessionId, string reason, int userId, int? invoiceReturnId)
    {
        // A zero amount changes nothing and adds no transaction.
        if (amount == 0m)
        {
            return;
        }

        // Because the amount is subtracted, a negative amount of -30 on a ReturnedAmount of 10
        // raises it to 40. The result is rounded to two decimals.
        invoice.ReturnedAmount = Math.Round(invoice.ReturnedAmount - amount, 2);
        if (invoice.PaymentType == PaymentType.Credit)
        {
            // Credit invoices are saved before the ledger is settled, and they get no cash drawer
            // entry.
            await db.SaveChangesAsync();
            if (invoice.CustomerId.HasValue)
            {
                await CustomerLedger.SettleAsync(db, invoice.CustomerId.Value);
            }

            return;
        }

        // For example, a Total of 100 and a ReturnedAmount of 40 give a PaidAmount of 60.
        invoice.PaidAmount = Math.Round(invoice.Total - invoice.ReturnedAmount, 2);
        bool tracksCashDrawer = await _settingsService.GetSettingAsync<bool>(ud.gq(), true);
        CashDrawerSession cashDrawerSession;
        // With tracking on, a positive session id must name an open session. Without a usable id,
        // invoices that affect the drawer are rejected.
        if (tracksCashDrawer && cashDrawerSessionId.HasValue && cashDrawerSessionId.Value > 0)
        {
            cashDrawerSession = await db.CashDrawerSessions.FindAsync(cashDrawerSessionId.Value);
            if (cashDrawerSession == null || cashDrawerSession.ClosedAt.HasValue)
            {
                throw new InvalidOperationException(_localizer.Get(ud.Ii()));
            }
        }
        else if (tracksCashDrawer && invoice.AffectsCashDrawer)
        {
            throw new InvalidOperationException(_localizer.Get(ud.Jh()));
        }

        User currentUser = _sessionService.CurrentUser;
        // A session id of zero or less is stored as null. A negative amount is typed Refund and a
        // positive one Withdrawal.
        db.CashDrawerTransactions.Add(new CashDrawerTransaction
        {
            CashDrawerSessionId = ((!cashDrawerSessionId.HasValue || cashDrawerSessionId.Value <= 0) ? null : cashDrawerSessionId),
            Amount = amount,
            Type = ((amount < 0m) ? CashDrawerTransactionType.Refund : CashDrawerTransactionType.Withdrawal),
            Reason = reason,
            Date = DateTime.UtcNow,
            UserId = userId.ToString(),
            UserName = currentUser?.FullName ?? ud.FD(),
            InvoiceId = invoice.Id,
            InvoiceReturnId = invoiceReturnId
        });
    }

    public async Task<Invoice> CreateInvoiceAsync(Invoice invoice)
    {
        // Non-positive user ids are rejected before any context is opened.
        if (invoice.UserId <= 0)
        {
            throw new UnauthorizedAccessException(_localizer.Get(ud.JI()));
        }

        // The context is disposed once the overload finishes.
        using (JalneVikDbContext db = await _dbContextFactory.CreateDbContextAsync())
        {
            return await CreateInvoiceAsync(db, invoice);
        }
    }
}
