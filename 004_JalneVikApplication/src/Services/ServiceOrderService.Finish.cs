/*
 * Finishes a service order inside one database transaction. It checks permission, loads the order
 * with its lines, materials and payments, and confirms that the requested status closes orders and
 * that the order is not already invoiced or closed. Without an invoice, any collected prepayment
 * is refunded and stock is reversed or deducted. With an invoice, it caps the prepayment, splits
 * the balance into cash now and customer debt, then records the invoice, debt payments, cash
 * drawer rows and the stock deduction. It then closes the order, settles the customer ledger,
 * commits, writes the audit entry and reloads the order.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Core.Constants;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services;

/// <summary>
/// Implementación del servicio de órdenes de servicio.
/// Encapsula toda la lógica de negocio para el ciclo de vida de órdenes.
/// </summary>
public partial class ServiceOrderService : IServiceOrderService
{
    /// <summary>
    /// Finaliza una orden: valida el estado de cierre, aplica descuento y seña, genera la factura,
    /// registra pagos, deuda y movimientos de caja, actualiza stock y deja la orden cerrada.
    /// Todo corre dentro de una única transacción.
    /// </summary>
    public async Task<ServiceOrder> FinishOrderAsync(FinishOrderRequest request, int? userId = null, string? userName = null)
    {
        // The permission check runs before the context and transaction exist, so a refusal here
        // happens before any database work.
        await PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.ServiceOrderManage);

        // If anything throws before CommitAsync, the transaction is disposed without a commit and
        // EF Core rolls back every write made below.
        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();

        // Payments and line materials are loaded here because the prepayment, refund and stock
        // helpers below receive this tracked order.
        var order = await context.ServiceOrders
            .Include(o => o.Lines).ThenInclude(l => l.Materials)
            .Include(o => o.Payments)
            .FirstOrDefaultAsync(o => o.Id == request.OrderId)
            ?? throw UserErrors.WithText<ArgumentException>(
                new ArgumentException("Orden no encontrada"),
                "La orden no existe o fue eliminada");

        // 1. Buscar status de cierre
        var status = await context.ServiceOrderStatuses
            .FirstOrDefaultAsync(s => s.Id == request.StatusId && !s.IsDeleted && s.IsActive);

        // The query skips deleted and inactive statuses, so a missing, deleted or inactive status
        // all end up here as null.
        if (status == null)
            throw UserErrors.WithText<ArgumentException>(
                new ArgumentException("Estado de cierre inválido"),
                "El estado elegido no existe o no está activo");

        // The {0} placeholder in the user text is filled with status.Name.
        if (!status.IsClosed)
            throw UserErrors.WithText<ArgumentException>(
                new ArgumentException("El estado '" + status.Name + "' no es un estado de cierre"),
                "El estado {0} no cierra la orden",
                status.Name);

        // Una orden ya facturada o ya cerrada no se vuelve a finalizar.
        var alreadyClosed = order.InvoiceId.HasValue
            || await context.ServiceOrderStatuses.AnyAsync(s => s.Id == order.StatusId && s.IsClosed);

        // InvoiceId is checked first; when it is set, the status query is short-circuited and
        // never runs.
        if (alreadyClosed)
            throw UserErrors.WithText<ArgumentException>(
                new ArgumentException("La orden ya está cerrada"),
                "Esta orden ya fue finalizada previamente");

        // 2. Descuento (solo cuando se factura)
        var discount = request.CreateInvoice
            ? Math.Round(Math.Clamp(request.DiscountAmount, 0m, order.Total), 2)
            : 0m;

        // The discount is clamped to between zero and the order total and rounded to cents: with a
        // total of 100, a request of 150 gives 100 and -5 gives 0. Only a positive discount needs
        // the extra permission.
        if (discount > 0)
        {
            await EnsureCanApplyDiscountAsync(userId);
        }

        var totalAfterDiscount = order.Total - discount;
        string? invoiceNumber = null;
        // A discount equal to the total leaves 0 to bill, so no invoice is created even though one
        // was requested; that case falls into the stock deduction at the else branch below.
        var createInvoice = request.CreateInvoice && totalAfterDiscount > 0;

        if (!createInvoice)
        {
            // Sin factura: se devuelve toda la seña cobrada.
            var prepaid = GetPrepaidAmount(order);
            // The refund is stored as a negative payment of the full prepaid amount, which first
            // requires permission to reverse payments.
            if (prepaid > 0)
            {
                await EnsureCanReversePaymentsAsync(userId);
                await AddPaymentEntityAsync(context, order, -prepaid, ServiceOrderPaymentKind.Refund,
                    "Devolución de seña al cerrar sin factura", userId, userName);
            }

            // A requested close without sale reverses stock, and only if it was already deducted;
            // a requested invoice that was discounted to zero deducts stock as a sale would.
            if (!request.CreateInvoice)
            {
                // Cierre sin venta: se revierte el stock si ya se había descontado.
                if (order.StockDeductedAt.HasValue)
                {
                    await UpdateStockAsync(context, order, userId, true);
                }
            }
            else
            {
                await UpdateStockAsync(context, order, userId, false);
            }
        }
        else
        {
            // Invoicing needs a positive user id because userId.Value is used below for the
            // invoice and the debt payments.
            if (userId == null || userId <= 0)
                throw UserErrors.WithText<UnauthorizedAccessException>(
                    new UnauthorizedAccessException("Not authenticated user."),
                    "Debe iniciar sesión para facturar");

            // La seña nunca supera el total: el excedente se devuelve.
            var prepaid = GetPrepaidAmount(order);
            // Example: a prepayment of 120 against 100 to bill refunds 20, and prepaid becomes
            // 100, leaving nothing remaining.
            if (prepaid > totalAfterDiscount)
            {
                await EnsureCanReversePaymentsAsync(userId);
                await AddPaymentEntityAsync(context, order, -(prepaid - totalAfterDiscount), ServiceOrderPaymentKind.Refund,
                    "Devolución de excedente de seña", userId, userName);
                prepaid = totalAfterDiscount;
            }

            // Reparto del saldo: lo que se cobra ahora y lo que queda como deuda del cliente.
            var remaining = totalAfterDiscount - prepaid;
            // Example: 100 to bill with 30 prepaid leaves 70; a PaidNow of 50 gives a debt of 20,
            // while a PaidNow of 90 is clamped to 70 and gives no debt.
            var paidNow = Math.Round(Math.Clamp(request.PaidNow, 0m, remaining), 2);
            var debt = Math.Round(remaining - paidNow, 2);

            // Debt is recorded per customer, so an order without a customer can only be closed
            // fully paid.
            if (debt > 0 && !order.CustomerId.HasValue)
                throw UserErrors.WithText<ArgumentException>(
                    new ArgumentException("La orden no tiene cliente para registrar deuda"),
                    "Para dejar saldo pendiente la orden debe tener un cliente asignado");

            if (paidNow > 0)
            {
                // Every precondition check runs before the discount and the invoice are written.
                await EnsureCashDrawerOpenAsync(userId);
            }

            if (debt > 0)
            {
                await EnsureCanGrantCreditAsync(userId);
            }

            await ApplyDiscountAsync(context, order, discount, request.DiscountScope);

            // The invoice is saved immediately so that its Id can be used in the debt payment and
            // cash drawer rows that follow.
            var invoice = await BuildInvoiceAsync(context, order, userId.Value, prepaid, paidNow, debt, discount);
            context.Invoices.Add(invoice);
            await context.SaveChangesAsync();

            // If no open session is found, no cash drawer rows are written in either branch.
            var drawerSession = await GetOpenCashDrawerSessionAsync(context, userId);

            if (debt > 0)
            {
                // The check above guarantees CustomerId is set when debt is positive.
                var customer = await context.Customers.FirstAsync(c => c.Id == order.CustomerId);

                if (prepaid > 0)
                {
                    // The prepayment counts toward the invoice but was already in the drawer, so
                    // AffectsCashDrawer is false and no drawer row is added for it.
                    context.DebtPayments.Add(new DebtPayment
                    {
                        CustomerId = customer.Id,
                        InvoiceId = invoice.Id,
                        Amount = prepaid,
                        AffectsCashDrawer = false,
                        PaymentDate = DateTime.UtcNow,
                        UserId = userId.Value,
                        Notes = $"Seña aplicada a la orden #{order.OrderNumber}"
                    });
                }

                if (paidNow > 0)
                {
                    var cashPayment = new DebtPayment
                    {
                        CustomerId = customer.Id,
                        InvoiceId = invoice.Id,
                        Amount = paidNow,
                        AffectsCashDrawer = true,
                        PaymentDate = DateTime.UtcNow,
                        UserId = userId.Value,
                        Notes = $"Pago a cuenta de la orden #{order.OrderNumber}"
                    };
                    context.DebtPayments.Add(cashPayment);
                    // This save assigns the Id of cashPayment, which the drawer row links to
                    // through DebtPaymentId.
                    await context.SaveChangesAsync();

                    if (drawerSession != null)
                    {
                        context.CashDrawerTransactions.Add(new CashDrawerTransaction
                        {
                            CashDrawerSessionId = drawerSession.Id,
                            Amount = paidNow,
                            Type = CashDrawerTransactionType.DebtPayment,
                            Reason = $"Pago a cuenta de la orden #{order.OrderNumber}",
                            Date = DateTime.UtcNow,
                            UserId = userId.ToString(),
                            UserName = userName ?? "Unknown",
                            DebtPaymentId = cashPayment.Id,
                            InvoiceId = invoice.Id
                        });
                    }
                }
            }
            else if (drawerSession != null)
            {
                // The sale row carries the whole invoice, as a POS sale does; the prepayment in it
                // is taken back out below.
                if (prepaid + paidNow > 0)
                    context.CashDrawerTransactions.Add(new CashDrawerTransaction
                    {
                        CashDrawerSessionId = drawerSession.Id,
                        Amount = prepaid + paidNow,
                        Type = CashDrawerTransactionType.Sale,
                        Reason = $"Factura {invoice.InvoiceNumber} — orden #{order.OrderNumber}",
                        Date = DateTime.UtcNow,
                        UserId = userId.ToString(),
                        UserName = userName ?? "Unknown",
                        InvoiceId = invoice.Id
                    });

                // Example: 30 prepaid and 70 paid now give a sale row of 100 and a ManualOut of
                // -30, so the drawer rises by 70, the cash actually received.
                if (prepaid > 0)
                {
                    // La seña ya había ingresado a caja: se compensa para no contarla dos veces.
                    context.CashDrawerTransactions.Add(new CashDrawerTransaction
                    {
                        CashDrawerSessionId = drawerSession.Id,
                        Amount = -prepaid,
                        Type = CashDrawerTransactionType.ManualOut,
                        Reason = $"Seña ya ingresada aplicada a factura {invoice.InvoiceNumber} — orden #{order.OrderNumber}",
                        Date = DateTime.UtcNow,
                        UserId = userId.ToString(),
                        UserName = userName ?? "Unknown"
                    });
                }
            }

            // Setting InvoiceId also makes any later finish attempt fail the already-closed check.
            order.InvoiceId = invoice.Id;
            invoiceNumber = invoice.InvoiceNumber;

            // The false flag deducts stock, in contrast to the reversal call in the
            // close-without-sale branch.
            await UpdateStockAsync(context, order, userId, false);
        }

        // 3. Cerrar la orden y dejar historial del cambio de estado
        order.StatusId = status.Id;
        order.UpdatedAt = DateTime.UtcNow;
        order.ClosedAt = DateTime.UtcNow;

        // Blank parts are dropped, so the note is the invoice number, the request note, both
        // joined by " · ", or an empty string.
        var historyNote = string.Join(" · ", new[] { invoiceNumber, request.Note }.Where(s => !string.IsNullOrWhiteSpace(s)));
        AddStatusHistory(context, order, status, historyNote, userId, userName);

        await context.SaveChangesAsync();

        // 4. Conciliar la cuenta corriente del cliente con la factura nueva
        if (createInvoice && order.CustomerId is int customerId && context.Invoices.Local.Any(i => i.Id == order.InvoiceId))
        {
            // The Local check finds the invoice added in this context, so the ledger is settled
            // only after an invoice from this call, and its changes are saved before commit.
            await CustomerLedger.SettleAsync(context, customerId);
            await context.SaveChangesAsync();
        }

        // The audit entry is written after the commit, outside the transaction, so a failure while
        // logging leaves the order finished.
        await transaction.CommitAsync();

        await _audit.LogAsync(
            AuditActionType.EditOrder,
            "ServiceOrder",
            order.Id.ToString(),
            createInvoice
                ? $"Orden #{order.OrderNumber} finalizada con factura {invoiceNumber}"
                : $"Orden #{order.OrderNumber} finalizada sin generar factura"
        );

        // The order is reloaded through the same context after commit, and the null-forgiving
        // operator relies on the order having been found at the start.
        return (await LoadOrderAsync(context, o => o.Id == request.OrderId))!;
    }
}
