using System;
using Avalonia;
using JalneVik.Core.Constants;
using Serilog;

namespace JalneVik.Desktop;

/// <summary>
/// The desktop program's entry point. (Program.cs beside it is a server program of another
/// version and stays out of the build.)
/// </summary>
internal class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // One log file a day in the data folder.
        Log.Logger = new LoggerConfiguration()
            .WriteTo.File(Path.Combine(DatabaseWorkspace.AppDataFolder, "logs", "jalnevik-.log"), rollingInterval: RollingInterval.Day)
            .CreateLogger();
        try
        {
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        }
        finally
        {
            Log.CloseAndFlush();
        }
    }

    /// <summary>
    /// Also used by the visual designer.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace();
}
