/*
 * Refreshes POS state from saved settings and preferences: whether the A4 and receipt printers are
 * usable, the weight unit label, grand-total styling, divider width, default sale mode and UI
 * feedback. Saved printer names are checked against the installed printer list, which is fetched
 * on a worker thread. If any step throws, the error is logged, both printers are marked
 * unconfigured and the weight unit is still resolved, so the label is always set.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Helpers;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    private async Task LoadPrintersAsync()
    {
        try
        {
            var a4PrinterName = await _settingsService.GetSettingAsync(SettingKeys.A4PrinterName);
            var receiptPrinterName = await _settingsService.GetSettingAsync(SettingKeys.ReceiptPrinterName);
            var isNetworkReceiptConfigured = await PrinterConfigurationHelper.IsReceiptPrinterNetworkConfiguredAsync(_settingsService);
            // Listing installed printers runs through Task.Run, keeping that work off the UI
            // thread.
            var installedPrinters = await Task.Run(() => GetInstalledPrinterNames());

            // An A4 printer counts only when a name is saved and the installed list contains that
            // name.
            IsA4PrinterConfigured = !string.IsNullOrEmpty(a4PrinterName) && installedPrinters.Contains(a4PrinterName);
            // A network receipt printer (or one saved as host or host:port) counts as configured
            // even when no installed printer matches its name.
            IsReceiptPrinterConfigured = isNetworkReceiptConfigured
                || HardwarePrintingService.IsNetworkAddress(receiptPrinterName)
                || !string.IsNullOrEmpty(receiptPrinterName) && installedPrinters.Contains(receiptPrinterName);
            WeightUnitLabel = ResolveWeightUnit();

            // Passing true makes the dark grand total the fallback when no preference value comes
            // back.
            IsGrandTotalDark = await _preferencesService.GetPreferenceAsync(IsGrandTotalDarkPreferenceKey, true);
            PosDividerWidth = Services.PosDividerSettings.ParseOrDefault(
                await _preferencesService.GetPreferenceAsync(PosDividerWidthPreferenceKey));

            var wholesaleLicensed = await _settingsService.GetSettingAsync<bool>(SettingKeys.LicenseIncludesWholesale, false);
            // Wholesale becomes the default only when the business uses wholesale and the license
            // includes it; if either is false, the default is Retail.
            defaultSaleMode = BusinessFeatures.Instance.UsesWholesale & wholesaleLicensed ? PriceType.Wholesale : PriceType.Retail;
            // Only an empty cart follows the default price mode.
            if (InvoiceItems.Count == 0)
            {
                SaleMode = defaultSaleMode;
            }

            var isUiFeedbackEnabled = await _settingsService.GetSettingAsync<bool>(SettingKeys.UiFeedbackEnabled, false);
            ApplyUiFeedbackSetting(isUiFeedbackEnabled);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "PosViewModel.LoadPrintersAsync failed");
            IsA4PrinterConfigured = false;
            IsReceiptPrinterConfigured = false;
            WeightUnitLabel = ResolveWeightUnit();
        }
    }
}
