/*
 * Adds keyboard shortcuts to the charges screen and, once it has loaded, gives its view model the
 * settings repository and an optional logger from the application-wide service provider. Shortcuts
 * use bubble routing, so a focused child control sees the key first and can handle it.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.ViewModels.Charges;
using System;

namespace JalneVik.Desktop.Views.Charges;

public partial class ChargesView : UserControl
{
    public ChargesView()
    {
        InitializeComponent();

        AddHandler(KeyDownEvent, OnKeyDown, RoutingStrategies.Bubble);

        Loaded += async (_, _) =>
        {
            try
            {
                // Settings load only when the provider is stored under the "AppServices" resource
                // and DataContext is already a ChargesViewModel; the empty catch keeps a loading
                // error from escaping the Loaded event.
                if (Avalonia.Application.Current?.Resources.TryGetValue(
                        "AppServices", out var obj) == true
                    && obj is IServiceProvider sp
                    && DataContext is ChargesViewModel vm)
                {
                    var settingRepo =
                        sp.GetRequiredService<JalneVik.Core.Interfaces.IApplicationSettingRepository>();
                    var logger =
                        sp.GetService<JalneVik.Core.Interfaces.ILoggingService>();

                    await vm.LoadSettingsAsync(settingRepo, logger);
                }
            }
            catch { }
        };
    }

    private async void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (DataContext is not ChargesViewModel vm)
            return;

        // HasFlag also matches when Shift or Alt is held with Ctrl. The key is marked handled even
        // when the command cannot run.
        if (e.Key == Key.S && e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            if (vm.SaveCommand.CanExecute(null))
                await vm.SaveCommand.ExecuteAsync(null);

            e.Handled = true;
            return;
        }

        if (e.Key == Key.N && e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            if (vm.NewCommand.CanExecute(null))
                await vm.NewCommand.ExecuteAsync(null);

            e.Handled = true;
            return;
        }

        // Ctrl+D acts only while IsEditing is true; otherwise the key goes on unhandled.
        if (e.Key == Key.D && e.KeyModifiers.HasFlag(KeyModifiers.Control)
            && vm.IsEditing)
        {
            if (vm.DeleteCommand.CanExecute(null))
                await vm.DeleteCommand.ExecuteAsync(null);

            e.Handled = true;
        }
    }
}
