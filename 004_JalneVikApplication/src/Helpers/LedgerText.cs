using Ar = JalneVik.Core.Resources.ArabicText;

namespace JalneVik.Application.Helpers;

/// <summary>
/// The status and kind texts the customer/supplier ledger saves, and how to
/// turn those saved texts back into display keys.
/// </summary>
public static class LedgerText
{
    public const string Unpaid = "Unpaid";
    public const string PartiallyPaid = "PartiallyPaid";
    public const string Paid = "Paid";

    /// <summary>
    /// Both amounts are rounded to cents first, so due 100 with paid 99.996 counts as Paid.
    /// Overpayment is also Paid, and zero due with zero paid is Paid.
    /// </summary>
    public static string Status(decimal due, decimal paid)
    {
        due = Math.Round(due, 2);
        paid = Math.Round(paid, 2);

        if (paid >= due) return Paid;
        // A zero or negative paid amount gives Unpaid.
        return paid <= 0 ? Unpaid : PartiallyPaid;
    }

    /// <summary>The status key the view asks for, or an empty text for an unknown status.</summary>
    public static string Key(string status) => status switch
    {
        Unpaid => Ar.Status_Unpaid,
        PartiallyPaid => Ar.Status_PartiallyPaid,
        Paid => Ar.Status_Paid,
        _ => string.Empty
    };

    /// <summary>The key of the line a return on an on-account invoice adds to the ledger.</summary>
    public static string ReturnLineKey(decimal returnedAmount) => Ar.Kind_SaleReturn;

    /// <summary>
    /// Null marks a kind with no translation, and LineText then returns the saved reason unchanged.
    /// </summary>
    public static string? KindKey(string kind) => kind switch
    {
        Ar.AccountClosed => Ar.AccountClosed_Title,
        Ar.SaleReturn => Ar.Kind_SaleReturn,
        Ar.PurchaseReturn => Ar.Kind_PurchaseReturn,
        _ => null
    };

    /// <summary>
    /// Translates one saved detail line, keeping whatever the line adds from
    /// its cash-drawer part onwards.
    /// </summary>
    public static string LineText(string kind, string reason, Func<string, string> text)
    {
        var key = KindKey(kind);
        if (key is null) return reason;

        // The search is ordinal. Everything from the cash-drawer text onwards is kept as saved;
        // without that text, only the translated title is returned.
        var at = reason.IndexOf(Ar.CashDrawer, StringComparison.Ordinal);
        return text(key) + (at >= 0 ? reason[at..] : string.Empty);
    }
}
