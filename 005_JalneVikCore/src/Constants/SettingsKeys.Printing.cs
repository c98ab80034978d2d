/*
 * Holds the names of the settings that printing, label, cash drawer and document code look up.
 * Each string value is the stored key, so renaming a constant is harmless, but changing its string
 * leaves values saved under the old key unread.
 */
namespace JalneVik.Core.Constants;

/// <summary>
/// Names of the settings that printers, labels, the cash drawer and documents read.
/// </summary>
public static partial class SettingsKeys
{
    /// <summary>
    /// Company details, currency and language that printed documents read.
    /// </summary>
    public const string CompanyName = "CompanyName";
    public const string CompanyAddress = "CompanyAddress";
    public const string CompanyPhone = "CompanyPhone";
    /// <summary>Where SettingsService.SaveLogoAsync stores the logo's path.</summary>
    public const string LogoPath = "StoreLogoPath";
    public const string CurrencySymbol = "CurrencySymbol";
    public const string CurrencyPosition = "CurrencyPosition";
    public const string Language = "Language";

    /// <summary>The receipt printer: a spooler name, or an IP address (host or host:port).</summary>
    public const string InvoicePrinterName = "InvoicePrinterName";
    public const string A4PrinterName = "A4PrinterName";
    public const string LabelPrinterName = "LabelPrinterName";
    /// <summary>
    /// Label size is given in millimetres.
    /// </summary>
    public const string LabelWidthMm = "LabelWidthMm";
    public const string LabelHeightMm = "LabelHeightMm";
    public const string LabelAutoPrint = "LabelAutoPrint";
    public const string EstimatedPriceType = "EstimatedPriceType";
    public const string PrinterDpiMultiplier = "PrinterDpiMultiplier";
    public const string PrintPdfAsImage = "PrintPdfAsImage";

    /// <summary>
    /// The Print_ keys shape thermal receipt output: paper width and feed margin in millimetres,
    /// auto cut, layout and whether a QR code is printed.
    /// </summary>
    public const string Print_ThermalWidthMm = "Print_ThermalWidthMm";
    public const string Print_AutoCut = "Print_AutoCut";
    public const string Print_FeedMarginMm = "Print_FeedMarginMm";
    public const string Print_ReceiptLayout = "Print_ReceiptLayout";
    public const string Print_UseQrCode = "Print_UseQrCode";

    /// <summary>
    /// These keys say how the drawer is reached, through a named printer or an IP address. They sit
    /// beside the dotted CashDrawer.* keys in another part of this class.
    /// </summary>
    public const string CashDrawerConnectionType = "CashDrawerConnectionType";
    public const string CashDrawerPrinterName = "CashDrawerPrinterName";
    public const string CashDrawerIpAddress = "CashDrawerIpAddress";
    public const string CashDrawerKickMode = "CashDrawerKickMode";
}
