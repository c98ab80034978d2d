using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.Views.Shared;
using Serilog;

namespace JalneVik.Desktop;

/// <summary>
/// The program's window. InitializeAsync runs once the window is the main window: it builds the
/// container, prepares the database and hands the window to the shell.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>The open main window, for dialogs that need an owner.</summary>
    public static MainWindow? Instance { get; private set; }

    public MainWindow()
    {
        InitializeComponent();
        Instance = this;
    }

    /// <summary>
    /// A start that fails (for example a database that cannot be brought up to date) is shown in
    /// the start-up error window, and the program closes with it.
    /// </summary>
    public async Task InitializeAsync()
    {
        try
        {
            var services = App.BuildServices();
            var shell = services.GetRequiredService<MainWindowViewModel>();
            DataContext = shell;
            await shell.StartAsync();
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Start failed");
            await new StartupErrorWindow(ex.Message).ShowDialog(this);
            Close();
        }
    }
}
