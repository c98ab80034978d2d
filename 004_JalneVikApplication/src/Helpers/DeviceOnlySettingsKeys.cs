namespace JalneVik.Application.Helpers;

/// <summary>
/// The settings that stay on this device: the printer and display hardware
/// attached to this machine, and how its screens open.
/// </summary>
public static class DeviceOnlySettingsKeys
{
    /// <summary>
    /// Lookups ignore case. These are resource texts, so renaming one in the resources changes
    /// which stored setting counts as device-only. A per-machine setting left out of this set is
    /// not treated as device-only.
    /// </summary>
    public static readonly HashSet<string> Keys =
        new(StringComparer.OrdinalIgnoreCase)
        {
            Core.Resources.ArabicText.PrinterA4,
            Core.Resources.ArabicText.PrinterThermal,
            Core.Resources.ArabicText.PrinterCopies,
            Core.Resources.ArabicText.PrinterPackages,
            Core.Resources.ArabicText.Printer_BarcodeLabelPrinter,
            Core.Resources.ArabicText.Printer_BarcodeLabelSettings,
            Core.Resources.ArabicText.AppTheme,
            Core.Resources.ArabicText.AppStartupView,
            Core.Resources.ArabicText.App_Language,
            Core.Resources.ArabicText.Sec_ReceiptFormat,
            Core.Resources.ArabicText.Device_ShowCustomerDisplay,
            Core.Resources.ArabicText.Device_CustomerDisplaySide,
            Core.Resources.ArabicText.Device_CustomerDisplayPort,
            Core.Resources.ArabicText.Device_CustomerDisplayBaud,
            Core.Resources.ArabicText.Device_CustomerDisplayModel,
            Core.Resources.ArabicText.Device_EnablePosFooterButton,
            Core.Resources.ArabicText.Device_EnableInvoicesFooterButton,
            Core.Resources.ArabicText.Device_EnablePurchasesFooterButton,
            Core.Resources.ArabicText.Device_EnableBarcodePrintingFooterButton
        };

    /// <summary>The logo's setting, which a terminal downloads from the host when missing.</summary>
    public const string BusinessLogo = JalneVik.Core.Constants.SettingsKeys.LogoPath;
}
