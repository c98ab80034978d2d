/*
 * Adds to the partial ArabicText class one string constant per device-only setting, in groups:
 * printers, the app's theme, start screen and language, the receipt format, the customer display
 * and the footer buttons. Because they are constants, a mistyped key fails to compile instead of
 * reading a missing setting.
 */
namespace JalneVik.Core.Resources;

/// <summary>
/// Keys of the settings that stay on one device (DeviceOnlySettingsKeys). Each is the settings key
/// itself, so its value is its own name ("App_Language" is the key StartupLanguage reads).
/// </summary>
public static partial class ArabicText
{
    /// <summary>
    /// Printer keys: the A4 and thermal printers, the copy count, packages, and the barcode label
    /// printer with its settings.
    /// </summary>
    public const string PrinterA4 = "PrinterA4";
    public const string PrinterThermal = "PrinterThermal";
    public const string PrinterCopies = "PrinterCopies";
    public const string PrinterPackages = "PrinterPackages";
    public const string Printer_BarcodeLabelPrinter = "Printer_BarcodeLabelPrinter";
    public const string Printer_BarcodeLabelSettings = "Printer_BarcodeLabelSettings";
    public const string AppTheme = "AppTheme";
    public const string AppStartupView = "AppStartupView";
    public const string App_Language = "App_Language";
    public const string Sec_ReceiptFormat = "Sec_ReceiptFormat";
    /// <summary>
    /// Customer display keys: whether it is shown, its side, port, baud rate and model.
    /// </summary>
    public const string Device_ShowCustomerDisplay = "Device_ShowCustomerDisplay";
    public const string Device_CustomerDisplaySide = "Device_CustomerDisplaySide";
    public const string Device_CustomerDisplayPort = "Device_CustomerDisplayPort";
    public const string Device_CustomerDisplayBaud = "Device_CustomerDisplayBaud";
    public const string Device_CustomerDisplayModel = "Device_CustomerDisplayModel";
    /// <summary>
    /// Each Enable key turns one footer button (POS, invoices, purchases, barcode printing) on or
    /// off for this device.
    /// </summary>
    public const string Device_EnablePosFooterButton = "Device_EnablePosFooterButton";
    public const string Device_EnableInvoicesFooterButton = "Device_EnableInvoicesFooterButton";
    public const string Device_EnablePurchasesFooterButton = "Device_EnablePurchasesFooterButton";
    public const string Device_EnableBarcodePrintingFooterButton = "Device_EnableBarcodePrintingFooterButton";
}
