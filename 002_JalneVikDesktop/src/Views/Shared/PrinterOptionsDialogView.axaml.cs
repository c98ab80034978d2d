/*
 * Code-behind for the printer options dialog view, which only loads its markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Shared;

public partial class PrinterOptionsDialogView : UserControl
{
    public PrinterOptionsDialogView()
    {
        InitializeComponent();
    }
}
