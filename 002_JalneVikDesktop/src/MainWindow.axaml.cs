using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.ViewModels;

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

    public async Task InitializeAsync()
    {
        var services = App.BuildServices();
        var shell = services.GetRequiredService<MainWindowViewModel>();
        DataContext = shell;
        await shell.StartAsync();
    }
}
