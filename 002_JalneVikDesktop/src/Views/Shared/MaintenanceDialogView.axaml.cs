/*
 * Code-behind for the maintenance dialog view, which only loads its markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Shared;

public partial class MaintenanceDialogView : UserControl
{
    public MaintenanceDialogView()
    {
        InitializeComponent();
    }
}
