/*
 * Avalonia user control that builds its visual tree from XAML on construction.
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
