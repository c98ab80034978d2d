namespace JalneVik.Application.Helpers;

/// <summary>
/// Which requests to the local service are money movements the branch routes
/// to the center's ledger, and whether a client's ledger header is good enough
/// to send them.
/// </summary>
public static class LedgerProtocol
{
    /// <summary>The header that carries the client's ledger version.</summary>
    public const string Header = "X-JalneVik-Ledger";

    /// <summary>The lowest version accepted for a money movement.</summary>
    public const int Version = 1;

    /// <summary>Paths that are never routed to the ledger.</summary>
    private static readonly string[] LocalOnlyMoneyWrites =
    [
        "delivery-period",
        "periods/close-current",
        "periods/merge",
        "periods/delete"
    ];

    /// <summary>Path prefixes the ledger routes.</summary>
    private static readonly string[] LedgerRoutedMoneyWrites =
    [
        "api/invoices",
        "api/debt-payments",
        "api/purchase-invoices",
        "api/supplier-payments",
        "api/employees/settlements",
        "api/expenses",
        "api/employees/advances"
    ];

    /// <summary>Whether a request leaves the branch through the ledger's route.</summary>
    public static bool IsMoneyWrite(string method, string path)
    {
        // GET, HEAD, OPTIONS and TRACE are never money writes, and neither is an empty or null
        // path.
        if (string.IsNullOrEmpty(path) || IsExempt(method))
            return false;

        // The trailing slash is trimmed only for the suffix check. The prefix check below uses the
        // path as given.
        var relative = path.TrimEnd('/');
        foreach (var suffix in LocalOnlyMoneyWrites)
        {
            // Local-only suffixes win over routed prefixes, so
            // "api/expenses/periods/close-current" stays local.
            if (relative.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                return false;
        }

        foreach (var prefix in LedgerRoutedMoneyWrites)
        {
            // Prefixes have no leading slash, so the path must be passed without one to match.
            if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                continue;

            // The match must end on a segment boundary. "api/invoices" and "api/invoices/5" match;
            // "api/invoices-archive" does not.
            if (path.Length == prefix.Length || path[prefix.Length] == '/')
                return true;
        }

        return false;
    }

    /// <summary>
    /// A missing, non-numeric, zero or negative header gives 0, which is below Version, so money
    /// writes are refused.
    /// </summary>
    public static int VersionOf(string? headerValue)
        => int.TryParse(headerValue, out var version) && version > 0 ? version : 0;

    /// <summary>Whether the header a client carried is good enough for the request.</summary>
    public static bool IsAccepted(string method, string path, string? headerValue)
        => !IsMoneyWrite(method, path) || VersionOf(headerValue) >= Version;

    /// <summary>
    /// Method names match regardless of case.
    /// </summary>
    private static bool IsExempt(string method)
        => string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase)
        || string.Equals(method, "HEAD", StringComparison.OrdinalIgnoreCase)
        || string.Equals(method, "OPTIONS", StringComparison.OrdinalIgnoreCase)
        || string.Equals(method, "TRACE", StringComparison.OrdinalIgnoreCase);
}
