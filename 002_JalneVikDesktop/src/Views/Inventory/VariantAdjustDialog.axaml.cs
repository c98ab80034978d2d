/*
 * Shows the variant adjustment dialog; the constructor only loads its markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Inventory;

public partial class VariantAdjustDialog : UserControl
{
    public VariantAdjustDialog()
    {
        InitializeComponent();
    }
}
