/*
 * Exports all products to the chosen .xlsx file. ExportAsync reads every product through
 * IProductService and passes them to IExcelService with the screen's weight unit, packaging and
 * multiple barcode options. It then reports the count and path in StatusMessage. Any failure
 * becomes a user message from UserErrors.Text. CloseCommand only raises CloseRequested, so the
 * screen that owns the panel is the one that removes it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Common;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;

namespace JalneVik.Desktop.ViewModels.Settings;

/// <summary>
/// Writes every product to the chosen .xlsx file through IExcelService with the screen's options.
/// </summary>
public partial class ExcelExportViewModel
{
    private readonly IExcelService _excel;
    private readonly IProductService _products;

    [ObservableProperty]
    private string _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "products.xlsx");

    [ObservableProperty]
    private string? _statusMessage;

    [ObservableProperty]
    private string? _errorMessage;

    /// <summary>Raised by CloseCommand; the screen that shows this panel hides it.</summary>
    public event EventHandler? CloseRequested;

    public ExcelExportViewModel(IExcelService excel, IProductService products)
    {
        _excel = excel;
        _products = products;
        ExportCommand = new AsyncRelayCommand(ExportAsync);
        CloseCommand = new RelayCommand(() => CloseRequested?.Invoke(this, EventArgs.Empty));
    }

    private async Task ExportAsync()
    {
        // Both messages are cleared first, so only the outcome of this run is shown.
        StatusMessage = ErrorMessage = null;
        try
        {
            // The whole product list is read in one call before anything is written.
            var products = await _products.GetAllAsync();
            await _excel.ExportProductsAsync(FilePath, products, new ExcelOptions
            {
                DefaultWeightUnit = DefaultWeightUnit,
                IncludePackaging = IncludePackaging,
                SupportMultipleBarcodes = SupportMultipleBarcodes
            });
            // Reported only after the Excel write has finished without an exception.
            StatusMessage = $"{products.Count} products written to {FilePath}";
        }
        catch (Exception ex) { ErrorMessage = UserErrors.Text(ex); }
    }
}
