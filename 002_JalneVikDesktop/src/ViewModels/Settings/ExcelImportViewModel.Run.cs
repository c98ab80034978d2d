/*
 * Imports products from the chosen .xlsx file through IExcelService, using the screen's weight
 * unit, packaging and multiple barcode options. ImportAsync reports the count the service returns,
 * or a user message from UserErrors.Text on failure. IsLoading is set for the duration of the run.
 * CloseCommand raises CloseRequested so the owning screen can remove the panel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Common;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;

namespace JalneVik.Desktop.ViewModels.Settings;

/// <summary>
/// Reads products from the chosen .xlsx file through IExcelService with the screen's options.
/// </summary>
public partial class ExcelImportViewModel
{
    private readonly IExcelService _excel;

    [ObservableProperty]
    private string _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "products.xlsx");

    [ObservableProperty]
    private string? _statusMessage;

    [ObservableProperty]
    private string? _errorMessage;

    /// <summary>Raised by CloseCommand; the screen that shows this panel hides it.</summary>
    public event EventHandler? CloseRequested;

    public ExcelImportViewModel(IExcelService excel)
    {
        _excel = excel;
        ImportCommand = new AsyncRelayCommand(ImportAsync);
        CloseCommand = new RelayCommand(() => CloseRequested?.Invoke(this, EventArgs.Empty));
    }

    private async Task ImportAsync()
    {
        StatusMessage = ErrorMessage = null;
        // Set for the length of the import and reset in finally, whether the import succeeds or
        // fails.
        IsLoading = true;
        try
        {
            var created = await _excel.ImportProductsAsync(FilePath, new ExcelOptions
            {
                DefaultWeightUnit = DefaultWeightUnit,
                IncludePackaging = IncludePackaging,
                SupportMultipleBarcodes = SupportMultipleBarcodes
            });
            // The number shown is the value returned by ImportProductsAsync.
            StatusMessage = $"{created} products imported from {FilePath}";
        }
        catch (Exception ex) { ErrorMessage = UserErrors.Text(ex); }
        finally { IsLoading = false; }
    }
}
