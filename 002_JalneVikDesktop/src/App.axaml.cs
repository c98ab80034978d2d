using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Services;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.PriceChecker;
using JalneVik.Desktop.ViewModels.Shared;
using JalneVik.Desktop.Views.PriceChecker;
using JalneVik.Desktop.Views.Shared;

namespace JalneVik.Desktop;

/// <summary>
/// Defines the Avalonia application class and startup resources.
/// </summary>
public partial class App : Avalonia.Application
{
    private MainWindow? _mainWindow;

    /// <summary>
    /// Loads XAML resources for the application.
    /// </summary>
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// The theme a user saved (ThemeModes): Light, Dark, or System (also when none is saved)
    /// following the platform's.
    /// </summary>
    public static void ApplyThemeMode(string? mode)
    {
        if (Current is { } app)
            app.RequestedThemeVariant = mode switch
            {
                ThemeModes.Light => ThemeVariant.Light,
                ThemeModes.Dark => ThemeVariant.Dark,
                _ => ThemeVariant.Default
            };
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime terminal
            && new NetworkConfigService().Load().Role == MachineRole.PriceChecker)
        {
            terminal.MainWindow = StartPriceChecker(terminal);
        }
        else if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            _mainWindow = new MainWindow();
            desktop.MainWindow = _mainWindow;
            // Startup runs InitializeAsync only after this window has been assigned as the main
            // window. The event is subscribed only under the classic desktop lifetime.
            desktop.Startup += Desktop_Startup;
            desktop.Exit += (_, _) => JalneVik.Server.JalneVikServerHost.StopAsync().GetAwaiter().GetResult();
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// The PriceChecker role: the role confirmation (host and key) first, then the price checker
    /// window as the main window, on a container built with the confirmed host.
    /// </summary>
    private static PriceCheckerRoleConfirmWindow StartPriceChecker(IClassicDesktopStyleApplicationLifetime desktop)
    {
        var confirm = BuildServices().GetRequiredService<PriceCheckerRoleConfirmViewModel>();
        var confirmWindow = new PriceCheckerRoleConfirmWindow { DataContext = confirm };
        confirm.Result.ContinueWith(_ => Dispatcher.UIThread.Post(() =>
        {
            var window = new PriceCheckerWindow { DataContext = BuildServices().GetRequiredService<PriceCheckerViewModel>() };
            desktop.MainWindow = window;
            window.Show();
            confirmWindow.Close();
        }));
        return confirmWindow;
    }

    private async void Desktop_Startup(object? sender, ControlledApplicationLifetimeStartupEventArgs e)
    {
        // _mainWindow is set only when the classic desktop lifetime is active, so it can still be
        // null here.
        if (_mainWindow is not null)
        {
            // The splash stands while the start brings the database up to date.
            var splash = new Views.Shared.SplashWindow();
            splash.Show();
            // The main window is shown and the splash drawn once this handler yields; closing the
            // splash before that would close the program's last window.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => { }, Avalonia.Threading.DispatcherPriority.Background);
            await _mainWindow.InitializeAsync();
            splash.Close();
        }
    }
}
