/*
 * Code-behind for the purchase orders list: it starts the view model's initialization when the
 * data context is set, and asks for the next page as the scroll viewer nears its bottom.
 */
using System;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;

namespace JalneVik.Desktop.Views.PurchaseOrders;

public partial class PurchaseOrdersView : UserControl
{
    public PurchaseOrdersView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Initialization runs again every time the data context becomes a PurchaseOrdersViewModel.
    /// </summary>
    protected override async void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        
        if (DataContext is Desktop.ViewModels.PurchaseOrders.PurchaseOrdersViewModel viewModel)
        {
            await viewModel.InitializeAsync();
        }
    }

    private void OnScrollViewerScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scrollViewer)
        {
            // When user scrolls to near bottom (within 40px), load next page
            var distanceFromBottom = scrollViewer.Extent.Height - scrollViewer.Viewport.Height;
            // Zero or less means the content fits without scrolling, so no page is requested.
            if (distanceFromBottom > 0)
            {
                // Example: extent 1000 and viewport 600 give 400; an offset of 370 leaves 30px and
                // loads a page, while an offset of 300 leaves 100px and does not.
                if (distanceFromBottom - scrollViewer.Offset.Y < 40)
                {
                    if (DataContext is Desktop.ViewModels.PurchaseOrders.PurchaseOrdersViewModel vm
                        && vm.LoadNextPageCommand.CanExecute(null))
                    {
                        vm.LoadNextPageCommand.Execute(null);
                    }
                }
            }
        }
    }
}
