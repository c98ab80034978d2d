namespace JalneVik.Core.Resources;

/// <summary>
/// The separators and date format of the credit-profit change record: CreditProfit.AppendChange
/// writes them and CreditProfit.ParseHistory reads them back (splits on ';' and '@', parses the
/// moment with the invariant culture).
/// </summary>
public static partial class ArabicText
{
    public const string At = "@";
    public const string EntrySeparator = ";";
    public const string PreciseDateFormat = "o";
}
