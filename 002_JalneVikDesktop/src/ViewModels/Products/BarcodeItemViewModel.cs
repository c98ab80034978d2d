/*
 * Holds one barcode string as an observable item for data binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class BarcodeItemViewModel : ObservableObject
{
    /// <summary>
    /// Generates the public Value property, which raises change notifications.
    /// </summary>
    [ObservableProperty]
    private string _value = string.Empty;

    public BarcodeItemViewModel(string value) {
        Value = value;
    }
}
