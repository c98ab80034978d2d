using System;
using System.Globalization;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;

public sealed record OrderOption(int Id, string Name);
/// <summary>
/// Brush parses Color on every read and falls back to gray when parsing throws for any reason.
/// </summary>
public sealed record OrderStatusOption(int Id, string Name, string Color, bool IsClosed)
{
    public IBrush Brush
    {
        get
        {
            try
            {
                return new SolidColorBrush(Avalonia.Media.Color.Parse(Color));
            }
            catch
            {
                return Brushes.Gray;
            }
        }
    }
}

public partial class OrderMaterialRowViewModel : ObservableObject
{
    private readonly Action<OrderMaterialRowViewModel> _remove;
    private readonly Action _changed;
    private readonly Func<int, bool>? _increased;

    /// <summary>
    /// Each edit to either text also raises a change for TotalDisplay, so the shown total follows
    /// the typed values.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(TotalDisplay))] private string _quantityText;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(TotalDisplay))] private string _unitPriceText;

    public OrderMaterialRowViewModel(Action<OrderMaterialRowViewModel> remove, int productId, string name,
        decimal quantity, decimal price, Action changed, Func<int, bool>? increased = null)
    {
        _remove = remove;
        _changed = changed;
        _increased = increased;
        ProductId = productId;
        ProductName = name;
        // Formatting uses the invariant culture with up to three decimals, so 2.5m becomes "2.5".
        _quantityText = quantity.ToString("0.###", CultureInfo.InvariantCulture);
        _unitPriceText = price.ToString("0.00", CultureInfo.InvariantCulture);
    }

    public int ProductId { get; }
    public string ProductName { get; }
    /// <summary>
    /// Text that cannot be parsed counts as zero.
    /// </summary>
    public decimal Quantity => DecimalParser.TryParse(QuantityText) ?? 0;
    public decimal UnitPrice => DecimalParser.TryParse(UnitPriceText) ?? 0;
    /// <summary>
    /// For example, 3 × 1.255 = 3.765, which rounds to 3.76.
    /// </summary>
    public decimal Total => Math.Round(Quantity * UnitPrice, 2);
    public string TotalDisplay => $"{Total:0.00}";

    partial void OnQuantityTextChanged(string value) => _changed();

    /// <summary>
    /// A quantity rise that the callback rejects is reverted to the old text; for example, "2"→"3"
    /// with false returns goes back to "2". Equal or lower quantities are never checked.
    /// </summary>
    partial void OnQuantityTextChanged(string? oldValue, string newValue)
    {
        if (_increased == null)
            return;
        var previous = DecimalParser.TryParse(oldValue) ?? 0;
        if (Quantity <= previous || _increased(ProductId))
            return;
        RollbackQuantity(oldValue ?? string.Empty);
    }

    partial void OnUnitPriceTextChanged(string value) => _changed();

    /// <summary>
    /// The reset is queued on the UI thread so it runs after the current change completes, and it
    /// notifies _changed again.
    /// </summary>
    private void RollbackQuantity(string value) => Dispatcher.UIThread.Post(() => QuantityText = value);

    [RelayCommand]
    private void Remove() => _remove(this);
}
