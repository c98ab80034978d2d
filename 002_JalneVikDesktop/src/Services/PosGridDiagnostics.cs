using System.Diagnostics;
using Avalonia.Threading;
using JalneVik.Core.Constants;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Permanent POS trace log for diagnosing the Pictures-tab freeze.
/// Off by default. Enable by setting the JALNEVIK_POS_PERF env var to a file path:
///   1. Quit the app fully.
///   2. In PowerShell:  $env:JALNEVIK_POS_PERF = "C:\Temp\pos-perf.log"
///   3. Start the app from that same shell.
///   4. Reproduce, then send the log file.
/// </summary>
public static class PosGridDiagnostics
{
    /// <summary>
    /// Read once when the type loads, so setting the variable after startup has no effect.
    /// </summary>
    private static readonly string? TracePath =
        Environment.GetEnvironmentVariable("JALNEVIK_POS_PERF");

    private static readonly object WriteLock = new();

    private static int _imagesInFlight;
    private static int _imagesPeakInFlight;
    private static int _imagesDecoded;
    private static long _imagesLoadMsTotal;
    private static int _imagesFailed;

    // سجل الأحداث في ملف تشخيصي لمتابعة أداء اللوحة والبيكسل والعرض بدقة
    public static void Write(string line)
    {
        if (string.IsNullOrEmpty(TracePath)) return;
        // Appends from the probe task and from callers are serialized so their lines never
        // interleave.
        lock (WriteLock)
        {
            File.AppendAllText(TracePath,
                DateTime.Now.ToString(AppConstants.DateFormats.DiagnosticsTimestamp) + LogMessages.Diagnostics.TraceDelimiter + line + Environment.NewLine);
        }
    }

    // بداية جديدة لتقرير التشخيص عند فتح شاشة الأصناف لتحديد التقارير بدقة
    public static void ResetPictures()
    {
        Volatile.Write(ref _imagesInFlight, 0);
        Volatile.Write(ref _imagesPeakInFlight, 0);
        Volatile.Write(ref _imagesDecoded, 0);
        Interlocked.Exchange(ref _imagesLoadMsTotal, 0);
        Volatile.Write(ref _imagesFailed, 0);
    }

    // متابعة اكتمال تحميل الصور لكل صف
    public static IDisposable BeginDecode()
    {
        var now = Interlocked.Increment(ref _imagesInFlight);
        int snapshot;
        // Raises the peak only when the current count is higher. It retries if another thread
        // changed the peak between the read and the swap.
        do
        {
            snapshot = Volatile.Read(in _imagesPeakInFlight);
        }
        while (snapshot < now &&
               Interlocked.CompareExchange(ref _imagesPeakInFlight, now, snapshot) != snapshot);

        // The caller must dispose the scope exactly once. Disposing it lowers the in-flight count
        // and counts the image as decoded, whether or not DecodeFailed was also called.
        return new DecodeScope(Stopwatch.StartNew());
    }

    // عند فشل تحميل إحدى الصور في الواجهة
    public static void DecodeFailed() => Interlocked.Increment(ref _imagesFailed);

    // تقرير حالة الصور عند حدث معين
    public static void LogPictures(string when)
    {
        var decoded = Volatile.Read(in _imagesDecoded);
        // Integer average, so 1000 ms over 3 images logs 333ms. It stays 0 until at least one
        // image has been decoded.
        Write($"[PICTURES] {when} decoded={decoded} failed={Volatile.Read(in _imagesFailed)} peak={Volatile.Read(in _imagesPeakInFlight)} avgDecodeMs={(decoded == 0 ? 0 : Interlocked.Read(in _imagesLoadMsTotal) / Math.Max(1, decoded))}ms");
    }

    // فحص تجمد الواجهة الرسومية
    public static void StartUiStallProbe(int durationMs)
    {
        if (string.IsNullOrEmpty(TracePath)) return;
        // Runs in the background and returns at once. If durationMs is 0 or less, only the summary
        // is written.
        _ = Task.Run(async () =>
        {
            var session = Stopwatch.StartNew();
            long worstMs = 0, totalMs = 0;
            int stalled = 0, samples = 0;
            int nextReportMs = 2000;

            while (session.ElapsedMilliseconds < durationMs)
            {
                var sample = Stopwatch.StartNew();
                // Posts an empty callback at Input priority. The time until it runs is how long
                // the UI thread was too busy to take input.
                await Dispatcher.UIThread.InvokeAsync(static () => { }, DispatcherPriority.Input);
                var waitMs = sample.ElapsedMilliseconds;
                samples++;
                // Only waits over 100 ms add to the stall count and total, but every sample can
                // set the worst wait.
                if (waitMs > 100)
                {
                    stalled++;
                    totalMs += waitMs;
                }
                if (waitMs > worstMs) worstMs = waitMs;

                // The first report comes at 2 s and then every 4 s after that: 2, 6, 10 and so on.
                if (session.ElapsedMilliseconds >= nextReportMs)
                {
                    Write($"[STALL] {session.ElapsedMilliseconds / 1000}s worstWait={worstMs}ms stalled>100ms={stalled} totalStall={totalMs}ms imagesDecoded={Volatile.Read(in _imagesDecoded)} peak={Volatile.Read(in _imagesPeakInFlight)} mem={Memory()}");
                    nextReportMs += 4000;
                }

                await Task.Delay(50); // فاصل زمني قصير لمراقبة استجابة الواجهة بشكل متكرر
            }

            Write($"[STALLSUMMARY] probe {durationMs / 1000}s samples={samples} worstWait={worstMs}ms stalled>100ms={stalled} totalStall={totalMs}ms");
            LogPictures("endOfProbe");
        });
    }

    // لقطة للذاكرة والخيوط العاملة
    public static string Memory()
    {
        using var process = Process.GetCurrentProcess();
        // 1048576 bytes is one MiB, and the division truncates.
        return $"workingSet={process.WorkingSet64 / 1048576}MB peakWs={process.PeakWorkingSet64 / 1048576}MB managed={GC.GetTotalMemory(false) / 1048576}MB threads={process.Threads.Count}";
    }

    private sealed class DecodeScope : IDisposable
    {
        private readonly Stopwatch _sw;

        public DecodeScope(Stopwatch sw) => _sw = sw;

        public void Dispose()
        {
            Interlocked.Decrement(ref _imagesInFlight);
            Interlocked.Increment(ref _imagesDecoded);
            Interlocked.Add(ref _imagesLoadMsTotal, _sw.ElapsedMilliseconds);
        }
    }
}
