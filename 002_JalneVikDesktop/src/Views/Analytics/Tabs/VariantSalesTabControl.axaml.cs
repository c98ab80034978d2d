/*
 * Code-behind for the variant sales tab; its constructor only calls InitializeComponent.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace JalneVik.Desktop.Views.Analytics.Tabs;

public partial class VariantSalesTabControl : UserControl
{
    public VariantSalesTabControl()
    {
        InitializeComponent();
    }
}
