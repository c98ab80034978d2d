/*
 * Handles keys for the manual-debt dialog on tunnel routing, so it sees them before the focused
 * control. Escape cancels, and Enter confirms unless Ctrl is held or focus is in a TextBox, where
 * Enter is left to the text box.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Customers;

namespace JalneVik.Desktop.Views.Customers;

public partial class AddManualDebtDialog : UserControl
{
    public AddManualDebtDialog()
    {
        InitializeComponent();

        AddHandler(KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (DataContext is not AddManualDebtViewModel vm)
            return;

        if (e.Key == Key.Escape)
        {
            vm.CancelCommand.Execute(null);
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Enter
            && !e.KeyModifiers.HasFlag(KeyModifiers.Control)
            && TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement() is not TextBox)
        {
            vm.ConfirmCommand.Execute(null);
            e.Handled = true;
        }
    }
}
