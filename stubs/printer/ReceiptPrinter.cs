using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

namespace JalneVik.PrinterStub;

/// <summary>
/// The printer stand-in's listener: a raw TCP printer port on 127.0.0.1 that writes each job (one
/// connection) to <c>job-&lt;n&gt;-&lt;time&gt;.bin</c> in <see cref="OutDir"/>. Port 0 takes a free port
/// (see <see cref="Port"/>), so a test can run one in its own process.
/// </summary>
public sealed class ReceiptPrinter : IAsyncDisposable
{
    private readonly TcpListener _listener;
    private readonly CancellationTokenSource _stop = new();
    private readonly BlockingCollection<string> _jobs = new();
    private Task? _loop;
    private int _count;

    public ReceiptPrinter(int port, string outDir)
    {
        OutDir = outDir;
        Directory.CreateDirectory(outDir);
        _listener = new TcpListener(IPAddress.Loopback, port);
    }

    public string OutDir { get; }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    /// <summary>Called with the file of each finished job.</summary>
    public event Action<string>? JobWritten;

    public ReceiptPrinter Start()
    {
        _listener.Start();
        _loop = AcceptAsync(_stop.Token);
        return this;
    }

    /// <summary>The next finished job's file, or null when none comes within <paramref name="timeout"/>.</summary>
    public string? NextJob(TimeSpan timeout) => _jobs.TryTake(out var path, timeout) ? path : null;

    private async Task AcceptAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(token); }
            catch (OperationCanceledException) { return; }
            catch (ObjectDisposedException) { return; }
            var job = Interlocked.Increment(ref _count);
            _ = Task.Run(() => ReceiveAsync(client, job), token);
        }
    }

    private async Task ReceiveAsync(TcpClient client, int job)
    {
        using (client)
        {
            var path = Path.Combine(OutDir, $"job-{job:D4}-{DateTime.Now:yyyyMMdd-HHmmss-fff}.bin");
            // written under a temporary name first, so a finished job file is always whole
            await using (var file = File.Create(path + ".part"))
                await client.GetStream().CopyToAsync(file);
            File.Move(path + ".part", path);
            _jobs.Add(path);
            JobWritten?.Invoke(path);
        }
    }

    public async ValueTask DisposeAsync()
    {
        _stop.Cancel();
        _listener.Stop();
        if (_loop != null) await _loop;
    }
}
