/*
 * Code-behind for the sold products tab; the constructor only loads its XAML-defined layout
 * through AvaloniaXamlLoader.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace JalneVik.Desktop.Views.Analytics.Tabs;

public partial class SoldProductsTabControl : UserControl
{
    public SoldProductsTabControl()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
