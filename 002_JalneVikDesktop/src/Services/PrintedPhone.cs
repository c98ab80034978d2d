namespace JalneVik.Desktop.Services;

/// <summary>Phone strings for printed papers, trimmed and wrapped in marks so the layout keeps them intact.</summary>
public static class PrintedPhone
{
    public const char LeftToRightIsolate = '\u2066';   // LRI
    public const char PopDirectionalIsolate = '\u2069';   // PDI

    /// <summary>
    /// A null phone prints as the two marks around nothing, so the result is never null.
    /// </summary>
    public static string Of(string phone) => eaa.fkk.aRJ() + (phone ?? string.Empty).Trim() + eaa.fkk.aRj();
}
