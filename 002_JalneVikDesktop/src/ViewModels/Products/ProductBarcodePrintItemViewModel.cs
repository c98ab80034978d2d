using CommunityToolkit.Mvvm.ComponentModel;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>
/// One line of the label print list: a barcode, the text and price printed with it, and how many
/// labels to print.
/// </summary>
public partial class ProductBarcodePrintItemViewModel : ObservableObject
{
    [ObservableProperty] private string _barcode = string.Empty;
    [ObservableProperty] private string _description = string.Empty;
    [ObservableProperty] private decimal? _price;
    [ObservableProperty] private string? _unitName;
    [ObservableProperty] private int _quantity;
}
