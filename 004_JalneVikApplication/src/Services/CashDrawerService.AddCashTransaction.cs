/*
 * Cash drawer support for reports and transactions. One method decides from two settings and the
 * open sessions whether reports should show an expected balance. Another records a cash movement
 * in its own short-lived database context and then writes an audit entry for manual In, Out and
 * Absolute movements. A third turns a transaction into a display DTO, based on whichever linked
 * document was loaded with it.
 */
using System.Diagnostics;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Common;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;


namespace JalneVik.Application.Services;

public partial class CashDrawerService : ICashDrawerService
{
    /// <summary>
    /// Returns true at once when multiple sessions are disabled. Otherwise, with the
    /// expected-balance setting on, any open session by any user is enough; with it off, only this
    /// user's own open session counts. For example, if multiple sessions are on, expected balance
    /// is off, and only user 7 has an open session, then user 3 gets false.
    /// </summary>
    public async Task<bool> ShowExpectedBalanceInReportsAsync(int userId)
    {
        if (!await settingsService.GetSettingAsync<bool>(SettingKeys.CashDrawerMultipleSessions, defaultValue: true))
            return true;

        // The context is created only after the first setting check, so the shortcut path never
        // opens one.
        using var scope = await contextFactory.CreateDbContextAsync();
        if (await settingsService.GetSettingAsync<bool>(SettingKeys.CashDrawerExpectedBalance, defaultValue: false))
            return await scope.CashDrawerSessions.AnyAsync(s => s.ClosedAt == null);

        return await scope.CashDrawerSessions.AnyAsync(s =>
            s.UserId == userId && s.ClosedAt == null);
    }

    public async Task AddCashTransactionAsync(int sessionId, decimal amount,
        CashDrawerTransactionType type,
        string? reason, int? poId = null, int? payId = null, int? invoiceId = null,
        int? debtPaymentId = null, int? invoiceReturnId = null)
    {
        using var context = await contextFactory.CreateDbContextAsync();

        var session = await context.CashDrawerSessions.FindAsync(sessionId);

        // The session is validated only when multiple sessions are enabled; with that setting off,
        // a missing or closed session id is not rejected here.
        if (await settingsService.GetSettingAsync<bool>(SettingKeys.CashDrawerMultipleSessions, true))
        {
            if (session is null)
                throw new ArgumentException("Invalid Session");

            if (session.ClosedAt != null)
                throw UserErrors.WithText(new InvalidOperationException("Cannot add transaction to closed session"), "زهن مۆڵەتت نیە");
        }

        // The login check runs after the session checks, so an invalid or closed session is
        // reported before a missing user.
        var user = currentUserService.CurrentUser
                   ?? throw new UnauthorizedAccessException(_translate.Get("notLoggedIn"));

        var transaction = new CashDrawerTransaction
        {
            CashDrawerSessionId = sessionId,
            Amount = amount,
            Type = type,
            Reason = reason,
            Date = DateTime.UtcNow,
            PurchaseOrderId = poId,
            SupplierPaymentId = payId,
            InvoiceId = invoiceId,
            DebtPaymentId = debtPaymentId,
            InvoiceReturnId = invoiceReturnId,
            UserId = user.Id.ToString(),
            UserName = user.FullName
        };
        // Times the save and the audit separately, restarting between them, and prints each
        // duration in milliseconds to the console.
        var sw = Stopwatch.StartNew();
        context.CashDrawerTransactions.Add(transaction);
        // Saving before auditing means transaction.Id holds the stored key when it goes into the
        // audit entry.
        await context.SaveChangesAsync();

        Console.WriteLine($"[PERF] SaveChanges CashTransaction: {sw.ElapsedMilliseconds}ms");
        sw.Restart();

        // Only manual drawer movements are audited here; transactions of any other type are saved
        // without an audit entry from this method.
        if (type == CashDrawerTransactionType.In || type == CashDrawerTransactionType.Out ||
            type == CashDrawerTransactionType.Absolute)
        {
            // In is the default, and Out or Absolute replace it, so each of the three audited
            // types maps to its own action.
            var action = AuditActionType.CashDrawerIn;
            if (type == CashDrawerTransactionType.Out) action = AuditActionType.CashDrawerOut;
            if (type == CashDrawerTransactionType.Absolute) action = AuditActionType.CashDrawerAbsolute;

            // The date written here is the UTC timestamp assigned above.
            var details = JsonSerializer.Serialize(new
            {
                type = type.ToString(),
                amount = amount,
                reason = reason,
                date = transaction.Date
            });

            await auditService.LogAsync(
                action,
                nameof(CashDrawerTransaction),
                transaction.Id.ToString(),
                _translate.Get("cashDrawerTransaction", "Cash drawer transaction"),
                null,
                newValues: details,
                description: reason
            );

            Console.WriteLine($"[PERF] AuditLog: {sw.ElapsedMilliseconds}ms");
        }

        sw.Stop();
    }

