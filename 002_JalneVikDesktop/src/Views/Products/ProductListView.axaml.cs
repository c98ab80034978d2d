/*
 * Keeps the product table's column string in step with the window width and the wholesale feature,
 * and pages in more products near the end of the scroll. Each resize picks one of three width
 * sets, and Columns applies the feature rule, so every assignment goes through the same filter.
 */
using Avalonia;
using Avalonia.Controls;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Products;

namespace JalneVik.Desktop.Views.Products;

public partial class ProductListView : UserControl
{
    /// <summary>
    /// The default is worked out once, from the widest set, when the type is first used, so it
    /// reflects the wholesale setting at that moment.
    /// </summary>
    public static readonly StyledProperty<string> TableColumnDefinitionsProperty =
        AvaloniaProperty.Register<ProductListView, string>(
            nameof(TableColumnDefinitions),
            Columns("80,280,130,130,160,120,120"));

    /// <summary>
    /// Without wholesale, index 5 (the sixth column) goes to BusinessFeatures.ZeroColumns; with it,
    /// the string is returned unchanged.
    /// </summary>
    private static string Columns(string definitions)
        => BusinessFeatures.Instance.UsesWholesale
            ? definitions
            : BusinessFeatures.ZeroColumns(definitions, new[] { 5 });

    public string TableColumnDefinitions
    {
        get => GetValue(TableColumnDefinitionsProperty);
        set => SetValue(TableColumnDefinitionsProperty, value);
    }
    public ProductListView()
    {
        InitializeComponent();

        SizeChanged += OnResponsiveHostSizeChanged;
    }

    private void OnResponsiveHostSizeChanged(
        object? s,
        SizeChangedEventArgs e)
    {
        var width = e.NewSize.Width;

        // Extra-compact layout
        if (width < 960)
        {
            // The star column gives the name whatever width the fixed columns leave over.
            TableColumnDefinitions = Columns(
                "90,*,85,85,95,90,80");
        }

        // Medium layout
        else if (width < 1200)
        {
            // For example, a width of 1000 lands here.
            TableColumnDefinitions = Columns(
                "80,260,120,120,140,110,100");
        }

        // Comfortable desktop layout
        else
        {
            TableColumnDefinitions = Columns(
                "80,280,130,130,160,120,120");
        }
    }

    private void OnProductListScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scrollViewer)
        {
            var maxScroll = scrollViewer.Extent.Height - scrollViewer.Viewport.Height;
            // If the scrollable content height is greater than 0
            if (maxScroll > 0)
            {
                // If scroll is within 40 pixels of the bottom
                var remaining = maxScroll - scrollViewer.Offset.Y;
                // maxScroll is already positive, so this fires only when real scrolling is
                // possible.
                if (remaining < 40)
                {
                    // CanExecute lets the view model decide whether another page may load.
                    if (DataContext is ProductListViewModel vm && vm.LoadNextPageCommand.CanExecute(null))
                    {
                        vm.LoadNextPageCommand.Execute(null);
                    }
                }
            }
        }
    }
}
