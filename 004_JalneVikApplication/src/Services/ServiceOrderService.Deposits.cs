/*
 * Records a deposit payment against a service order. The permission check and amount validation
 * run first, then one database context and transaction load the order and reject closed orders or
 * overpayment. The checks are followed by a payment row and, when a cash drawer session is open, a
 * matching drawer transaction, both committed together. An audit entry is then written and the
 * order is reloaded.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Constants;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    public async Task<ServiceOrder> AddDepositAsync(
        int id, decimal amount, string? note = null,
        int? registeredByUserId = null, string? registeredByUserName = null)
    {
        await PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, registeredByUserId, PermissionKeys.ServiceOrderManage);

        // Rounding happens before the sign check, so 0.004 becomes 0.00 and is rejected as not
        // positive.
        amount = Math.Round(amount, 2);
        if (amount <= 0)
            throw UserErrors.WithText<ArgumentException>(
                new ArgumentException(T.T_ServiceOrders_PaymentMustBePositive),
                nameof(T.T_ServiceOrders_PaymentMustBePositive));

        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();

        var order = await context.ServiceOrders
            .Include(o => o.Payments)
            .FirstOrDefaultAsync(o => o.Id == id)
            ?? throw UserErrors.WithText<ArgumentException>(
                new ArgumentException(T.T_ServiceOrders_NotFound),
                nameof(T.T_ServiceOrders_NotFound));

        // Closure is decided by the status record's IsClosed flag, not by the order itself.
        var isClosed = await context.ServiceOrderStatuses
            .AnyAsync(s => s.Id == order.StatusId && s.IsClosed);
        if (isClosed)
            throw UserErrors.WithText<ArgumentException>(
                new ArgumentException(T.T_ServiceOrders_CannotPayClosed),
                nameof(T.T_ServiceOrders_CannotPayClosed));

        // The cap applies only when Total is positive. With a total of 100 and 60 already paid, a
        // deposit of 50 (sum 110) is rejected and a deposit of 40 is accepted.
        if (order.Total > 0 && GetPaidAmount(order) + amount > order.Total)
            throw UserErrors.WithText<ArgumentException>(
                new ArgumentException(T.T_ServiceOrders_PaymentExceedsTotal),
                nameof(T.T_ServiceOrders_PaymentExceedsTotal));

        // This runs before anything is staged on the context.
        await EnsureCashDrawerOpenAsync(registeredByUserId);
        await AddPaymentEntityAsync(context, order, amount, ServiceOrderPaymentKind.Deposit, note, registeredByUserId, registeredByUserName);

        order.UpdatedAt = DateTime.UtcNow;
        // The payment and any drawer transaction are saved in this one call and committed
        // together.
        await context.SaveChangesAsync();
        await transaction.CommitAsync();

        // Audit logging runs after commit, so a failure here does not roll back the deposit.
        await _audit.LogAsync(
            AuditActionType.EditOrder,
            T.T_ServiceOrders_TitleSingular,
            order.Id.ToString(),
            $"#{order.OrderNumber} {amount:N2}",
            null, null, null);

        // Reloads through the same context so the returned order reflects the saved payment.
        return (await LoadOrderAsync(context, o => o.Id == id))!;
    }

    /// <summary>
    /// Adds the payment to the order's collection. It also mirrors the amount into the open drawer
    /// session when one is found.
    /// </summary>
    private async Task AddPaymentEntityAsync(
        JalneVikDbContext context, ServiceOrder order, decimal amount,
        ServiceOrderPaymentKind kind, string? note,
        int? registeredByUserId, string? registeredByUserName)
    {
        order.Payments.Add(new ServiceOrderPayment {
            Amount = amount,
            Kind = kind,
            Date = DateTime.UtcNow,
            UserId = registeredByUserId,
            UserName = registeredByUserName,
            Note = string.IsNullOrWhiteSpace(note) ? null : note.Trim()
        });

        var session = await GetOpenCashDrawerSessionAsync(context, registeredByUserId);
        // Without an open session, only the payment row is recorded.
        if (session != null) {
            var ct = new CashDrawerTransaction {
                CashDrawerSessionId = session.Id,
                Amount = amount,
                Type = amount >= 0
                    ? CashDrawerTransactionType.ManualIn
                    : CashDrawerTransactionType.ManualOut,
                Reason = amount >= 0
                    ? $"{T.T_CashDrawer_OrderPayment}{order.OrderNumber}"
                    : $"{T.T_CashDrawer_OrderRefund}{order.OrderNumber}",
                Date = DateTime.UtcNow,
                UserId = registeredByUserId?.ToString(),
                UserName = registeredByUserName ?? "CaissierConnecté"
            };
            context.CashDrawerTransactions.Add(ct);
        }
    }
}
