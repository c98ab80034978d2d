using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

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

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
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
