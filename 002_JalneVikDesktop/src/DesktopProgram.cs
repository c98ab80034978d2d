using System;
using Avalonia;

namespace JalneVik.Desktop;

/// <summary>
/// The desktop program's entry point. (Program.cs beside it is a server program of another
/// version and stays out of the build.)
/// </summary>
internal class Program
{
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp()
        .StartWithClassicDesktopLifetime(args);

    /// <summary>
    /// Also used by the visual designer.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace();
}
