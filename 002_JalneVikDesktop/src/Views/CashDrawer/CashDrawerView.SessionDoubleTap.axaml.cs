/*
 * Turns a double-tap on a cash drawer session grid row into the view model's session-details
 * command, passing the selected session.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using JalneVik.Desktop.ViewModels.CashDrawer;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Views.CashDrawer;

public partial class CashDrawerView : UserControl
{
private void OnSessionDoubleTapped(object? sender, Avalonia.Input.TappedEventArgs e)
        {
            // Taps on column headers or empty grid space have no DataGridRow ancestor and are
            // ignored.
            if (e.Source is global::Avalonia.Visual v && v.FindAncestorOfType<DataGridRow>() == null)
                return;

            var vm = DataContext as CashDrawerViewModel;
            // The command runs only when the DataContext is the cash drawer view model, the sender
            // is a DataGrid and its selected item is a session.
            if (vm?.ViewSessionDetailsCommand != null &&
                sender is DataGrid dg &&
                dg.SelectedItem is CashDrawerSession session)
            {
                vm.ViewSessionDetailsCommand.Execute(session);
            }
        }
}
