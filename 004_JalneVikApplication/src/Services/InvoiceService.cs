/*
 * Opens invoices for an identified user and books returned money against an invoice.
 * CreateInvoiceAsync checks the user, then hands a fresh context to FinalizeInvoiceAsync.
 * RecordReturnAsync raises the invoice's returned total. For debt invoices it saves and settles
 * the customer's ledger. For other invoices it recomputes the paid amount and queues a cash-drawer
 * transaction, which the caller must save.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    public async Task<Invoice> CreateInvoiceAsync(Invoice invoice)
    {
        // Zero or negative user ids are refused before any database work.
        if (invoice.UserId <= 0)
            throw new UnauthorizedAccessException(localizer.Get("InvoiceUserRequired"));

        using var db = await contextFactory.CreateDbContextAsync();
        return await FinalizeInvoiceAsync(db, invoice);
    }

    private async Task RecordReturnAsync(
        JalneVikDbContext db,
        Invoice invoice,
        decimal amount,
        string reason,
        int userId,
        int? cashDrawerSessionId,
        int? invoiceReturnId,
        bool isRefund)
    {
        if (amount == 0)
            return;

        // The amount is subtracted, so a negative amount raises ReturnedAmount: 0 minus -25 gives
        // 25.
        invoice.ReturnedAmount = Math.Round(invoice.ReturnedAmount - amount, 2);

        // Debt invoices add no cash-drawer movement; saving first lets the ledger settle against
        // the updated amount.
        if (invoice.PaymentType == PaymentType.Debt)
        {
            await db.SaveChangesAsync();
            if (invoice.CustomerId.HasValue)
                await CustomerLedger.SettleAsync(db, invoice.CustomerId.Value);
            return;
        }

        // For example, Total 100 with 25 returned gives PaidAmount 75.
        invoice.PaidAmount = Math.Round(invoice.Total - invoice.ReturnedAmount, 2);

        var cashCardAllowed = await settingsService.GetSettingAsync(SettingKeys.AllowCashPaymentBalance, true);
        // The setting defaults to true; a positive session id must name an existing session that
        // is still open.
        if (cashCardAllowed && cashDrawerSessionId.HasValue && cashDrawerSessionId.Value > 0)
        {
            var s = await db.CashDrawerSessions.FindAsync(cashDrawerSessionId.Value);
            if (s == null || s.ClosedAt != null)
                throw new InvalidOperationException(localizer.Get("NoOpenShift"));
        }
        else if (cashCardAllowed && invoice.AffectsCashDrawer)
        {
            throw new InvalidOperationException(localizer.Get("ShiftRequiredMsg"));
        }

        var user = authService.CurrentUser;
        // Refunds are always Refund; otherwise negative amounts are Withdrawal and positive ones
        // PaymentReceived. A session id of zero or less is stored as null.
        db.CashDrawerTransactions.Add(new CashDrawerTransaction
        {
            CashDrawerSessionId = (cashDrawerSessionId ?? 0) > 0 ? cashDrawerSessionId : null,
            Amount = amount,
            Type = isRefund
                ? CashDrawerTransactionType.Refund
                : amount < 0
                    ? CashDrawerTransactionType.Withdrawal
                    : CashDrawerTransactionType.PaymentReceived,
            Reason = reason,
            Date = DateTime.UtcNow,
            UserId = userId.ToString(),
            UserName = user?.FullName ?? "JalneVik",
            InvoiceId = invoice.Id,
            InvoiceReturnId = invoiceReturnId
        });
    }
}
