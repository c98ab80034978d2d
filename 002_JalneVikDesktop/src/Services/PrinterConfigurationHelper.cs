using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services;

public static class PrinterConfigurationHelper
{
    /// <summary>
    /// Returns <see langword="true"/> when the receipt printer is configured as a network printer
    /// AND an address has been saved.
    /// </summary>
    public static async Task<bool> IsReceiptPrinterNetworkConfiguredAsync(ISettingsService settingsService)
    {
        var type = await settingsService.GetSettingAsync(eaa.fkk.dqK());
        // A missing type setting is replaced by a fallback before the comparison. Any value other
        // than the expected one returns false.
        if ((type ?? eaa.fkk.dqB()) != eaa.fkk.dqb())
            return false;

        var ip = await settingsService.GetSettingAsync(eaa.fkk.dqk());
        // An address of only whitespace counts as not saved.
        return !string.IsNullOrWhiteSpace(ip);
    }

    /// <summary>The printers installed on this PC; no printer system gives an empty list.</summary>
    public static List<string> InstalledPrinterNames()
    {
        try { return System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>().ToList(); }
        catch (Exception) { return new List<string>(); }
    }
}
