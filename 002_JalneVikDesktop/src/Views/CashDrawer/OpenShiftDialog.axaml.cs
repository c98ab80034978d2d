/*
 * Code-behind for the open-shift dialog; it only loads its layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.CashDrawer;

public partial class OpenShiftDialog : UserControl
{
    public OpenShiftDialog()
    {
        InitializeComponent();
    }
}
