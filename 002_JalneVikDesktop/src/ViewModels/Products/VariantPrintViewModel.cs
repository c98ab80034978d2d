using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>The variant rows of one product (or of the last received order) to print labels for.</summary>
public partial class VariantPrintViewModel : ObservableObject
{
    public VariantPrintViewModel(IHardwarePrintingService printingService, IDialogService dialogService, ILocalizationService? localizationService)
    {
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
        Rows.Clear();
        foreach (var row in rows)
        {
            if (forceQuantity) row.Quantity = VariantPrintRow.ToCount(row.Line.Stock);
            Rows.Add(row);
        }
    }
}
