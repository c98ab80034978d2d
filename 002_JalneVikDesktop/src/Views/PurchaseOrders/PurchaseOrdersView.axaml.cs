/*
 * Code-behind for the purchase order list. Whenever a PurchaseOrdersViewModel becomes the data
 * context, it is initialized. Scroll events then ask that view model for its next page once the
 * viewport nears the bottom.
 */
using Avalonia.Controls;
using JalneVik.Desktop.ViewModels.PurchaseOrders;

namespace JalneVik.Desktop.Views.PurchaseOrders;

/// <summary>
/// Purchase Orders view.
/// </summary>
public partial class PurchaseOrdersView : UserControl
{
    public PurchaseOrdersView()
    {
        InitializeComponent();
    }

    protected override async void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is PurchaseOrdersViewModel vm)
        {
            await vm.InitializeAsync();
        }
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer viewer)
        {
            var remaining = viewer.Extent.Height - viewer.Viewport.Height;
            // Triggers within 40 units of the end: extent 1000, viewport 600 and offset 370 give
            // 400 - 370 = 30. Content that fits without scrolling (remaining 0) never pages.
            if (remaining > 0 && remaining - viewer.Offset.Y < 40)
            {
                if (DataContext is PurchaseOrdersViewModel vm && vm.LoadNextPageCommand.CanExecute(null))
                {
                   vm.LoadNextPageCommand.Execute(null);
                }
            }
        }
    }
}
