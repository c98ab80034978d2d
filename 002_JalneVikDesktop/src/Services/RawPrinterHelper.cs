using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Serilog;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Sends bytes unchanged (RAW) to a printer of this computer's print spooler: the Windows spooler
/// on Windows, CUPS through <c>lp</c> elsewhere; a printer saved as an IP address gets them on
/// port 9100. Returns false when the printer or spooler is not
/// there or the job is refused, so callers can fall back.
/// </summary>
public static class RawPrinterHelper
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private class DOCINFOW
    {
        public string pDocName = "JalneVik";
        public string? pOutputFile;
        public string pDataType = "RAW";
    }

    [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool ClosePrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFOW di);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool EndDocPrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool StartPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool EndPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

    public static bool SendBytesToPrinter(string printerName, byte[] bytes)
    {
        if (string.IsNullOrWhiteSpace(printerName))
            return false;

        // A printer saved as an IP address (host or host:port) takes the bytes on its raw port.
        if (HardwarePrintingService.IsNetworkAddress(printerName))
            return Task.Run(() => NetworkRawPrinterHelper.SendRawAsync(printerName.Trim(), NetworkPrinterDiscoveryService.RawPrintPort, bytes)).GetAwaiter().GetResult();

        try
        {
            return OperatingSystem.IsWindows()
                ? SendViaWinSpool(printerName, bytes)
                : SendViaLp(printerName, bytes);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Raw print to {Printer} failed", printerName);
            return false;
        }
    }

    private static bool SendViaWinSpool(string printerName, byte[] bytes)
    {
        if (!OpenPrinter(printerName.Normalize(), out var handle, IntPtr.Zero))
            return false;
        try
        {
            if (StartDocPrinter(handle, 1, new DOCINFOW()) == 0)
                return false;
            try
            {
                if (!StartPagePrinter(handle))
                    return false;
                var ok = WritePrinter(handle, bytes, bytes.Length, out var written) && written == bytes.Length;
                EndPagePrinter(handle);
                return ok;
            }
            finally
            {
                EndDocPrinter(handle);
            }
        }
        finally
        {
            ClosePrinter(handle);
        }
    }

    /// <summary>
    /// CUPS: <c>lp -d printer -o raw</c> reads the job from standard input. Without lp (no CUPS)
    /// the start fails and false is returned.
    /// </summary>
    private static bool SendViaLp(string printerName, byte[] bytes)
    {
        var psi = new ProcessStartInfo("lp")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        psi.ArgumentList.Add("-d");
        psi.ArgumentList.Add(printerName);
        psi.ArgumentList.Add("-o");
        psi.ArgumentList.Add("raw");

        using var process = Process.Start(psi);
        if (process == null)
            return false;
        process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
        process.StandardInput.Close();
        process.WaitForExit(10000);
        return process.HasExited && process.ExitCode == 0;
    }
}
