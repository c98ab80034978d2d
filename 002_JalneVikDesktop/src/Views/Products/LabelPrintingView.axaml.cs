/*
 * Moves the search panel by window width and asks the view model for another page when the product
 * list nears its end; both handlers act only on the incoming event.
 */
using Avalonia.Controls;
using JalneVik.Desktop.ViewModels.Products;

namespace JalneVik.Desktop.Views.Products;

public partial class LabelPrintingView : UserControl
{
    /// <summary>
    /// Widths below this put the search panel on its own row under the header.
    /// </summary>
    public const double TwoRowSearchBarBelow = 960;

    public LabelPrintingView()
    {
        InitializeComponent();

        SizeChanged += OnResponsiveHostSizeChanged;
    }

    private void OnResponsiveHostSizeChanged(
        object? sender,
        SizeChangedEventArgs e)
    {
        var searchPanel = this.FindControl<StackPanel>(
            "SearchTemplatesPanel");

        // A missing panel leaves the grid as it is.
        if (searchPanel is null)
        {
            return;
        }

        var useTwoRows =
            e.NewSize.Width < TwoRowSearchBarBelow;

        // At 900 wide the panel moves to row 1, column 0 and spans both columns; at 960 or more it
        // sits in row 0, column 1.
        Grid.SetRow(searchPanel, useTwoRows ? 1 : 0);
        Grid.SetColumn(searchPanel, useTwoRows ? 0 : 1);
        Grid.SetColumnSpan(searchPanel, useTwoRows ? 2 : 1);

        searchPanel.Margin = useTwoRows
            ? new Avalonia.Thickness(0, 8, 0, 0)
            : default;
    }

    private void OnProductListScrollChanged(
        object? sender,
        ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scrollViewer)
        {
            var maxScroll = scrollViewer.Extent.Height -
                            scrollViewer.Viewport.Height;

            if (maxScroll > 0)
            {
                var remaining = maxScroll - scrollViewer.Offset.Y;
                if (remaining < 40)
                {
                    // CanExecute lets the view model refuse pages while scroll events keep
                    // arriving near the bottom.
                    if (DataContext is LabelPrintingViewModel vm &&
                        vm.LoadNextPageCommand.CanExecute(null))
                    {
                        vm.LoadNextPageCommand.Execute(null);
                    }
                }
            }
        }
    }
}
