/*
 * Holds what a printer options dialog shows for one printer kind, and lets the caller await Result
 * until Close completes it. The IsReceipt, IsLabel, IsJewelry and IsA4 flags come from Kind, and
 * the editable values sit on the passed-in GeneralSettingsViewModel.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.ViewModels.Settings;

namespace JalneVik.Desktop.ViewModels.Shared;

public partial class PrinterOptionsDialogViewModel : ViewModelBase
{
    private readonly TaskCompletionSource _result = new();

    public Task Result => _result.Task;
    public GeneralSettingsViewModel Settings { get; }
    public PrinterOptionsKind Kind { get; }
    public string Title { get; }
    public string PrinterName { get; }
    public string Metadata { get; }
    public bool HasPrinterName => !string.IsNullOrWhiteSpace(PrinterName);
    public bool HasMetadata => !string.IsNullOrWhiteSpace(Metadata);
    public bool IsReceipt => Kind == PrinterOptionsKind.Receipt;
    public bool IsLabel => Kind == PrinterOptionsKind.Label;
    public bool IsJewelry => Kind == PrinterOptionsKind.Jewelry;
    public bool IsA4 => Kind == PrinterOptionsKind.A4;

    public PrinterOptionsDialogViewModel(
        GeneralSettingsViewModel settings,
        PrinterOptionsKind kind,
        string title,
        string? printerName,
        string? metadata)
    {
        Settings = settings;
        Kind = kind;
        Title = title;
        // Nulls become empty strings, so HasPrinterName and HasMetadata need only the whitespace
        // check.
        PrinterName = printerName ?? string.Empty;
        Metadata = metadata ?? string.Empty;
    }

    [RelayCommand]
    private void Close()
    {
        // TrySetResult lets Close run more than once without throwing.
        _result.TrySetResult();
    }
}
