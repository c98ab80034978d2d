/*
 * Code-behind for the stock list that adapts its header to the window width, hides a column when
 * the business doesn't use weight, and asks the view model for the next page as the list nears its
 * bottom. Width changes drive the header swap, the Loaded handler adjusts the grid once, and the
 * scroll handler calls the paging command only when that command can run.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using JalneVik.Desktop.Interfaces;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Inventory;

namespace JalneVik.Desktop.Views.Inventory;

public partial class InventoryView : UserControl
{
    /// <summary>
    /// Widths below this many pixels switch to the narrow header; 1500 and up show the wide one.
    /// </summary>
    private const double ResponsiveBreakpoint = 1500;

    public InventoryView()
    {
        InitializeComponent();
        SizeChanged += OnSizeChanged;
        
        // Initial check after load
        Loaded += (s, e) => {
            if (BusinessFeatures.Instance.UsesWeight) return;
            var grid = this.FindControl<Grid>("DataGridFrame");
            // The hidden column is the fifth one, so the count check keeps index 4 in range when
            // the grid has fewer columns.
            if (grid != null && grid.ColumnDefinitions.Count >= 5)
            {
                grid.ColumnDefinitions[4].Width = new GridLength(0);
                (grid as Layoutable)!.MinWidth = 880;
            }
        };
    }

    private void OnSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        UpdateLayout(e.NewSize.Width);
    }

    private void UpdateLayout(double width)
    {
        bool isSmall = width < ResponsiveBreakpoint;

        var wideHeader = this.FindControl<Control>("WideHeader");
        if (wideHeader != null) wideHeader.IsVisible = !isSmall;

        var narrowHeader = this.FindControl<Control>("NarrowHeader");
        if (narrowHeader != null) narrowHeader.IsVisible = isSmall;
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scroller)
        {
            double totalScrollable = scroller.Extent.Height - scroller.Viewport.Height;
            if (totalScrollable <= 0) return;

            // Pages in once the remaining scroll distance drops under 40 pixels; CanExecute keeps
            // a load from starting while the command doesn't allow it.
            if (totalScrollable - scroller.Offset.Y < 40)
            {
                if (DataContext is InventoryViewModel vm && vm.LoadNextPageCommand.CanExecute(null))
                {
                    vm.LoadNextPageCommand.Execute(null);
                }
            }
        }
    }
}
