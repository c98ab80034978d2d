/*
 * Relaunches the running executable when its main module is known, then ends the current process
 * with exit code zero.
 */
using System;
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;

namespace JalneVik.Desktop
{
    public static class AppRestart
    {
        public static void RestartNow()
        {
            var main = Process.GetCurrentProcess().MainModule;
            if (main != null)
                Process.Start(main.FileName);
            Environment.Exit(0);
        }
    }
}
