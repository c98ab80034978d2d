/*
 * Code-behind for the ABC product ranking tab; the constructor only loads the tab's XAML layout
 * through AvaloniaXamlLoader.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace JalneVik.Desktop.Views.Analytics.Tabs;

public partial class AbcProductsTabControl : UserControl
{
    public AbcProductsTabControl()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
