using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Shared;

/// <summary>
/// The printer-setup dialog that DialogService.ShowPrinterSetupDialogAsync shows, written from its
/// callers (the dialog service and PrinterSetupDialogView): the printers found on this PC, loaded
/// when the view asks, and a result that completes when the dialog is closed.
/// </summary>
public partial class PrinterSetupDialogViewModel : ViewModelBase
{
    private readonly TaskCompletionSource _result = new();
    public Task Result => _result.Task;

    public ObservableCollection<string> Printers { get; } = new();

    public PrinterSetupDialogViewModel(IHardwarePrintingService hardware, ISettingsService settings, ILocalizationService loc, IA4DocumentService a4Service, IErrorTranslationService translator)
    {
    }

    [RelayCommand]
    private void LoadPrinters()
    {
        Printers.Clear();
        foreach (var name in PrinterConfigurationHelper.InstalledPrinterNames()) Printers.Add(name);
    }

    [RelayCommand]
    private void Close() => _result.TrySetResult();
}
