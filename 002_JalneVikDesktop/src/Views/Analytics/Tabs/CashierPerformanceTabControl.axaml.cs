/*
 * Code-behind for the cashier performance tab; construction just loads its XAML layout via the
 * local InitializeComponent.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace JalneVik.Desktop.Views.Analytics.Tabs;

public partial class CashierPerformanceTabControl : UserControl
{
    public CashierPerformanceTabControl()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
