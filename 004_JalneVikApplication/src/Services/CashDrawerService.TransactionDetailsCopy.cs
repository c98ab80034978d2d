/*
 * Builds one detail record for a cash-drawer activity, picked by an id and a type string. The type
 * string decides which of four tables is queried: supplier payments, invoices, debt payments or
 * cash-drawer transactions. Each branch eagerly loads the related entities it needs and returns
 * null when no row matches. Otherwise it maps the row into a TransactionDetailsDto, taking every
 * user-facing label and description from the settings service by key. An unrecognised type string
 * also yields null.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class CashDrawerService : ICashDrawerService
{
    /// <summary>
    /// Each call creates and disposes its own context from this factory, so no context or tracked
    /// entity is shared between calls.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    /// <summary>
    /// Supplies display text by key; every label is looked up at call time rather than cached in
    /// this class.
    /// </summary>
    private readonly ISettingsService _settingsService;

    public CashDrawerService(IDbContextFactory<JalneVikDbContext> contextFactory, ISettingsService settingsService)
    {
        _contextFactory = contextFactory;
        _settingsService = settingsService;
    }

    /// <summary>
    /// The type is compared with the CashDrawerActivityTypes constants using ordinary string
    /// equality, which is case-sensitive. A null return means either an unmatched type or a missing
    /// row, and callers cannot tell which.
    /// </summary>
    public async Task<DTOs.TransactionDetailsDto?> GetTransactionDetailsAsync(string id, string type)
    {
        // Every branch maps and returns inside this scope, so all navigation data is read before
        // the context is disposed.
        using var context = await _contextFactory.CreateDbContextAsync();

        if (type == DTOs.CashDrawerActivityTypes.Supplier)
        {
            // Supplier and User are included so the mapping below can read their names without
            // further queries.
            var inv = await context.SupplierPayments
                .Include(x => x.Supplier)
                .Include(x => x.User)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (inv == null) return null;

            // Supplier payments get no Reference or Notes, and their label and description come
            // straight from settings.
            return new DTOs.TransactionDetailsDto
            {
                Id = inv.Id,
                Type = DTOs.CashDrawerActivityTypes.Supplier,
                Date = inv.PaymentDate,
                Amount = inv.Amount,
                PartyName = inv.Supplier.Name,
                PartyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.PaidTo),
                UserName = inv.User?.FullName ?? DTOs.CashDrawerDefaults.UnknownUserName,
                Description = _settingsService.Get(DTOs.CashDrawerLabelKeys.SupplierPayment),
                IconKey = DTOs.CashDrawerIconKeys.Supplier,
                TransactionType = DTOs.CashDrawerActivityTypes.Supplier
            };
        }
        else if (type == DTOs.CashDrawerActivityTypes.Sale)
        {
            // Items are loaded together with their Product so that item names can be listed; the
            // null-forgiving operator only affects the compiler's nullability check.
            var inv = await context.Invoices
                .Include(x => x.Customer)
                .Include(x => x.Items!).ThenInclude(x => x.Product)
                .Include(x => x.User)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (inv == null) return null;

            // For two items, "2 of Bread" and "1 with no product", this gives "2x Bread", the
            // separator, then "1x " plus the unknown-product name. A null Items collection gives
            // an empty string.
            var itemsStr = inv.Items != null
                ? string.Join(DTOs.CashDrawerDefaults.ItemSeparator, inv.Items.Select(i => $"{i.Quantity}x {i.Product?.Name ?? DTOs.CashDrawerDefaults.UnknownProductName}"))
                : string.Empty;

            // Stays as the empty default unless the combined discount below is positive.
            var notesStr = DTOs.CashDrawerDefaults.EmptyValue;
            // Both discounts are summed. For example, DiscountAmount 5 plus LoyaltyDiscount 0
            // gives 5, so a note is built.
            var discountTotal = inv.DiscountAmount + inv.LoyaltyDiscount;
            if (discountTotal > 0)
            {
                // The loyalty label wins whenever any loyalty discount is present, even if a
                // regular discount is also applied.
                var discountReason = inv.LoyaltyDiscount > 0
                    ? _settingsService.Get(DTOs.CashDrawerLabelKeys.LoyaltyDiscount)
                    : _settingsService.Get(DTOs.CashDrawerLabelKeys.SaleDiscount);

                var discountLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.Discount);
                
                // The percentage form is used only for percentage discounts with a positive rate;
                // every other case shows just the amount.
                if (inv.DiscountType == DiscountType.Percentage && inv.DiscountPercentage > 0)
                {
                    // "0.##" drops trailing zeros, so 12.50 prints as 12.5 and 10 as 10, while the
                    // total always shows two decimals. Both follow the current culture's decimal
                    // separator. Only this form appends the lowercase period.
                    notesStr = $"{DTOs.CashDrawerDefaults.NotesPrefix}{discountReason}{DTOs.CashDrawerDefaults.OpeningParenthesis}{inv.DiscountPercentage:0.##}{DTOs.CashDrawerDefaults.PercentageSymbol} = {discountTotal:0.00}{DTOs.CashDrawerDefaults.ClosingParenthesisSemicolon} {discountLabel}{DTOs.CashDrawerDefaults.PeriodLowercase}";
                }
                else
                {
                    // Amount-only form with the same prefix, reason and label, without the
                    // trailing period.
                    notesStr = $"{DTOs.CashDrawerDefaults.NotesPrefix}{discountReason}{DTOs.CashDrawerDefaults.OpeningParenthesis}{discountTotal:0.00}{DTOs.CashDrawerDefaults.ClosingParenthesisSemicolon} {discountLabel}";
                }
            }

            // Description fills SaleFormat's placeholder with the payment type, and Notes fills
            // NotesWithItems with the item list and then the discount note. Type echoes the Sale
            // constant while TransactionType is set to the Invoice constant, so these two fields
            // differ for sales.
            return new DTOs.TransactionDetailsDto
            {
                Id = inv.Id,
                Type = DTOs.CashDrawerActivityTypes.Sale,
                Date = inv.Date,
                Amount = inv.Total,
                PartyName = inv.Customer?.Name ?? _settingsService.Get(DTOs.CashDrawerLabelKeys.WalkInCustomer),
                PartyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.Customer),
                Reference = inv.InvoiceNumber,
                UserName = inv.User?.FullName ?? DTOs.CashDrawerDefaults.UnknownUserName,
                Description = string.Format(_settingsService.Get(DTOs.CashDrawerLabelKeys.SaleFormat), inv.PaymentType),
                Notes = string.Format(_settingsService.Get(DTOs.CashDrawerLabelKeys.NotesWithItems), itemsStr, notesStr),
                IconKey = DTOs.CashDrawerIconKeys.Sale,
                TransactionType = DTOs.CashDrawerActivityTypes.Invoice
            };
        }
        else if (type == DTOs.CashDrawerActivityTypes.DebtPayment)
        {
            // Customer, Invoice and User are included so the reference, party and user fallbacks
            // below can be resolved.
            var pay = await context.DebtPayments
                .Include(x => x.Customer)
                .Include(x => x.Invoice)
                .Include(x => x.User)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (pay == null) return null;

            // With no linked invoice, Reference becomes the Unknown label. With no customer,
            // PartyName is the CustomerDebtFormat text used as-is, without formatting. Notes may
            // be null.
            return new DTOs.TransactionDetailsDto
            {
                Id = pay.Id,
                Type = DTOs.CashDrawerActivityTypes.DebtPayment,
                Date = pay.PaymentDate,
                Amount = pay.Amount,
                Reference = pay.Invoice?.InvoiceNumber ?? _settingsService.Get(DTOs.CashDrawerLabelKeys.Unknown),
                PartyName = pay.Customer?.Name ?? _settingsService.Get(DTOs.CashDrawerLabelKeys.CustomerDebtFormat),
                PartyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.ReceivedFrom),
                UserName = pay.User?.FullName ?? DTOs.CashDrawerDefaults.UnknownUserName,
                Description = _settingsService.Get(DTOs.CashDrawerLabelKeys.DebtPaymentReceipt),
                Notes = pay.Notes,
                IconKey = DTOs.CashDrawerIconKeys.Debt,
                TransactionType = DTOs.CashDrawerActivityTypes.Debt
            };
        }
        else if (type == DTOs.CashDrawerActivityTypes.ManualTransaction)
        {
            // The conditional ThenInclude lambdas load each party through an optional link, so the
            // type-specific branches below can read names from whichever link is set.
            var trans = await context.CashDrawerTransactions
                .Include(x => x.CashDrawerSession).ThenInclude(x => x != null ? x.User : null)
                .Include(x => x.SupplierPayment).ThenInclude(x => x != null ? x.Supplier : null)
                .Include(x => x.PurchaseOrder).ThenInclude(x => x != null ? x.Supplier : null)
                .Include(x => x.Invoice).ThenInclude(x => x != null ? x.Customer : null)
                .Include(x => x.DebtPayment).ThenInclude(x => x != null ? x.Customer : null)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (trans == null) return null;

            // These defaults remain when trans.Type matches none of the switch cases.
            var iconKey = DTOs.CashDrawerIconKeys.Manual;
            var description = _settingsService.Get(DTOs.CashDrawerLabelKeys.Transaction);

            // Expense reuses the supplier icon and the SupplierPayment description, so it looks
            // like a supplier payment in the details view.
            switch (trans.Type)
            {
                case CashDrawerTransactionType.Capital:
                    iconKey = DTOs.CashDrawerIconKeys.Success;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.CapitalInjection);
                    break;
                case CashDrawerTransactionType.Expense:
                    iconKey = DTOs.CashDrawerIconKeys.Supplier;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.SupplierPayment);
                    break;
                case CashDrawerTransactionType.Payout:
                    iconKey = DTOs.CashDrawerIconKeys.WarningOrange;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.Withdrawal);
                    break;
                case CashDrawerTransactionType.Deposit:
                    iconKey = DTOs.CashDrawerIconKeys.Warning;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.Deposit);
                    break;
                case CashDrawerTransactionType.Damage:
                    iconKey = DTOs.CashDrawerIconKeys.Error;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.ItemDamaged);
                    break;
                case CashDrawerTransactionType.TransferToCounter:
                    iconKey = DTOs.CashDrawerIconKeys.Primary;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.TransferToCounter);
                    break;
                case CashDrawerTransactionType.TransferToDrawer:
                    iconKey = DTOs.CashDrawerIconKeys.Primary;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.TransferToDrawer);
                    break;
                case CashDrawerTransactionType.DebtPaymentGiven:
                    iconKey = DTOs.CashDrawerIconKeys.Success;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.DebtPaymentGivenDesc);
                    break;
                case CashDrawerTransactionType.PurchaseOrder:
                    iconKey = DTOs.CashDrawerIconKeys.Error;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.RecordExpense);
                    break;
                case CashDrawerTransactionType.WalkInSale:
                    iconKey = DTOs.CashDrawerIconKeys.Sale;
                    description = _settingsService.Get(DTOs.CashDrawerLabelKeys.WalkInSaleDesc);
                    break;
            }

            // The party starts as the house/system pair and is replaced only by the matching type
            // branch below.
            var partyName = _settingsService.Get(DTOs.CashDrawerLabelKeys.House);
            var partyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.System);
            // A purchase order number takes precedence over an invoice number; the reference is
            // null when neither is linked.
            var reference = trans.PurchaseOrder?.OrderNumber ?? trans.Invoice?.InvoiceNumber;
            string? notes = trans.Reason;

            // Only the first matching branch runs. A walk-in sale without an invoice keeps the
            // house defaults. Expense and PurchaseOrder switch the label to PaidTo even when no
            // supplier is loaded, which leaves the house name beside it.
            if (trans.Type == CashDrawerTransactionType.WalkInSale && trans.Invoice != null)
            {
                partyName = trans.Invoice.Customer?.Name ?? _settingsService.Get(DTOs.CashDrawerLabelKeys.WalkInCustomer);
                partyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.Customer);
            }
            else if (trans.Type == CashDrawerTransactionType.DebtPaymentGiven && trans.DebtPayment?.Customer != null)
            {
                partyName = trans.DebtPayment.Customer.Name;
                partyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.ReceivedFrom);
            }
            else if (trans.Type == CashDrawerTransactionType.Expense)
            {
                partyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.PaidTo);
                if (trans.SupplierPayment?.Supplier != null) partyName = trans.SupplierPayment.Supplier.Name;
            }
            else if (trans.Type == CashDrawerTransactionType.PurchaseOrder)
            {
                partyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.PaidTo);
                if (trans.PurchaseOrder?.Supplier != null) partyName = trans.PurchaseOrder.Supplier.Name;
            }
            else if (trans.Type == CashDrawerTransactionType.Damage)
            {
                partyLabel = _settingsService.Get(DTOs.CashDrawerLabelKeys.ReceivedFrom);
                if (trans.DebtPayment?.Customer != null) partyName = trans.DebtPayment.Customer.Name;
            }

            // Amount is made absolute, so a stored -50 shows as 50 and the direction is carried by
            // the icon and description. UserName prefers the transaction's own name, then the
            // session user's full name, then the unknown default, treating empty strings as
            // missing. TransactionType is the enum member name.
            return new DTOs.TransactionDetailsDto
            {
                Id = trans.Id,
                Type = DTOs.CashDrawerActivityTypes.ManualTransaction,
                Date = trans.Date,
                Amount = Math.Abs(trans.Amount),
                PartyName = partyName,
                PartyLabel = partyLabel,
                Reference = reference,
                UserName = !string.IsNullOrEmpty(trans.UserName) ? trans.UserName : (!string.IsNullOrEmpty(trans.CashDrawerSession?.User?.FullName) ? trans.CashDrawerSession.User.FullName : DTOs.CashDrawerDefaults.UnknownUserName),
                Notes = notes,
                Description = description,
                IconKey = iconKey,
                TransactionType = trans.Type.ToString()
            };
        }

        // Reached only when the type matches none of the four constants.
        return null;
    }
}
