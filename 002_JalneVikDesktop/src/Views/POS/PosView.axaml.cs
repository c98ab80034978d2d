using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.ViewModels.POS;

namespace JalneVik.Desktop.Views.POS;

/// <summary>
/// The sale screen. The view model asks for the search box focus through FocusSearchBoxMessage.
/// </summary>
public partial class PosView : UserControl
{
    private readonly InvoiceDecimalTextParser decimalText = new();

    public PosView()
    {
        InitializeComponent();
        WeakReferenceMessenger.Default.Register<FocusSearchBoxMessage>(this,
            (_, _) => Dispatcher.UIThread.Post(() => SearchBox.Focus()));
        AttachedToVisualTree += (_, _) => SearchBox.Focus();
    }

    /// <summary>A price typed in a cart line is applied as that line's price; the box left as shown changes nothing
    /// (a price per gram, 0.0014, shows as 0.00).</summary>
    private void OnLinePriceLostFocus(object? sender, RoutedEventArgs e)
    {
        if (sender is not TextBox { DataContext: InvoiceItemViewModel item } box || DataContext is not PosViewModel vm)
            return;
        if (box.Text != item.UnitPriceText && decimalText.TryNormalize(box.Text, out var price)
            && price != item.UnitPrice)
            vm.ApplyLineEdit(item, null, price);
    }

    /// <summary>A quantity typed in a cart line goes through the line edit, which keeps it above zero.</summary>
    private void OnLineQuantityLostFocus(object? sender, RoutedEventArgs e)
    {
        if (sender is not TextBox { DataContext: InvoiceItemViewModel item } box || DataContext is not PosViewModel vm)
            return;
        if (decimalText.TryNormalize(box.Text, out var quantity)
            && quantity != item.Quantity)
            vm.ApplyLineEdit(item, quantity, null);
        box.SetCurrentValue(TextBox.TextProperty, item.QuantityText);
    }

    /// <summary>While a tile's menu is open, and shortly after it closes, a tap on a tile adds nothing (IsTileTapBlocked).</summary>
    private void OnTileMenuOpened(object? sender, RoutedEventArgs e)
    {
        if (DataContext is PosViewModel vm)
            vm.IsTileMenuOpen = true;
    }

    private void OnTileMenuClosed(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not PosViewModel vm)
            return;
        vm.IsTileMenuOpen = false;
        vm.LastTileMenuAt = DateTime.UtcNow;
    }
}
