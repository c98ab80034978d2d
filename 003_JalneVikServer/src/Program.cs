using System;
using System.Linq;
using System.Security.Cryptography;

namespace JalneVik.Server
{
    /// <summary>
    /// Process-wide static state, keyed by the address string exactly as given; counts live only in
    /// memory for the life of the process.
    /// </summary>
    internal static class FailedKeyLimiter
    {
        public const int MaxFailures = 10;
        public const int MaxTrackedAddresses = 1024;

        private static readonly TimeSpan Window = TimeSpan.FromMinutes(5);
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, (int Count, DateTime WindowStart)> Failures = new();
        private static readonly object Gate = new();

        public enum KeyCheck { Accepted, Wrong, Blocked }

        // Constant-time per ordinal-ignore-case comparison of server keys.
        public static bool FixedTimeEqualsIgnoreCase(string provided, string expected)
        {
            // Null or empty on either side never matches, so an unset expected key accepts
            // nothing.
            if (string.IsNullOrEmpty(provided) || string.IsNullOrEmpty(expected)) return false;
            var a = System.Text.Encoding.UTF8.GetBytes(provided.ToUpperInvariant());
            var b = System.Text.Encoding.UTF8.GetBytes(expected.ToUpperInvariant());
            return CryptographicOperations.FixedTimeEquals(a, b);
        }

        // Single serialized decision for a protocol handshake: blocked addresses are rejected
        // before comparison, wrong keys count toward the window, a correct key clears the count
        // (one lock — no concurrent ambiguity).
        public static KeyCheck Check(string address, bool provided, bool correct)
        {
            lock (Gate)
            {
                // A blocked address is refused even with the correct key, and that attempt neither
                // clears nor extends its record.
                if (IsBlocked(address)) return KeyCheck.Blocked;
                if (correct) { Succeeded(address); return KeyCheck.Accepted; }
                // Only a supplied key counts as a failure; a missing key returns Wrong without
                // touching the record.
                if (provided) Failed(address);
                return KeyCheck.Wrong;
            }
        }

        public static bool IsBlocked(string address)
        {
            if (!Failures.TryGetValue(address, out var f)) return false;
            // An expired window is dropped here, so the address starts again from zero on its next
            // failure.
            if (DateTime.UtcNow - f.WindowStart >= Window) { Failures.TryRemove(address, out _); return false; }
            return f.Count >= MaxFailures;
        }

        public static void Failed(string address)
        {
            var now = DateTime.UtcNow;
            PruneIfNeeded(now);
            Failures.AddOrUpdate(address,
                _ => (1, now),
                (_, f) =>
                {
                    if (now - f.WindowStart >= Window)
                        return (1, now);
                    // Once an address is blocked, its 5-minute window must not rotate or a single
                    // fresh attempt would restart the count and evade the block.
                    return (f.Count + 1, f.Count + 1 >= MaxFailures ? now : f.WindowStart);
                });
        }

        public static void Succeeded(string address) => Failures.TryRemove(address, out _);
        public static void Clear() => Failures.Clear();

        public static int TrackedCount => Failures.Count;

        private static void PruneIfNeeded(DateTime now)
        {
            if (Failures.Count < MaxTrackedAddresses) return;
            foreach (var kvp in Failures)
                if (now - kvp.Value.WindowStart >= Window) Failures.TryRemove(kvp.Key, out _);
            // All entries are still in their window, so evict oldest first: with 1024 entries,
            // 1024 - 1024 + 1 = 1 is removed, leaving room for the incoming address.
            if (Failures.Count >= MaxTrackedAddresses)
            {
                // Still full: drop the oldest-window entries until there is room.
                foreach (var kvp in System.Linq.Enumerable.OrderBy(Failures, kvp => kvp.Value.WindowStart)
                    .Take(Failures.Count - MaxTrackedAddresses + 1))
                {
                    Failures.TryRemove(kvp.Key, out _);
                }
            }
        }
    }
}
