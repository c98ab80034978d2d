/*
 * Code-behind for the close-shift screen; it only loads its layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.CashDrawer;

public partial class CloseShiftView : UserControl
{
    public CloseShiftView()
    {
        InitializeComponent();
    }
}
