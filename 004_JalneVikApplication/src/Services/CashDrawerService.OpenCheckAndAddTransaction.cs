/*
 * Reports whether a cash session counts as open for a user and records cash drawer transactions.
 * Each method opens its own short-lived context from the factory. Both methods read store settings
 * first, and those settings decide which queries and checks run. A transaction is saved before its
 * audit entry is written, and only withdrawals, daily sales and income are audited.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Core.Interfaces;


namespace JalneVik.Application.Services
{
    public partial class CashDrawerService : ICashDrawerService
    {
        public async Task<bool> HasOpenSessionAsync(int userId)
        {
            // When concurrent sessions are turned off, this returns true without querying the
            // database. The setting is treated as true if it is unset.
            if (!await settingsService.GetSettingAsync(SettingKeys.AllowConcurrentCashSessions, true)) return true;
            using var context = await dbContextFactory.CreateDbContextAsync();
            // With peek enabled, an open session by any user counts, so a second user gets true
            // while the first user's session is still open. Otherwise only this user's own open
            // sessions count.
            if (await settingsService.GetSettingAsync(SettingKeys.AllowCashSessionPosPeek, false))
            {
                return await context.CashDrawerSessions.AnyAsync(s => s.ClosedAt == null);
            }
            else
            {
                return await context.CashDrawerSessions.AnyAsync(s => s.UserId == userId && s.ClosedAt == null);
            }
        }

        public async Task AddTransactionAsync(int sessionId, decimal amount, CashDrawerTransactionType type,
            string reason, int? purchaseOrderId = null, int? supplierPaymentId = null, int? invoiceId = null,
            int? debtPaymentId = null, int? invoiceReturnId = null)
        {
            using var context = await dbContextFactory.CreateDbContextAsync();
            var session = await context.CashDrawerSessions.FindAsync(sessionId);

            // The session checks run only while concurrent sessions are allowed. With that setting
            // off, the transaction is saved under the given id and the fetched session is never
            // looked at.
            if (await settingsService.GetSettingAsync(SettingKeys.AllowConcurrentCashSessions, true))
            {
                if (session == null)
                    throw UserErrors.WithText(new ArgumentException("The user has no active session."),
                        "کاربر نشست فعالی ندارد");
                if (session.ClosedAt != null)
                    throw UserErrors.WithText(
                        new InvalidOperationException("This session is already closed and no new transactions can be recorded"),
                        "این نشست قبلا بسته شده است و امکان ثبت تراکنش جدید وجود ندارد");
            }

            // A current user is required; without one the method throws before anything is saved.
            var user = authService.CurrentUser ?? throw new UnauthorizedAccessException(stringLocalizer.Get(LocalizationKeys.Auth.Unauthorized));
            var transaction = new CashDrawerTransaction
            {
                CashDrawerSessionId = sessionId,
                Amount = amount,
                Type = type,
                Reason = reason,
                Date = DateTime.UtcNow,
                PurchaseOrderId = purchaseOrderId,
                UserId = user.Id.ToString(),
                UserName = user.FullName,
                SupplierPaymentId = supplierPaymentId,
                InvoiceId = invoiceId,
                DebtPaymentId = debtPaymentId,
                InvoiceReturnId = invoiceReturnId
            };

            // The timer first measures the save alone. It is then restarted so that the audit time
            // is reported separately.
            var timer = Stopwatch.StartNew();
            context.CashDrawerTransactions.Add(transaction);
            // The audit below reads transaction.Id after this save, so it carries whatever key the
            // save assigned.
            await context.SaveChangesAsync();
            Console.WriteLine($"[Internal_DB_Op] DB Save: {timer.ElapsedMilliseconds}ms");
            timer.Restart();

            // Audit critical transactions
            if (type == CashDrawerTransactionType.Withdraw ||
                type == CashDrawerTransactionType.DailySale ||
                type == CashDrawerTransactionType.Income)
            {
                // Income keeps this default action; only Withdraw and DailySale are mapped to
                // their own actions.
                var action = AuditActionType.CashDrawerAdjustment;
                if (type == CashDrawerTransactionType.Withdraw) action = AuditActionType.CashDrawerWithdraw;
                if (type == CashDrawerTransactionType.DailySale) action = AuditActionType.CashDrawerDailySale;

                // The JSON snapshot holds the new values. The old value passed below is null
                // because the row did not exist before this call.
                var newValue = JsonSerializer.Serialize(new
                {
                    Type = type.ToString(),
                    Amount = amount,
                    Reason = reason,
                    Date = transaction.Date
                });

                await auditService.LogAsync(
                    action,
                    nameof(CashDrawerTransaction),
                    transaction.Id.ToString(),
                    stringLocalizer.Get(LocalizationKeys.Labels.CashDrawer, LocalizationKeys.Labels.System),
                    null,
                    newValue,
                    reason
                );
                Console.WriteLine($"[Internal_DB_Op] Audit Log: {timer.ElapsedMilliseconds}ms");
            }

            timer.Stop();
        }
    }
}