    /// <summary>
    /// The checks run in a fixed order, and the first one whose foreign key is set and whose
    /// navigation is loaded wins. If the caller did not include the navigation, that link is
    /// skipped. For example, an InvoiceId with no loaded Invoice and no other links falls through
    /// to Generic.
    /// </summary>
    public async Task<TransactionDetailsDto?> GetTransactionDetailsAsync(CashDrawerTransaction tx)
    {
        if (tx is { PurchaseOrderId: not null, PurchaseOrder: not null })
        {
            return new TransactionDetailsDto
            {
                Type = "PO",
                Code = tx.PurchaseOrder.Code,
                Description = _translate.Get("paPurch"),
                Amount = tx.PurchaseOrder.FinalAmount,
                AmountPaid = tx.PurchaseOrder.PaidAmount,
                Remaining = tx.PurchaseOrder.RemainingAmount,
                OriginalAmount = tx.Amount
            };
        }

        if (tx is { SupplierPaymentId: not null, SupplierPayment: not null })
        {
            var sp = tx.SupplierPayment;
            // A supplier payment has no paid or remaining figures, so both are reported as zero.
            return new TransactionDetailsDto
            {
                Type = "SupplierPayment",
                Code = sp.Id.ToString(),
                Description = _translate.Get("supRepayment"),
                Amount = sp.Amount,
                AmountPaid = 0,
                Remaining = 0,
                OriginalAmount = tx.Amount
            };
        }

        if (tx is { InvoiceId: not null, Invoice: not null })
        {
            var inv = tx.Invoice;
            // Falls back to a translated placeholder when the invoice has no customer name.
            var customerName = inv.CustomerName ?? _translate.Get("unknownCustomer");
            return new TransactionDetailsDto
            {
                Type = "Invoice",
                Code = inv.InvoiceCode ?? inv.Id.ToString(),
                Description = _translate.Get("procSale"),
                Amount = inv.FinalAmount,
                AmountPaid = inv.PaidAmount,
                Remaining = inv.RemainingAmount,
                CustomerName = customerName,
                OriginalAmount = tx.Amount
            };
        }

        // AmountPaid and Remaining are left at their defaults for debt payments and returns.
        if (tx is { DebtPaymentId: not null, DebtPayment: not null })
            return new TransactionDetailsDto
            {
                Type = "DebtPayment",
                Code = tx.DebtPayment.Id.ToString(),
                Description = _translate.Get("payInstallment"),
                Amount = tx.DebtPayment.AmountPaid,
                OriginalAmount = tx.Amount
            };

        if (tx is { InvoiceReturnId: not null, InvoiceReturn: not null })
            return new TransactionDetailsDto
            {
                Type = "InvoiceReturn",
                Code = tx.InvoiceReturn.Id.ToString(),
                Description = _translate.Get("invReturn"),
                Amount = tx.InvoiceReturn.RefundAmount,
                CustomerName = tx.InvoiceReturn.CustomerName,
                OriginalAmount = tx.Amount
            };

        // A transaction with no loaded document is shown as a manual adjustment, using its own
        // amount and an empty customer name.
        return new TransactionDetailsDto
        {
            Type = "Generic",
            Code = tx.Id.ToString(),
            Description = _translate.Get("cashAdjustment"),
            Amount = tx.Amount,
            CustomerName = "",
            OriginalAmount = tx.Amount
        };
    }
}
