/*
 * Charges an uninvoiced service order's outstanding total as a sale within one database
 * transaction. It loads the order with its payments, rejects a missing order, an invoiced order or
 * a non-positive total, then passes the negated total with kind SALE to a helper and stamps
 * UpdatedAt. It audits only after committing, then returns the order.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

/// <summary>
/// Servicio de negocio del módulo de órdenes de servicio.
/// </summary>
public partial class ServiceOrderService : IServiceOrderService
{
    /// <summary>
    /// Cobra como venta el total pendiente de una orden de servicio sin factura y devuelve la orden actualizada.
    /// </summary>
    public async Task<ServiceOrder> CompleteSaleAsync(int orderId, int? paymentMethodId, string? description, string? notes)
    {
        await global::A.B.A(esk, esn, paymentMethodId, oa.ud.Mt());

        using var jalneVikDb = await esk.CreateDbContextAsync();
        // Disposing this transaction without committing discards the saved changes, so any
        // exception thrown before the commit leaves no sale recorded.
        using var transaction = await jalneVikDb.Database.BeginTransactionAsync();

        var serviceOrder = await jalneVikDb.ServiceOrders
            .Include(o => o.Payments)
            .FirstOrDefaultAsync(o => o.Id == orderId);
        if (serviceOrder == null)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException(oa.ud.MV()), oa.ud.Mv());

        if (serviceOrder.InvoiceId.HasValue)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException(oa.ud.ND()), oa.ud.Nd());

        decimal total = A(serviceOrder);
        // A total of 0m or less is rejected, so an order with nothing pending is never charged.
        if (total <= 0m)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException(oa.ud.NE()), oa.ud.Ne());

        await C(paymentMethodId);
        // The sign is flipped first: a total of 150.00 is passed as -150.00.
        await A(jalneVikDb, serviceOrder, -total, ServiceOrderPaymentKind.SALE, description, paymentMethodId, notes);

        serviceOrder.UpdatedAt = DateTime.UtcNow;
        await jalneVikDb.SaveChangesAsync();
        await transaction.CommitAsync();

        // The audit write comes after the commit, so a failure here no longer undoes the sale.
        IAuditService auditService = esl;
        string details = oa.ud.My() + serviceOrder.OrderNumber + oa.ud.NF() + total.ToString(oa.ud.ET());
        await auditService.LogAsync(AuditActionType.SERVICE_ORDER_CREATED, oa.ud.MY(), serviceOrder.Id.ToString(), details, null, null, null);

        // The order is queried again after the commit rather than returning the tracked instance.
        return await A(jalneVikDb, o => o.Id == orderId);
    }
}
