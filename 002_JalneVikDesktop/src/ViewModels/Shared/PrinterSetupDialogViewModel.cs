using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Constants;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Shared;

/// <summary>
/// The printer-setup dialog that DialogService.ShowPrinterSetupDialogAsync shows: the receipt,
/// label, A4 and cash-drawer printers, each an installed printer (the list loads when the view asks) or a
/// network printer typed as host or host:port, saved under the keys the printing services read;
/// a test print of each, and a result that completes when the dialog is closed.
/// </summary>
public partial class PrinterSetupDialogViewModel : ViewModelBase
{
    private readonly TaskCompletionSource _result = new();
    public Task Result => _result.Task;

    private readonly IHardwarePrintingService _hardware;
    private readonly ISettingsService _settings;
    private readonly ILocalizationService _loc;
    private readonly IErrorTranslationService _translator;

    public ObservableCollection<string> Printers { get; } = new();

    [ObservableProperty] private string _receiptPrinterName = string.Empty;
    [ObservableProperty] private string _labelPrinterName = string.Empty;
    [ObservableProperty] private string _a4PrinterName = string.Empty;
    [ObservableProperty] private string _cashDrawerPrinterName = string.Empty;
    [ObservableProperty] private string? _errorMessage;

    public PrinterSetupDialogViewModel(IHardwarePrintingService hardware, ISettingsService settings, ILocalizationService loc, IA4DocumentService a4Service, IErrorTranslationService translator)
    {
        _hardware = hardware;
        _settings = settings;
        _loc = loc;
        _translator = translator;
        // The saved printers are read when the dialog opens; LoadCommand.ExecutionTask tells when.
        LoadCommand.Execute(null);
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        ReceiptPrinterName = await _settings.GetSettingAsync(SettingsKeys.InvoicePrinterName) ?? string.Empty;
        LabelPrinterName = await _settings.GetSettingAsync(SettingsKeys.LabelPrinterName) ?? string.Empty;
        A4PrinterName = await _settings.GetSettingAsync(SettingsKeys.A4PrinterName) ?? string.Empty;
        CashDrawerPrinterName = await _settings.GetSettingAsync(SettingsKeys.CashDrawerPrinterName) ?? string.Empty;
    }

    [RelayCommand]
    private void LoadPrinters()
    {
        Printers.Clear();
        foreach (var name in PrinterConfigurationHelper.InstalledPrinterNames()) Printers.Add(name);
    }

    /// <summary>Saves the four printers (an empty one means none) and closes the dialog.</summary>
    [RelayCommand]
    private async Task SaveAsync()
    {
        ErrorMessage = null;
        try
        {
            await _settings.SetSettingAsync(SettingsKeys.InvoicePrinterName, ReceiptPrinterName.Trim());
            await _settings.SetSettingAsync(SettingsKeys.LabelPrinterName, LabelPrinterName.Trim());
            await _settings.SetSettingAsync(SettingsKeys.A4PrinterName, A4PrinterName.Trim());
            await _settings.SetSettingAsync(SettingsKeys.CashDrawerPrinterName, CashDrawerPrinterName.Trim());
            _result.TrySetResult();
        }
        catch (Exception ex) { ErrorMessage = _translator.GetFriendlyMessage(ex); }
    }

    /// <summary>
    /// A network printer gets the short test ticket on its raw port, an installed one the driver's
    /// test page.
    /// </summary>
    [RelayCommand]
    private async Task TestPrintAsync(string? printerName)
    {
        ErrorMessage = null;
        var name = printerName?.Trim() ?? string.Empty;
        try
        {
            if (!HardwarePrintingService.IsNetworkAddress(name))
                await _hardware.PrintTestPageAsync(name);
            else if (!await _hardware.PrintStationTestAsync(name, 80, name, null))
                throw new BusinessRuleException(string.Format(_loc.Get("Printing.PrintFailedFormat"), name));
        }
        catch (Exception ex) { ErrorMessage = _translator.GetFriendlyMessage(ex); }
    }

    [RelayCommand]
    private void Close() => _result.TrySetResult();
}
