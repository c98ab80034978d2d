/*
 * Code-behind for the cash drawer settings screen; it only loads its layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.CashDrawer;

public partial class CashDrawerSettingsView : UserControl
{
    public CashDrawerSettingsView()
    {
        InitializeComponent();
    }
}
