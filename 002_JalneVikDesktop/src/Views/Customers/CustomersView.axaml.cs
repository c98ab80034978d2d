/*
 * Customer list code-behind that swaps the table's column widths as the control resizes, starts
 * the view model's loading once a CustomersViewModel becomes the data context, and asks it for the
 * next page whenever the scroll viewer nears the bottom. The width string is a styled property so
 * the XAML grid can bind to it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Desktop.Views.Customers;

public partial class CustomersView : UserControl
{
    /// <summary>
    /// Comma-separated column widths for the customer table; the default matches the wide layout,
    /// so it applies before the first resize.
    /// </summary>
    public static readonly StyledProperty<string> TableColumnDefinitionsProperty =
        AvaloniaProperty.Register<CustomersView, string>(
            nameof(TableColumnDefinitions), 
            "280,150,180,150,150,250");

    public string TableColumnDefinitions
    {
        get => GetValue(TableColumnDefinitionsProperty);
        set => SetValue(TableColumnDefinitionsProperty, value);
    }

    public CustomersView()
    {
        InitializeComponent();
        this.SizeChanged += (s, e) =>
        {
            var width = e.NewSize.Width;
            // Width 1000 picks the standard layout, which zeroes the third and fifth columns;
            // below 960, three columns are hidden and the rest share the space equally.
            if (width < 960)
                TableColumnDefinitions = "*,*,0,*,0,0"; // Compact
            else if (width < 1200)
                TableColumnDefinitions = "280,150,0,150,0,140"; // Standard
            else
                TableColumnDefinitions = "280,150,180,150,150,250"; // Wide
        };
    }

    protected override async void OnDataContextChanged(System.EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is CustomersViewModel viewModel)
        {
            await viewModel.InitializeAsync();
        }
    }

    private void ScrollViewer_ScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer sv)
        {
            var extentHeight = sv.Extent.Height;
            var viewportHeight = sv.Viewport.Height;
            var offset = sv.Offset.Y;

            // Check for bottom reach (within 40px)
            var distFromBottom = extentHeight - viewportHeight - offset;
            // Example: extent 2000, viewport 600 and offset 1370 leave 30, so the next page loads;
            // content shorter than the viewport never triggers it.
            if (extentHeight > viewportHeight && distFromBottom < 40)
            {
                // CanExecute is checked first, so scroll events do nothing while the command
                // cannot run.
                if (DataContext is ViewModels.Customers.CustomersViewModel vm && vm.LoadNextPageCommand.CanExecute(null))
                    vm.LoadNextPageCommand.Execute(null);
            }
        }
    }
}
