using System.Collections.ObjectModel;
using System.Drawing.Printing;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Shared;

/// <summary>
/// The printer setup dialog that DialogService.ShowPrinterSetupDialogAsync shows (the first commit
/// does not hold it; written from its callers): the printers of this computer, loaded when the
/// view asks, and a Result that completes when the dialog closes.
/// </summary>
public partial class PrinterSetupDialogViewModel : ViewModelBase
{
    private readonly TaskCompletionSource _result = new();

    public Task Result => _result.Task;
    public ObservableCollection<string> AvailablePrinters { get; } = new();

    public PrinterSetupDialogViewModel(IHardwarePrintingService hardware, ISettingsService settings, ILocalizationService localization,
        IA4DocumentService a4Service, IErrorTranslationService errorTranslation)
    {
    }

    [RelayCommand]
    private void LoadPrinters()
    {
        AvailablePrinters.Clear();
        try
        {
            foreach (string printer in PrinterSettings.InstalledPrinters)
                AvailablePrinters.Add(printer);
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "The installed printers could not be listed");
        }
    }

    [RelayCommand]
    private void Close() => _result.TrySetResult();
}
