/*
 * Code-behind for an Avalonia user control that loads its XAML when constructed.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Inventory;

public partial class VariantStockDialog : UserControl
{
    public VariantStockDialog()
    {
        InitializeComponent();
    }
}
