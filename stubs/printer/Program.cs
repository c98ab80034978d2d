// Receipt-printer stand-in (a device): a raw TCP printer port as thermal receipt printers and cash
// drawers offer it ("port 9100"). It listens on 127.0.0.1 only and writes each job's bytes (one
// connection = one job) to a file in the output folder, job-<n>-<time>.bin, so runs and tests can
// read back the ESC/POS commands (raster receipts, drawer kick) that the program sends.
//
//   dotnet run --project stubs/printer -- [--port 9100] [--out ./printer-jobs]
using System.Net;
using System.Net.Sockets;

var port = 9100;
var outDir = Path.Combine(Directory.GetCurrentDirectory(), "printer-jobs");
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--port") port = int.Parse(args[++i]);
    else if (args[i] == "--out") outDir = args[++i];
}
Directory.CreateDirectory(outDir);

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"Printer stand-in listening on 127.0.0.1:{port}, writing jobs to {Path.GetFullPath(outDir)}");

var jobs = 0;
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    var job = Interlocked.Increment(ref jobs);
    _ = Task.Run(async () =>
    {
        using (client)
        {
            var path = Path.Combine(outDir, $"job-{job:D4}-{DateTime.Now:yyyyMMdd-HHmmss-fff}.bin");
            // written under a temporary name first, so a finished job file is always whole
            await using (var file = File.Create(path + ".part"))
                await client.GetStream().CopyToAsync(file);
            File.Move(path + ".part", path);
            Console.WriteLine($"job {job}: {new FileInfo(path).Length} bytes -> {path}");
        }
    });
}
