/*
 * Adds shortcuts to the customer details card. Ctrl+P and Ctrl+M open the payment and manual-debt
 * dialogs only while the view model's CanPayDebt and CanAddDebt allow it, and Escape closes
 * overlays.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Desktop.Views.Customers;

public partial class CustomerDetailsView : UserControl
{
    public CustomerDetailsView()
    {
        InitializeComponent();
        // Tunnel routing gives the view's shortcuts priority over focused child controls.
        AddHandler(KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (DataContext is not CustomerDetailsViewModel vm)
            return;

        // Ctrl+P — Pay Debt
        // Ctrl+M — Manual Debt
        if (e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            // The async command is started without being awaited.
            if (e.Key == Key.P && vm.CanPayDebt)
            {
                vm.OpenPaymentDialogCommand.Execute(null);
                e.Handled = true;
                return;
            }

            if (e.Key == Key.M && vm.CanAddDebt)
            {
                vm.OpenManualDebtDialogCommand.Execute(null);
                e.Handled = true;
                return;
            }
        }

        // Escape closes only one overlay, checked in order: invoice details, then payment, then
        // manual debt. With none open, the key is left unhandled and keeps routing.
        if (e.Key == Key.Escape)
        {
            if (vm.IsInvoiceDetailsOpen)
                vm.CloseInvoiceDetailsCommand.Execute(null);
            else if (vm.IsPaymentDialogOpen)
                vm.ClosePaymentDialogCommand.Execute(null);
            else if (vm.IsManualDebtDialogOpen)
                vm.CloseManualDebtDialogCommand.Execute(null);
            else
                return;

            e.Handled = true;
        }
    }
}
