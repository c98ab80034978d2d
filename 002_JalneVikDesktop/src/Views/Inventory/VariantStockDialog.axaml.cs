/*
 * Shows the variant stock dialog; the constructor only loads its markup.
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
