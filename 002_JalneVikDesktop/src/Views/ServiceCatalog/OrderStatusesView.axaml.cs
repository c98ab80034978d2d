/*
 * Code-behind for the order status screen that only loads its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace JalneVik.Desktop.Views.ServiceCatalog;

using Avalonia.Styling;
using JalneVik.Desktop.Converters;

public partial class OrderStatusesView : UserControl
{
    public OrderStatusesView()
    {
        InitializeComponent();
    }
}
