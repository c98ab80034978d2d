namespace JalneVik.Desktop.Services;

/// <summary>
/// Text keys of the ledger bridge notice. The body is a format: the settled invoices and orders,
/// then the opening lines.
/// </summary>
public static class LedgerBridgeNoticeText
{
    public const string Title = "Title";
    public const string Body = "{0}-{1}";
}
