/*
 * Maps keys onto the message dialog's view model: the view takes focus when it loads, then Enter
 * runs ConfirmCommand and Escape runs CancelCommand.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.Views.Shared;

public partial class MessageDialogView : UserControl
{
    public MessageDialogView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        // Focus the dialog so KeyDown events enter through this handler
        Focus();
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // If the DataContext is not a MessageDialogViewModel, keys pass through untouched.
        if (DataContext is not MessageDialogViewModel vm) return;

        if (e.Key == Key.Enter)
        {
            if (vm.ConfirmCommand.CanExecute(null))
            {
                vm.ConfirmCommand.Execute(null);
                // The key is marked handled only when a command ran, so a disabled command lets
                // the key reach parent handlers.
                e.Handled = true;
            }
        }
        else if (e.Key == Key.Escape)
        {
            if (vm.CancelCommand.CanExecute(null))
            {
                vm.CancelCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
