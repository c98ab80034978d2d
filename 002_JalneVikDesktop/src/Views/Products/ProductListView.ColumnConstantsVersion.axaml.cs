/*
 * Switches the product table's column-definition string between narrow, medium and wide presets as
 * the control resizes. It also requests the next page when scrolling nears the bottom. Every
 * preset goes through PriceColumnDefinitions, which returns it unchanged only when
 * BusinessFeatures.Instance.UsesWholesale is true.
 */
using Avalonia.Controls;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Views.Products;

public partial class ProductListView : UserControl
{
    /// <summary>
    /// This default is computed once, when the type initializes, so it reflects UsesWholesale at
    /// that moment.
    /// </summary>
    public static readonly Avalonia.StyledProperty<string> TableColumnDefinitionsProperty =
        Avalonia.AvaloniaProperty.Register<ProductListView, string>(
            nameof(TableColumnDefinitions),
            PriceColumnDefinitions(TableHeaderView.WIDE_TABLE_COLUMN_DEFINITIONS));

    private static string PriceColumnDefinitions(string defs) =>
        BusinessFeatures.Instance.UsesWholesale ? defs : BusinessFeatures.ZeroColumns(defs, 5);

    /// <summary>
    /// Column definitions for the current window size.
    /// Code-behind resizes these when the width changes.
    /// </summary>
    public string TableColumnDefinitions
    {
        get => GetValue(TableColumnDefinitionsProperty);
        set => SetValue(TableColumnDefinitionsProperty, value);
    }

    public ProductListView()
    {
        InitializeComponent();
        // The wide default stays in place until the first size change arrives.
        this.SizeChanged += OnSizeChanged;
    }

    private void OnSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        double w = e.NewSize.Width;
        // For example, a width of 800 gives narrow, 1000 gives medium, and 1200 or more gives
        // wide.
        if (w < 960)
            TableColumnDefinitions = PriceColumnDefinitions(TableHeaderView.NARROW_TABLE_COLUMN_DEFINITIONS);
        else if (w < 1200)
            TableColumnDefinitions = PriceColumnDefinitions(TableHeaderView.MEDIUM_TABLE_COLUMN_DEFINITIONS);
        else
            TableColumnDefinitions = PriceColumnDefinitions(TableHeaderView.WIDE_TABLE_COLUMN_DEFINITIONS);
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scroll)
        {
            var availableDistance = scroll.Extent.Height - scroll.Viewport.Height;
            if (availableDistance <= 0)
                return; // no scrolling needed
            // The distance is the remaining scroll before the bottom. A value under 40 triggers
            // loading only if the view model's command allows it.
            var distance = availableDistance - scroll.Offset.Y;
            if (distance < 40)
            {
                if (DataContext is ProductListViewModel vm &&
                    vm.LoadNextPageCommand.CanExecute(null))
                {
                    vm.LoadNextPageCommand.Execute(null);
                }
            }   
        }
    }
}
