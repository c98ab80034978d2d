using JalneVik.Core.Entities;

namespace JalneVik.Application.Helpers;

/// <summary>Text keys of the invoice lines in a customer's debt history, and the adjustment kinds they name.</summary>
public static partial class InvoiceHistoryNumber
{
    public const string CreditInvoiceKey = "debt.creditInvoice";
    public const string CashInvoiceKey = "debt.cashInvoice";
    public const string PayoutKind = DebtAdjustmentKind.CreditPaidOut;
    public const string OpeningKind = DebtAdjustmentKind.Opening;
}

/// <summary>Text keys of the payment methods in the debt history.</summary>
public static partial class PaymentMethodNumber
{
    public const string CashKey = "payment.cash";
    public const string BankTransferKey = "payment.bankTransfer";
}

/// <summary>Text keys of the payment and manual-debt lines in the debt history.</summary>
public static partial class TransactionText
{
    public const string DebtPaymentKey = "debt.payment";
    public const string ManualDebtKey = "debt.manualDebt";
}

/// <summary>Text keys of the opening lines of an account, and the kind of an opening credit.</summary>
public static partial class AccountOpeningNumber
{
    public const string DebtKey = "account.openingDebt";
    public const string PrepaidKey = "account.openingPrepaid";
    public const string PrepaidKind = "Prepaid";
}
