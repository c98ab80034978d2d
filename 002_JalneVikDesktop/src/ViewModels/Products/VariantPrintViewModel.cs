/*
 * Holds the rows of one label print run. Open replaces the title, price type and rows, and can
 * first overwrite each row's quantity from its line's last received amount. Print makes one print
 * call per row that has a positive quantity and a product, passing that row's barcode, quantity
 * and line retail price with the shared price type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>The variant rows of one product (or of the last received order) to print labels for.</summary>
public partial class VariantPrintViewModel : ObservableObject
{
    private readonly IHardwarePrintingService _printingService;

    public VariantPrintViewModel(IHardwarePrintingService printingService, IDialogService dialogService, ILocalizationService? localizationService)
    {
        _printingService = printingService;
    }

    [ObservableProperty]
    private bool _isLabelPrinterConfigured;

    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _priceType = string.Empty;

    public ObservableCollection<VariantPrintRow> Rows { get; } = new();

    public void Open(string title, IEnumerable<VariantPrintRow> rows, string priceType, bool forceQuantity = false, bool merge = false)
    {
        Title = title;
        PriceType = priceType;
        // Clears first, so rows from an earlier Open do not stay in the list.
        Rows.Clear();
        foreach (var row in rows)
        {
            // Overwrites any quantity the row arrived with, using the line's last received amount
            // converted by VariantPrintRow.ToCount.
            if (forceQuantity) row.Quantity = VariantPrintRow.ToCount(row.Line.LastReceived);
            Rows.Add(row);
        }
    }

    [RelayCommand]
    private async Task Print()
    {
        // ToList takes a snapshot, so if Rows changes while a print is awaited, the loop does not
        // fail. Rows print one after another in list order.
        foreach (var row in Rows.Where(r => r.Quantity > 0 && r.Product is not null).ToList())
            await _printingService.PrintProductLabelAsync(row.Product!, row.Barcode, row.Quantity, row.Line.RetailPrice, PriceType);
    }
}
