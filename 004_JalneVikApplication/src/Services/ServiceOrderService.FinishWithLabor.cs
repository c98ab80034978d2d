/*
 * Closes a service order inside one database transaction. It loads the order with its items,
 * applies the requested status, coverage and optional quote clamp, and copies the financial fields
 * onto the order. Any amount above the billable items becomes a labor line, and every line is then
 * recosted from product costs while tracked stock is deducted. When money is received it writes an
 * invoice and a cash drawer movement. It then marks the order delivered, charges any remaining
 * balance to the customer ledger, applies inventory accounting, and for PAID non-deposit payments
 * records a ledger payment plus a debt payment row; any exception rolls all of these writes back
 * together.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Infrastructure.Services;

namespace JalneVik.Application.Services
{
    public partial class ServiceOrderService : IServiceOrderService
    {
        /// <summary>
        /// Finds the product whose Reference is "SRVC-LABOR", or creates and saves one. It is
        /// called from FinishOrderAsync with that method's context, so the insert runs inside its
        /// open transaction and is undone if the finish fails.
        /// </summary>
        private async Task<Product> GetOrCreateServiceLaborProductAsync(JalneVikDbContext context)
        {
            var product = await context.Products
                .FirstOrDefaultAsync(p => p.Reference == "SRVC-LABOR");

            if (product != null) return product;

            // TrackStock is false, so the stock loop in FinishOrderAsync never deducts units for
            // lines that use this product.
            product = new Product
            {
                Name = "Labor / Service Fee",
                BaseUnitName = "Service",
                Reference = "SRVC-LABOR",
                IsActive = false,
                IsRetailActive = false,
                IsWholesaleActive = false,
                TrackStock = false,
                CreatedAt = DateTime.UtcNow
            };

            context.Products.Add(product);
            // Saving here gives the new product its key before an order item references it through
            // ProductId.
            await context.SaveChangesAsync();
            return product;
        }

        /// <summary>
        /// Returns the order after commit. Throws InvalidOperationException when no order has the
        /// requested Id. When clamping applies, it rewrites request.FinalCost and request.Notes in
        /// place, so the caller sees the adjusted values.
        /// </summary>
        public async Task<ServiceOrder> FinishOrderAsync(FinishOrderRequest request)
        {
            await using var context = _contextFactory();

            // Every SaveChangesAsync below, including those inside helpers given this context,
            // belongs to this transaction, so nothing persists until the commit at the end.
            await using var transaction = await context.Database.BeginTransactionAsync();

            try
            {
                // Items are loaded with their Product because later steps read
                // i.Product.ProductType and sum item totals.
                var order = await context.ServiceOrders
                    .Include(so => so.ServiceOrderItems)
                    .ThenInclude(i => i.Product)
                    .Include(so => so.AssignedTechnician)
                    .FirstOrDefaultAsync(o => o.Id == request.ServiceOrderId);

                if (order == null)
                {
                    throw new InvalidOperationException("Service order not found.");
                }

                if (request.StatusId.HasValue)
                {
                    // A status Id that matches nothing is ignored. Any status set here is replaced
                    // by the delivered status before the first save of the order.
                    var status = await context.ServiceOrderStatuses.FindAsync(request.StatusId.Value);

                    if (status != null)
                    {
                        order.CurrentStatus = status;
                    }
                }

                // Blank or null coverage leaves the stored value unchanged. Otherwise the value is
                // trimmed and upper-cased, so " garantía " becomes "GARANTÍA" and is stored as
                // WARRANTY. The four canonical codes are kept as they are, and any unrecognised
                // text becomes PAID.
                if (!string.IsNullOrWhiteSpace(request.CoverageType))
                {
                    var normalizedCoverageType = request.CoverageType
                        .Trim()
                        .ToUpperInvariant();

                    if (normalizedCoverageType == "PAID" ||
                        normalizedCoverageType == "WARRANTY" ||
                        normalizedCoverageType == "INSURANCE" ||
                        normalizedCoverageType == "INTERNAL")
                    {
                        order.CoverageType = normalizedCoverageType;
                    }
                    else if (normalizedCoverageType == "GUARANTÍA" ||
                             normalizedCoverageType == "GARANTIA" ||
                             normalizedCoverageType == "GARANTÍA")
                    {
                        order.CoverageType = "WARRANTY";
                    }
                    else if (normalizedCoverageType == "SEGURO")
                    {
                        order.CoverageType = "INSURANCE";
                    }
                    else
                    {
                        order.CoverageType = "PAID";
                    }
                }

                // The quote is the sum of TotalLine over items not flagged as warranty, insurance
                // or internal, floored at zero. Example: lines of 300 and 150 plus an 80 warranty
                // line give 450, so a FinalCost of 500 is lowered to 450 and a note recording the
                // adjustment is added.
                if (request.ClampCostByQuote)
                {
                    var quotedTotal = order.ServiceOrderItems
                        .Where(i => !i.IsWarrantyItem && !i.IsInsuranceItem && !i.IsInternalItem)
                        .Sum(i => i.TotalLine);

                    if (quotedTotal < 0)
                    {
                        quotedTotal = 0;
                    }

                    if (request.FinalCost > quotedTotal)
                    {
                        request.FinalCost = quotedTotal;

                        // The adjustment text is appended after a separator when notes already
                        // exist; otherwise it becomes the whole note.
                        if (!string.IsNullOrWhiteSpace(request.Notes))
                        {
                            request.Notes += $" | Ajuste por guarda técnica: costo final igualado al cotizado (C$ {quotedTotal:N2}).";
                        }
                        else
                        {
                            request.Notes = $"Ajuste por guarda técnica: costo final igualado al cotizado (C$ {quotedTotal:N2}).";
                        }
                    }
                }

                // These assignments run after clamping, so the order stores the possibly lowered
                // FinalCost and the amended notes.
                order.DepositAmount = request.DepositAmount;
                order.DepositPaymentMethodId = request.DepositPaymentMethodId;
                order.ReceivedAmount = request.ReceivedAmount;
                order.FinalCost = request.FinalCost;
                order.Notes = request.Notes;

                order.FinishedDate = DateTime.UtcNow;

                // This snapshot of billable totals is taken before the labor line is added and
                // before lines are recosted below. It later caps the balance and the applied
                // payment, and it fills the internal debt cost fields.
                decimal quotedTotalAfterClamp =
                    order.ServiceOrderItems
                        .Where(i => !i.IsWarrantyItem && !i.IsInsuranceItem && !i.IsInternalItem)
                        .Sum(i => i.TotalLine);

                // Without clamping, any FinalCost above the billable items becomes a labor line.
                // Example: billable items of 400 and a FinalCost of 550 add one line with
                // TotalLine 150. A difference of zero or less adds nothing.
                if (!request.ClampCostByQuote)
                {
                    var paidTotal = order.ServiceOrderItems
                        .Where(i => !i.IsWarrantyItem && !i.IsInsuranceItem && !i.IsInternalItem)
                        .Sum(i => i.TotalLine);

                    var extraAmount = request.FinalCost - paidTotal;

                    if (extraAmount > 0m)
                    {
                        var laborProduct = await GetOrCreateServiceLaborProductAsync(context);

                        // The line number continues from the current item count.
                        order.ServiceOrderItems.Add(new ServiceOrderItem
                        {
                            ProductId = laborProduct.Id,
                            Product = laborProduct,
                            LineNumber = order.ServiceOrderItems.Count + 1,
                            Quantity = 1m,
                            CostPrice = 0m,
                            TotalLine = extraAmount,
                            IsWarrantyItem = false,
                            IsInsuranceItem = false,
                            IsInternalItem = false
                        });
                    }
                }

                Invoice? invoice = null;
                CashDrawerSession? session = null;

                // Each line is recosted. A tracked product loses item.Quantity units of stock, and
                // the unit cost falls back from last purchase cost to average cost to final cost
                // whenever the previous value is zero. TotalLine becomes unit cost times quantity,
                // with a non-positive quantity counted as 1. Example: quantity 2, last purchase
                // cost 0 and average cost 35 give CostPrice 35 and TotalLine 70. A line whose
                // product is not found gets zero cost and total.
                if (order.ServiceOrderItems != null)
                {
                    decimal totalCost = 0;
                    decimal totalSalePrice = 0;

                    foreach (var item in order.ServiceOrderItems)
                    {
                        var product = await context.Products.FindAsync(item.ProductId);

                        if (product != null)
                        {
                            if (product.TrackStock)
                            {
                                // Stock is reduced by the raw Quantity, not by the floored qty
                                // used for the line total.
                                product.StockInUnits -= item.Quantity;
                                product.LastStockMovementDate = DateTime.UtcNow;
                            }

                            var qty = item.Quantity;
                            if (qty <= 0)
                            {
                                qty = 1;
                            }

                            var unitCost = product.LastPurchaseCostPerUnitNet;

                            if (unitCost == 0m)
                            {
                                unitCost = product.AverageCostPerUnitNet;
                            }

                            if (unitCost == 0m)
                            {
                                unitCost = product.FinalCostPerUnitNet;
                            }

                            item.CostPrice = unitCost;
                            item.TotalLine = unitCost * qty;
                        }
                        else
                        {
                            item.CostPrice = 0m;
                            item.TotalLine = 0m;
                        }

                        // Only billable lines count toward the order's cost.
                        if (!item.IsWarrantyItem && !item.IsInsuranceItem && !item.IsInternalItem)
                        {
                            totalCost += item.TotalLine;
                            totalSalePrice += item.TotalLine;
                        }
                    }

                    // The cost is rounded to two decimals, and tax is always set to zero for the
                    // order.
                    order.CostBeforeTax = Math.Round(totalCost, 2);
                    order.TaxAmount = 0m;
                    // The account is resolved from the product types of the items present at this
                    // point. Every item needs its Product loaded, which is why the labor line
                    // above sets the navigation as well as the Id.
                    order.InventoryAccountId = await InventoryAccountResolver.ResolveCodeAsync(context, order.ServiceOrderItems.Select(i => i.Product.ProductType));

                    // For PAID orders, the first product whose name contains each keyword is
                    // looked up. If the order has no line for it, or no product matches, a service
                    // or part product is resolved from a probe Product that carries only the type,
                    // and a zero-valued line is added. These lines come after the cost loop, so
                    // they do not change CostBeforeTax.
                    if (order.CoverageType == "PAID")
                    {
                        const string laborKeyword = "Mano de Obra";
                        const string partsKeyword = "Repuestos";

                        var existingLabor = await context.Products
                            .FirstOrDefaultAsync(p => p.Name.Contains(laborKeyword));

                        var existingParts = await context.Products
                            .FirstOrDefaultAsync(p => p.Name.Contains(partsKeyword));

                        var hasLabor =
                            existingLabor != null &&
                            order.ServiceOrderItems.Any(li => li.ProductId == existingLabor.Id);

                        var hasParts =
                            existingParts != null &&
                            order.ServiceOrderItems.Any(li => li.ProductId == existingParts.Id);

                        if (!hasLabor)
                        {
                            var mo = await ServiceItemResolver.ResolveAsync(
                                context,
                                new Product { ProductType = ProductType.Service });

                            if (mo != null)
                            {
                                order.ServiceOrderItems.Add(new ServiceOrderItem
                                {
                                    ProductId = mo.Id,
                                    Product = mo,

                                    LineNumber = order.ServiceOrderItems.Count + 1,

                                    Quantity = 1m,

                                    CostPrice = 0m,

                                    TotalLine = 0m,

                                    IsWarrantyItem = false,
                                    IsInsuranceItem = false,
                                    IsInternalItem = false
                                });
                            }
                        }

                        if (!hasParts)
                        {
                            var rp = await ServiceItemResolver.ResolveAsync(
                                context,
                                new Product { ProductType = ProductType.Part });

                            if (rp != null)
                            {
                                order.ServiceOrderItems.Add(new ServiceOrderItem
                                {
                                    ProductId = rp.Id,
                                    Product = rp,

                                    LineNumber = order.ServiceOrderItems.Count + 1,

                                    Quantity = 1m,

                                    CostPrice = 0m,

                                    TotalLine = 0m,

                                    IsWarrantyItem = false,
                                    IsInsuranceItem = false,
                                    IsInternalItem = false
                                });
                            }
                        }
                    }
                }

                // An invoice, cash movement and later ledger payment are only produced when some
                // amount was actually received.
                if (request.ReceivedAmount > 0)
                {
                    string normalized = string.Empty;

                    // Full payments and deposits keep the method string as given; other payment
                    // types go through NormalizePaymentMethod. A layaway that ends up blank
                    // defaults to CASH.
                    if (request.PaymentType == ServicePaymentType.FullPayment ||
                        request.PaymentType == ServicePaymentType.Deposit)
                    {
                        normalized = request.PaymentMethod;
                    }
                    else
                    {
                        normalized = NormalizePaymentMethod(request.PaymentMethod);
                    }

                    if (request.PaymentType == ServicePaymentType.Layaway &&
                        string.IsNullOrWhiteSpace(normalized))
                    {
                        normalized = "CASH";
                    }

                    // The open session of cash drawer 1 is used; it may be null, in which case the
                    // invoice is saved without a session.
                    session = await context.CashDrawerSessions
                        .FirstOrDefaultAsync(s => s.IsOpen && s.CashDrawerId == 1);

                    // The match is exact and case-sensitive, so any method not already in one of
                    // these four forms maps to Other.
                    var fiscalType = normalized switch
                    {
                        "CASH" => FiscalPaymentType.Cash,
                        "CARD" => FiscalPaymentType.Card,
                        "TRANSFER" => FiscalPaymentType.Transfer,
                        "CHECK" => FiscalPaymentType.Check,
                        _ => FiscalPaymentType.Other
                    };

                    var labelText = request.PaymentType switch
                    {
                        ServicePaymentType.FullPayment => $"Cobro Servicio #{order.TicketNumber}",
                        ServicePaymentType.Deposit => $"Anticipo Servicio #{order.TicketNumber}",
                        ServicePaymentType.Layaway => $"Abono de Servicio #{order.TicketNumber}",
                        _ => $"Pago {order.TicketNumber}"
                    };

                    // The invoice records the received amount as its price and the order's
                    // CostBeforeTax as its cost. It is marked paid only for a full payment, and
                    // its number is built from the ticket number.
                    invoice = new Invoice
                    {
                        InvoiceNumber = $"SRV-{order.TicketNumber}-SRV",
                        InvoiceDate = TimeService.NowNicaragua(),
                        CustomerId = order.CustomerId,
                        SuggestedPrice = request.ReceivedAmount,
                        PriceAtSale = request.ReceivedAmount,
                        TaxAmountAtSale = 0m,
                        CostAtSale = order.CostBeforeTax,
                        IsPaid = request.PaymentType == ServicePaymentType.FullPayment,
                        PaymentMethod = normalized,
                        FiscalPaymentType = fiscalType,
                        TaxType = FiscalTaxType.Excluded,
                        CostBasisType = FiscalCostBasisType.Average,
                        FiscalLabel = labelText,
                        FiscalBranch = "SRV",
                        FiscalTerminal = "DESK",
                        CashDrawerSessionId = session?.Id,
                        ServiceOrderId = order.Id
                    };

                    // A transaction date that was not set falls back to the invoice date.
                    if (invoice.TransactionDate == default)
                    {
                        invoice.TransactionDate = invoice.InvoiceDate;
                    }

                    context.Invoices.Add(invoice);
                    // Saving assigns the invoice Id, which the cash movement and the ledger calls
                    // below use as their reference.
                    await context.SaveChangesAsync();

                    if (invoice != null)
                    {
                        var cash = new CashService(context);
                        var userId = Config.Load().UserId;

                        // If drawer 1 had no open session, the cash service's open session is
                        // tried instead. Its Id is later used by the ledger payment and the debt
                        // payment, while the invoice keeps the value found earlier.
                        session ??= await cash.GetOpenSession();

                        // Each payment type writes a movement of the matching kind, using the
                        // invoice's method and amount. Any other type writes no movement.
                        switch (request.PaymentType)
                        {
                            case ServicePaymentType.FullPayment:
                                {
                                    await cash.Movement(
                                        CashMovementType.Sale,
                                        $"Servicio completado #{order.TicketNumber}",
                                        userId,
                                        referenceId: invoice.Id.ToString(),
                                        paymentMethod: invoice.PaymentMethod,
                                        amount: invoice.PriceAtSale);
                                    break;
                                }

                            case ServicePaymentType.Deposit:
                                {
                                    await cash.Movement(
                                        CashMovementType.ServiceDeposit,
                                        $"Anticipo en servicio #{order.TicketNumber}",
                                        userId,
                                        referenceId: invoice.Id.ToString(),
                                        paymentMethod: invoice.PaymentMethod,
                                        amount: invoice.PriceAtSale);
                                    break;
                                }

                            case ServicePaymentType.Layaway:
                                {
                                    await cash.Movement(
                                        CashMovementType.ServiceLayawayPayment,
                                        $"Abono aplicado a servicio #{order.TicketNumber}",
                                        userId,
                                        referenceId: invoice.Id.ToString(),
                                        paymentMethod: invoice.PaymentMethod,
                                        amount: invoice.PriceAtSale);
                                    break;
                                }
                        }
                    }
                }

                // The delivered status must exist: FirstAsync throws otherwise, and the catch
                // rolls everything back.
                order.CurrentStatus = await context.ServiceOrderStatuses
                    .FirstAsync(s => s.Code == ServiceOrderStatus.DELIVERED);

                // The balance is FinalCost minus the amount received, capped at the billable
                // snapshot. A PAID payment other than a deposit is not subtracted here, because
                // it is applied to the ledger further down. Coverages other than PAID and INTERNAL
                // take the snapshot itself, and a negative balance becomes 0. Example: with a
                // snapshot of 400, FinalCost 550 and a 200 deposit give 350, while a 600 deposit
                // gives 0. Math.Clamp cannot throw here because its minimum is decimal.MinValue.
                decimal remaining = request.FinalCost -
                    (order.CoverageType == "PAID" && request.PaymentType != ServicePaymentType.Deposit
                        ? 0m
                        : request.ReceivedAmount);

                remaining = Math.Clamp(
                    remaining,
                    decimal.MinValue,
                    quotedTotalAfterClamp);

                // A null coverage takes the else branch and is floored at zero. WARRANTY and
                // INSURANCE take the snapshot, but only PAID and INTERNAL register a charge below.
                if (order.CoverageType != null &&
                    order.CoverageType != "PAID" &&
                    order.CoverageType != "INTERNAL")
                {
                    remaining = quotedTotalAfterClamp;
                }
                else
                {
                    remaining = remaining < 0m ? 0m : remaining;
                }

                // The PAID balance is charged with the requested due date, or else now plus the
                // customer's credit days, using 30 when no value is found. The charge is linked to
                // the invoice Id, which is null when nothing was received.
                if (remaining > 0 && order.CoverageType == "PAID")
                {
                    var customer = await context.Customers
                        .FirstOrDefaultAsync(c => c.Id == order.CustomerId);

                    var ledger = new JalneVik.Infrastructure.Ledger.CustomerLedger(context);

                    await ledger.RegisterChargeAsync(
                        order.CustomerId,
                        remaining,
                        request.DueDateUtc ?? DateTime.UtcNow.AddDays(customer?.CreditDays ?? 30),
                        $"Saldo servicio orden #{order.TicketNumber}",
                        invoice?.Id,
                        "ServiceOrder");
                }
                else if (remaining > 0 && order.CoverageType == "INTERNAL")
                {
                    // An internal order's balance is charged with a 90-day due date, and the debt
                    // details are stamped on the order. Its cost fields take the billable snapshot
                    // and its tax is zero.
                    var ledger = new JalneVik.Infrastructure.Ledger.CustomerLedger(context);

                    await ledger.RegisterChargeAsync(
                        order.CustomerId,
                        remaining,
                        DateTime.UtcNow.AddDays(90),
                        $"Servicio interno orden #{order.TicketNumber}",
                        invoice?.Id,
                        "ServiceOrder");

                    order.IsInternalDebtPending = true;
                    order.InternalDebtAmount = remaining;
                    order.InternalDebtTotalCost = quotedTotalAfterClamp;
                    order.InternalDebtCostBeforeTax = quotedTotalAfterClamp;
                    order.InternalDebtTaxAmount = 0;
                    order.InternalDebtWasTaxable = order.WasTaxable;
                    order.InternalDebtRegisteredAt = DateTime.UtcNow;
                    order.InternalDebtRegisteredBy = Config.Load().UserId.ToString();
                }

                // The text status is set alongside the status entity assigned above.
                order.Status = "delivered";

                // The order is saved before inventory accounting runs on the same context, and
                // saved again after it.
                await context.SaveChangesAsync();

                await InventoryAccountingService.ApplyServiceOrderInventoryAsync(
                    context,
                    order);

                await context.SaveChangesAsync();

                // For a PAID order, a non-deposit payment is applied against the customer's
                // pending ledger charges, capped at the billable snapshot. Example: 500 received
                // against a snapshot of 400 applies 400. If the customer row is missing, the step
                // is skipped.
                if (request.ReceivedAmount > 0 &&
                    request.PaymentType != ServicePaymentType.Deposit &&
                    order.CoverageType == "PAID")
                {
                    var customer = await context.Customers
                        .FirstOrDefaultAsync(c => c.Id == order.CustomerId);

                    if (customer != null)
                    {
                        var ledger = new JalneVik.Infrastructure.Ledger.CustomerLedger(context);

                        var amountToApply = Math.Min(
                            request.ReceivedAmount,
                            quotedTotalAfterClamp);

                        var payment = await ledger.RegisterPaymentAsync(
                            new RegisterCustomerPaymentDto
                            {
                                CustomerId = customer.Id,
                                Amount = amountToApply,
                                Method = request.PaymentMethod,
                                CashDrawerSessionId = session?.Id,
                                CashDrawerId = 1,
                                RegisteredBy = Config.Load().UserId,
                                ApplyToPending = true,
                                RequirePositiveBalance = false,
                                Notes = $"Pago aplicado por servicio orden #{order.TicketNumber}"
                            });

                        await context.SaveChangesAsync();

                        // The paid amount is read back from the ledger for receivables with source
                        // "ServiceOrder" and this invoice, after the payment has been saved.
                        order.PaidAmount =
                            await ledger.GetReceivablePaidAmountForSourceAsync(
                                order.CustomerId,
                                "ServiceOrder",
                                invoice?.Id);

                        await context.SaveChangesAsync();

                        // A DebtPayment row mirrors the ledger payment, with DebtId 0, the ledger
                        // entry Id, the receipt number and the resulting balance. Methods other
                        // than CASH, CARD and TRANSFER are stored as OTRO, and the exchange rate
                        // is fixed at 1.
                        var legacyPayment = new DebtPayment
                        {
                            DebtId = 0,
                            CustomerId = customer.Id,
                            CustomerLedgerEntryId = payment.LedgerEntryId,
                            CollectionReceiptFolio = payment.ReceiptNumber,
                            Amount = amountToApply,
                            PaymentDate = DateTime.UtcNow,
                            Balance = payment.Balance,
                            Metodo = request.PaymentMethod == "CASH" ? "EFECTIVO" :
                                           request.PaymentMethod == "CARD" ? "TARJETA" :
                                           request.PaymentMethod == "TRANSFER" ? "TRANSFERENCIA" : "OTRO",
                            Notes = "Pago registrado al momento de entregar la orden",
                            RegisteredBy = Config.Load().UserId,
                            CashDrawerSessionId = session?.Id,
                            CurrencyCodeAtPayment = "NIO",
                            ExchangeRateUsdNioAtPayment = 1m,
                            ExchangeRateDateAtPayment = TimeService.TodayNicaragua()
                        };

                        context.DebtPayments.Add(legacyPayment);
                        await context.SaveChangesAsync();
                    }
                }

                // The commit happens only after every save has succeeded.
                await transaction.CommitAsync();

                return order;
            }
            catch
            {
                // Rolling back discards every write made here, including a newly created labor
                // product and any invoice. The bare throw keeps the original exception and its
                // stack trace.
                await transaction.RollbackAsync();
                throw;
            }
        }
    }
}
