/*
 * Code-behind for the connection-lost dialog: once loaded, if its data context is a
 * ConnectionLostDialogViewModel, it runs that model's host discovery command with no parameter.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.Views.Shared;

public partial class ConnectionLostDialogView : UserControl
{
    public ConnectionLostDialogView()
    {
        InitializeComponent();
    }

    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        if (DataContext is ConnectionLostDialogViewModel vm)
        {
            vm.DiscoverHostsCommand.Execute(null);
        }
    }
}
