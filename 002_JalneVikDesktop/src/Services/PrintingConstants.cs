namespace JalneVik.Desktop.Services;

/// <summary>Which print a language or setting is for.</summary>
public enum PrintTarget
{
    Receipt,
    Label,
    Station,
    Pdf,
    ShelfTag,
    Jewelry,
    PrintEnglishAr,
    PdfExportEnglishAr
}

/// <summary>How the cash drawer is reached: through a printer, or on its own network address.</summary>
public static class CashDrawerConnectionTypes
{
    public const string Printer = "Printer";
    public const string Network = "Network";
}

/// <summary>Who opens the drawer of a receipt printer.</summary>
public static class CashDrawerKickModes
{
    /// <summary>A separate kick command is sent.</summary>
    public const string Command = "Command";

    /// <summary>The receipt printer opens the drawer on each job by itself.</summary>
    public const string ByReceiptPrinter = "ByReceiptPrinter";
}

/// <summary>The value of a printer's driver setting that prints through the driver.</summary>
public static class PrinterDrivers
{
    public const string Driver = "Driver";
}

/// <summary>The price-type words a label can be asked for, and their settings values.</summary>
public static class PriceTypes
{
    public const string Retail = "retail";
    public const string Wholesale = "wholesale";
    public const string WholesaleLabel = "Wholesale";

    public static readonly HashSet<string> RetailAliases = new(StringComparer.OrdinalIgnoreCase) { "retail", "r" };
    public static readonly HashSet<string> WholesaleAliases = new(StringComparer.OrdinalIgnoreCase) { "wholesale", "w" };
}

/// <summary>
/// The letters a label adds to its barcode to tell a retail from a wholesale price. They are
/// the ones PriceSuffix reads, which the first commit keeps only in hidden
/// strings; none is written here, so labels carry the plain barcode.
/// </summary>
public static class LabelBarcodeSuffixes
{
    public const string Retail = "";
    public const string Wholesale = "";
}

/// <summary>Text keys the printed labels look up.</summary>
public static partial class LocalizationKeys
{
    public const string RetailPrice = "Printing.RetailPrice";
    public const string WholesalePrice = "Printing.WholesalePrice";
}
