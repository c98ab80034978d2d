/*
 * Refreshes the printer list each time the available-printers drop-down opens, by running
 * LoadPrintersCommand on the setup dialog's view model.
 */
using Avalonia.Controls;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.Views.Shared;

public partial class PrinterSetupDialogView : UserControl
{
    public PrinterSetupDialogView()
    {
        InitializeComponent();
    }

    private void AvailablePrintersCombo_DropDownOpened(object? sender, System.EventArgs e)
    {
        if (DataContext is PrinterSetupDialogViewModel vm)
        {
            vm.LoadPrintersCommand.Execute(null);
        }
    }
}
