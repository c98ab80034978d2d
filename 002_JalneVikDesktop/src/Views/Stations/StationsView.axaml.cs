/*
 * Code-behind for the stations page: on each Loaded event with a StationsViewModel context, it
 * starts LoadAsync without awaiting it and then runs printer discovery at once.
 */
using System;
using Avalonia.Controls;
using JalneVik.Desktop.ViewModels.Stations;

namespace JalneVik.Desktop.Views.Stations;

public partial class StationsView : UserControl
{
    public StationsView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object? sender, EventArgs e)
    {
        if (DataContext is StationsViewModel vm)
        {
            _ = vm.LoadAsync();
            vm.DiscoverPrintersCommand.Execute(null);
        }
    }
}
