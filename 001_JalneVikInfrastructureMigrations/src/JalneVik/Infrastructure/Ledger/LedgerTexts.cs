using JalneVik.Core.Entities;

namespace JalneVik.Infrastructure.Ledger;

/// <summary>Texts of the ledger bridge's log line, opening lines and failures.</summary>
internal static class Strings
{
    public const string Ledger_BridgeSummary =
        "Ledger bridge: {Customers} customers, {InvoicesSettled} invoices settled, {OpeningLines} opening lines ({OpeningTotal}); "
        + "{Suppliers} suppliers, {OrdersSettled} orders settled, {SupplierOpeningLines} supplier opening lines";
    public const string Ledger_BridgeNoUserForCorrection = "Customer {0}: the opening difference needs a user, and there is none";
    public const string Ledger_BridgeOpeningReason = "Opening balance (ledger bridge)";
    public const string Ledger_BridgeDebtMismatch = "customer {0}: stored debt {1} but the ledger gives {2}";
    public const string Ledger_BridgeInvoiceGone = "A row the ledger bridge rewrites is gone";
}

/// <summary>PartyType values of LedgerBridgeEntry.</summary>
internal static class BridgeParties
{
    public const string Customer = "Customer";
}

/// <summary>Kind of the opening lines the supplier bridge writes (and deletes on a new run).</summary>
public static class LedgerOpeningKind
{
    public const string ForgivenCredit = DebtAdjustment.ManualKind;
}
