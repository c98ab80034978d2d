/*
 * Code-behind for the category performance tab; nothing runs here beyond loading the XAML layout
 * through AvaloniaXamlLoader.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace JalneVik.Desktop.Views.Analytics.Tabs;

public partial class CategoryPerformanceTabControl : UserControl
{
    public CategoryPerformanceTabControl()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
