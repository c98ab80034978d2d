/*
 * Code-behind for the session details screen; it only loads its layout.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.CashDrawer;

public partial class SessionDetailsView : UserControl
{
    public SessionDetailsView()
    {
        InitializeComponent();
    }
}
