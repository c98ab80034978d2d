using System.Globalization;

namespace JalneVik.Application.Helpers;

/// <summary>
/// Profit arithmetic shared by the sale-return flows, computed in one place so
/// the different return paths cannot drift apart.
/// </summary>
public static class ReturnProfit
{
    /// <summary>Setting keys.</summary>
    public const string UpdateDateKey = "Reports_ReturnMarginUpdateDate";
    /// <summary>
    /// Refund 80 with cost 50 gives -30 when the goods return to stock, and -80 otherwise. An
    /// exchange with refund 80, old cost 50, new amount 120 and new cost 70 gives -30 + 50 = 20.
    /// </summary>
    public const string ModeKey = "Reports_ReturnMarginMode";

    /// <summary>Mode values.</summary>
    public const string AllPeriods = "All";
    /// <summary>
    /// MarginRuleFrom gives a start moment only in this mode, reading the stored date as UTC. An
    /// unreadable date yields null, the same as All.
    /// </summary>
    public const string FromUpdate = "FromUpdate";

    /// <summary>
    /// An invoice return's profit effect: the refund less the cost when the
    /// goods go back into stock, otherwise the whole refund.
    /// </summary>
    public static decimal OfInvoiceLine(decimal refund, decimal cost, bool backInStock)
        => Math.Round(backInStock ? -(refund - cost) : -refund, 2);

    /// <summary>
    /// An exchange's combined profit effect: the returned item's effect plus the
    /// new items' effect.
    /// </summary>
    public static decimal OfExchange(decimal refund, decimal oldCost, decimal newAmount, decimal newCost)
        => Math.Round(-(refund - oldCost) + (newAmount - newCost), 2);

    /// <summary>
    /// From which moment the rule applies, or <c>null</c> when the mode is not
    /// <see cref="FromUpdate"/> or the date cannot be read.
    /// </summary>
    public static DateTime? MarginRuleFrom(string? mode, string? updateDate)
        => mode == FromUpdate
           && DateTime.TryParse(updateDate, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var from)
            ? from
            : null;
}
