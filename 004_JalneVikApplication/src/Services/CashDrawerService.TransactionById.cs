/*
 * Resolves a single till transaction into a display-ready record by branching on a type string,
 * querying the matching table with the related rows it needs, and mapping the result onto one
 * shared details shape. Each call opens its own database context from the class's factory, reads
 * with eager loading, and builds all user-facing text through the class's string localizer. Every
 * branch returns null when the requested row does not exist, and an unrecognised type string also
 * yields null. So callers cannot tell "not found" apart from "unsupported type".
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Exceptions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class CashDrawerService : ICashDrawerService
    {
        /// <summary>
        /// The type string is compared exactly and case-sensitively against four literals, and the
        /// first match decides which table is searched. The id is only meaningful within that
        /// table, so the same number can point to different records under different types.
        /// </summary>
        public async Task<TransactionDetailsDto?> GetTransactionByIdAsync(int transactionId, string transactionType)
        {
            // A fresh context per call, disposed asynchronously when the method returns, keeps
            // this read independent of any other context's tracked state.
            await using var context = await dbContextFactory.CreateDbContextAsync();
            
            // Handle sale (invoice)
            if (transactionType == "Sale")
            {
                // Customer, line items with their products, and the cashier are loaded up front
                // because the mapping below reads all of them after the query has completed.
                var invoice = await context.Invoices
                    .Include(i => i.Customer)
                    .Include(i => i.Items)
                        .ThenInclude(ii => ii.Product)
                    .Include(i => i.User)
                    .FirstOrDefaultAsync(i => i.Id == transactionId);
                
                if (invoice == null) return null;
                
                // Builds a comma-separated item summary, for example two milks and one bread
                // become "Milk x2, Bread x1". A line whose product is missing uses the localized
                // unknown-product name instead.
                var itemsDesc = invoice.Items != null 
                    ? string.Join(", ", invoice.Items.Select(i => $"{i.Product?.Name ?? stringLocalizer.Get("Transaction.Desc.UnknownProduct")} x{i.Quantity}"))
                    : string.Empty;

                string discountsDesc = "";
                // Both kinds of discount are summed, so a manual discount of 5 plus a loyalty
                // discount of 3 gives 8, and nothing is added to the notes when the sum is zero or
                // negative.
                decimal totalDiscount = invoice.DiscountAmount + invoice.LoyaltyDiscount;
                if (totalDiscount > 0)
                {
                    // The loyalty title wins whenever any loyalty discount is present, even if a
                    // manual discount is also part of the total.
                    string discountTitle = invoice.LoyaltyDiscount > 0 ? stringLocalizer.Get("Transaction.Detail.Discount.Loyalty") : stringLocalizer.Get("Transaction.Detail.Discount");
                    string nominalLabel = stringLocalizer.Get("Transaction.Detail.Discount.Nominal");
                    
                    // The percentage is shown only for percentage-type discounts with a positive
                    // rate. Otherwise only the money amount appears.
                    if (invoice.DiscountType == DiscountType.Percentage && invoice.DiscountPercentage > 0)
                    {
                        // "0.##" trims trailing zeros, so 12.50 prints as 12.5. The C2 format uses
                        // the current culture's currency symbol, so 8 shows as something like
                        // $8.00. The leading " | " separates this text from the item list inside
                        // the notes template.
                        discountsDesc = $" | {discountTitle}: {invoice.DiscountPercentage:0.##}% ({totalDiscount:C2} {nominalLabel})";
                    }
                    else
                    {
                        discountsDesc = $" | {discountTitle}: {totalDiscount:C2} ({nominalLabel})";
                    }
                }

                // The Description template receives the payment type. The Notes template receives
                // the item summary as its first argument and the discount text as its second, and
                // the discount text may be empty. IconKey and TransactionType come from the same
                // localized key.
                return new TransactionDetailsDto
                {
                    Id = invoice.Id,
                    Type = "Sale",
                    Date = invoice.Date,
                    Amount = invoice.Total,
                    PartyName = invoice.Customer?.Name ?? stringLocalizer.Get("Transaction.Party.Final"),
                    PartyLabel = stringLocalizer.Get("Transaction.Detail.Customer"),
                    Reference = invoice.InvoiceNumber,
                    UserName = invoice.User?.FullName ?? "Unknown",
                    Description = string.Format(stringLocalizer.Get("Transaction.Desc.SaleRegistered"), invoice.PaymentType),
                    Notes = string.Format(stringLocalizer.Get("Transaction.Desc.SaleNotes"), itemsDesc, discountsDesc),
                    IconKey = stringLocalizer.Get("Transaction.Desc.SaleIcon"),
                    TransactionType = stringLocalizer.Get("Transaction.Desc.SaleIcon")
                };
            }
            
            // Handle supplier debt payment
            if (transactionType == "SupplierDebtPayment")
            {
                // Only the supplier and the recording user are loaded, because this record carries
                // no reference number to display.
                var supplierPayment = await context.SupplierPayments
                    .Include(sp => sp.Supplier)
                    .Include(sp => sp.User)
                    .FirstOrDefaultAsync(sp => sp.Id == transactionId);
                
                if (supplierPayment == null) return null;
                
                // Reference is left unset here, and TransactionType is the fixed literal rather
                // than a localized value.
                return new TransactionDetailsDto
                {
                    Id = supplierPayment.Id,
                    Type = "SupplierDebtPayment",
                    Date = supplierPayment.PaymentDate,
                    Amount = supplierPayment.Amount,
                    PartyName = supplierPayment.Supplier.Name,
                    PartyLabel = stringLocalizer.Get("Transaction.Detail.Supplier"),
                    UserName = supplierPayment.User?.FullName ?? stringLocalizer.Get("Common.Unknown"),
                    Description = stringLocalizer.Get("Transaction.Desc.SupplierPayment"),
                    IconKey = stringLocalizer.Get("Transaction.Desc.SupplierPaymentIcon"),
                    TransactionType = "SupplierDebtPayment"
                };
            }
            
            // Handle customer debt payment
            if (transactionType == "CustomerDebtPayment")
            {
                // The originating invoice is loaded so its number can serve as the reference for
                // the payment.
                var payment = await context.DebtPayments
                    .Include(dp => dp.Customer)
                    .Include(dp => dp.Invoice)
                    .Include(dp => dp.User)
                    .FirstOrDefaultAsync(dp => dp.Id == transactionId);
                
                if (payment == null) return null;
                
                return new TransactionDetailsDto
                {
                    Id = payment.Id,
                    Type = "CustomerDebtPayment",
                    Date = payment.PaymentDate,
                    Amount = payment.Amount,
                    Reference = payment.Invoice?.InvoiceNumber ?? stringLocalizer.Get("Transaction.Desc.UnknownSale"),
                    PartyName = payment.Customer?.Name ?? stringLocalizer.Get("Transaction.Party.Unknown"),
                    PartyLabel = stringLocalizer.Get("Transaction.Detail.Customer"),
                    UserName = payment.User?.FullName ?? stringLocalizer.Get("Common.Unknown"),
                    Description = stringLocalizer.Get("Report.Col.PMT"),
                    Notes = payment.Notes,
                    IconKey = stringLocalizer.Get("Transaction.Desc.DebtPayment"),
                    TransactionType = stringLocalizer.Get("Transaction.Desc.DebtPayment")
                };
            }
            
            // Handle cash drawer transactions
            if (transactionType == "CashDrawerTransaction")
            {
                // A drawer entry may link to a supplier payment, a purchase order, an invoice or a
                // debt payment. Each link is loaded together with its supplier or customer, along
                // with the session's user, so the party and reference can be taken from whichever
                // link is set.
                var transaction = await context.CashDrawerTransactions
                    .Include(cdt => cdt.CashDrawerSession)
                        .ThenInclude(s => s != null ? s.User : null)
                    .Include(cdt => cdt.SupplierPayment)
                        .ThenInclude(sp => sp != null ? sp.Supplier : null)
                    .Include(cdt => cdt.PurchaseOrder)
                        .ThenInclude(po => po != null ? po.Supplier : null)
                    .Include(cdt => cdt.Invoice)
                        .ThenInclude(i => i != null ? i.Customer : null)
                    .Include(cdt => cdt.DebtPayment)
                        .ThenInclude(dp => dp != null ? dp.Customer : null)
                    .FirstOrDefaultAsync(cdt => cdt.Id == transactionId);
                
                if (transaction == null) return null;
                
                // These defaults remain in place for any enum value the switch below does not
                // list.
                string icon = stringLocalizer.Get("Transaction.Desc.DebtPayment");
                string task = stringLocalizer.Get("Transaction.Desc.Unknown");
                
                // Maps the entry's type to an icon key and a description key. Sale and CashSale
                // share the same keys, and both InitialFloat and PurchaseReturnRefund use the
                // credit icon.
                switch (transaction.Type)
                {
                    case CashDrawerTransactionType.OpenBalance:
                        icon = stringLocalizer.Get("Transaction.Desc.Open");
                        task = stringLocalizer.Get("Transaction.Desc.CashOpen");
                        break;
                    case CashDrawerTransactionType.Sale:
                        icon = stringLocalizer.Get("Transaction.Desc.Sale");
                        task = string.Format(stringLocalizer.Get("Transaction.Desc.SaleRegistered"), transaction.Invoice?.PaymentType);
                        break;
                    case CashDrawerTransactionType.InitialFloat:
                        icon = stringLocalizer.Get("Transaction.Desc.Credit");
                        task = stringLocalizer.Get("Transaction.Desc.InitialFund");
                        break;
                    case CashDrawerTransactionType.Withdrawal:
                        icon = stringLocalizer.Get("Transaction.Desc.Debit");
                        task = stringLocalizer.Get("Transaction.Desc.Withdrawal");
                        break;
                    case CashDrawerTransactionType.SupplierPayment:
                        icon = stringLocalizer.Get("Transaction.Desc.SupplierPayment");
                        task = stringLocalizer.Get("Transaction.Desc.SupplierPayment");
                        break;
                    case CashDrawerTransactionType.PurchaseOrderPayment:
                        icon = stringLocalizer.Get("Transaction.Desc.Debit");
                        task = stringLocalizer.Get("Transaction.Desc.PurchasePayment");
                        break;
                    case CashDrawerTransactionType.PurchaseReturnRefund:
                        icon = stringLocalizer.Get("Transaction.Desc.Credit");
                        task = stringLocalizer.Get("Transaction.Desc.ReturnRefund");
                        break;
                    case CashDrawerTransactionType.CashSale:
                        icon = stringLocalizer.Get("Transaction.Desc.Sale");
                        task = string.Format(stringLocalizer.Get("Transaction.Desc.SaleRegistered"), transaction.Invoice?.PaymentType);
                        break;
                    case CashDrawerTransactionType.DebtPayment:
                        icon = stringLocalizer.Get("Transaction.Desc.Credit");
                        task = stringLocalizer.Get("Transaction.Desc.DebtPayment");
                        break;
                    case CashDrawerTransactionType.SupplierDebtPayment:
                        icon = stringLocalizer.Get("Transaction.Desc.Debit");
                        task = stringLocalizer.Get("Transaction.Desc.SupplierDebtPayment");
                        break;
                    case CashDrawerTransactionType.CreditNoteRefund:
                        icon = stringLocalizer.Get("Transaction.Desc.CreditNote");
                        task = stringLocalizer.Get("Transaction.Desc.CreditNoteRefund");
                        break;
                }
                
                // Without a more specific match, the party is shown as unknown under a "Reference"
                // label.
                string partyName = stringLocalizer.Get("Common.Unknown");
                string partyLabel = stringLocalizer.Get("Transaction.Detail.Reference");
                string? reason = transaction.Reason;
                
                // Only the Sale type resolves a customer here. A CashSale entry keeps the default
                // party and label even when an invoice is linked.
                if (transaction.Type == CashDrawerTransactionType.Sale && transaction.Invoice != null)
                {
                    partyName = transaction.Invoice.Customer?.Name ?? stringLocalizer.Get("Transaction.Party.Final");
                    partyLabel = stringLocalizer.Get("Transaction.Detail.Customer");
                }
                else if (transaction.Type == CashDrawerTransactionType.DebtPayment && transaction.DebtPayment?.Customer != null)
                {
                    partyName = transaction.DebtPayment.Customer.Name;
                    partyLabel = stringLocalizer.Get("Transaction.Detail.Customer");
                }
                else if (transaction.Type == CashDrawerTransactionType.SupplierPayment)
                {
                    // The supplier label is set even when no supplier payment or supplier is
                    // linked, so the name can stay unknown under a supplier label.
                    partyLabel = stringLocalizer.Get("Transaction.Detail.Supplier");
                    if (transaction.SupplierPayment?.Supplier != null)
                        partyName = transaction.SupplierPayment.Supplier.Name;
                }
                else if (transaction.Type == CashDrawerTransactionType.PurchaseOrderPayment)
                {
                     partyLabel = stringLocalizer.Get("Transaction.Detail.Supplier");
                     if (transaction.PurchaseOrder?.Supplier != null) partyName = transaction.PurchaseOrder.Supplier.Name;
                }
                else if (transaction.Type == CashDrawerTransactionType.SupplierDebtPayment)
                {
                     partyLabel = stringLocalizer.Get("Transaction.Detail.Supplier");
                     if (transaction.SupplierPayment?.Supplier != null) partyName = transaction.SupplierPayment.Supplier.Name;
                }

                // A purchase order number takes precedence over an invoice number. When neither is
                // linked, the reference is null.
                string? reference = transaction.PurchaseOrder?.OrderNumber ?? transaction.Invoice?.InvoiceNumber;
                
                // The sign of the amount is dropped, so a withdrawal stored as -50 displays as 50
                // and the direction is conveyed only by the icon and description. The user name
                // prefers the name stored on the entry, then the session user's full name, then
                // the localized unknown text. TransactionType is the raw enum name, not localized.
                return new TransactionDetailsDto
                {
                    Id = transaction.Id,
                    Type = "CashDrawerTransaction",
                    Date = transaction.Date,
                    Amount = Math.Abs(transaction.Amount), 
                    PartyName = partyName,
                    PartyLabel = partyLabel,
                    Reference = reference,
                    UserName = !string.IsNullOrEmpty(transaction.UserName) ? transaction.UserName : (transaction.CashDrawerSession?.User?.FullName ?? stringLocalizer.Get("Common.Unknown")),
                    Notes = reason,
                    Description = task,
                    IconKey = icon,
                    TransactionType = transaction.Type.ToString()
                };
            }
            
            // Reached only when the type string matches none of the four branches.
            return null;
        }
    }
}
