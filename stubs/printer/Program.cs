// Receipt-printer stand-in (a device): a raw TCP printer port as thermal receipt printers and cash
// drawers offer it ("port 9100"). It listens on 127.0.0.1 only and writes each job's bytes (one
// connection = one job) to a file in the output folder, job-<n>-<time>.bin, so runs and tests can
// read back the ESC/POS commands (raster receipts, drawer kick) that the program sends.
//
//   dotnet run --project stubs/printer -- [--port 9100] [--out ./printer-jobs]
using JalneVik.PrinterStub;

var port = 9100;
var outDir = Path.Combine(Directory.GetCurrentDirectory(), "printer-jobs");
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--port") port = int.Parse(args[++i]);
    else if (args[i] == "--out") outDir = args[++i];
}

await using var printer = new ReceiptPrinter(port, outDir);
printer.JobWritten += path => Console.WriteLine($"job: {new FileInfo(path).Length} bytes -> {path}");
printer.Start();
Console.WriteLine($"Printer stand-in listening on 127.0.0.1:{printer.Port}, writing jobs to {Path.GetFullPath(outDir)}");
await Task.Delay(Timeout.Infinite);
