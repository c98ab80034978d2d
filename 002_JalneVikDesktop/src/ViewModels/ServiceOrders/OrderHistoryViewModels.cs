namespace JalneVik.Desktop.ViewModels.ServiceOrders;

/// <summary>
/// Client-side lifecycle history row. <see cref="When"/> is
/// already formatted for display.
/// </summary>
public sealed record OrderHistoryRow(
    string StatusName,
    string When,
    string User,
    string Note)
{
    /// <summary>
    /// Whitespace-only values count as absent.
    /// </summary>
    public bool HasNote => !string.IsNullOrWhiteSpace(Note);
    public bool HasUser => !string.IsNullOrWhiteSpace(User);

    /// <summary>"When · User", or "When" alone when unattributed.</summary>
    public string Who => HasUser ? $"{When} · {User}" : When;
}

/// <summary>
/// Client-side payment history row. <see cref="AmountDisplay"/> already carries the sign.
/// </summary>
public sealed record OrderPaymentRow(
    decimal Amount,
    bool IsRefund,
    string When,
    string User)
{
    /// <summary>
    /// The sign follows IsRefund, not Amount's own sign; Math.Abs stops a negative amount printing
    /// a second sign, so a refund of -5 shows − then 5 in the current culture's currency format.
    /// </summary>
    public string AmountDisplay => $"{(IsRefund ? "−" : "+")}{Math.Abs(Amount):C}";
    public bool HasUser => !string.IsNullOrWhiteSpace(User);
    public string Who => HasUser ? $"{When} · {User}" : When;
}

/// <summary>
/// A customer picker option: the display line plus the id the editor needs to
/// link the order. Phone is carried for the label.
/// </summary>
public sealed record OrderCustomerOption(int Id, string Name, string? Phone)
{
    public string Display => string.IsNullOrWhiteSpace(Phone) ? Name : $"{Name} · {Phone}";
}
