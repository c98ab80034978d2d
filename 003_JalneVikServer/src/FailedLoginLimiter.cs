using System.Collections.Concurrent;

namespace JalneVik.Server;

/// <summary>
/// Bounds staff-PIN login attempts per account and, more coarsely, per client address. PINs are
/// essentially low-entropy passwords, so without a cooldown an attacker who can reach
/// the service could brute-force them. State is in-memory and static, so it is shared across
/// all callers.
/// <para/>This is a brute-force deterrent, not an authorization control: it is keyed on a
/// client-supplied address, so it throttles per account/address rather than per real caller.
/// </summary>
internal static class FailedLoginLimiter
{
    /// <summary>A PIN that carries this many failures inside one window is refused further attempts.</summary>
    public const int MaxFailuresPerAccount = 5;

    /// <summary>An address that carries this many failures (across any account) inside one window is
    /// refused further attempts.</summary>
    public const int MaxFailuresPerAddress = 15;

    /// <summary>Roughly how many failure entries a dictionary may hold before stale ones are pruned.</summary>
    public const int MaxTrackedEntries = 1024;

    /// <summary>
    /// Counts reset once this long has passed since an entry's WindowStart; a lockout also lasts
    /// this long, counted from the failure that reached the limit.
    /// </summary>
    private static readonly TimeSpan Window = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Keyed by address and user together, so one account's failures from two addresses are counted
    /// separately.
    /// </summary>
    private static readonly ConcurrentDictionary<(string Address, int UserId), (int Count, DateTime WindowStart)>
        AccountFailures = new();

    private static readonly ConcurrentDictionary<string, (int Count, DateTime WindowStart)>
        AddressFailures = new();

    // Guards the in-flight admission counters atomically with the failure-window check.
    private static readonly object Gate = new();

    // "Possible" failures: attempts admitted but not yet concluded (counted toward each limit).
    private static readonly Dictionary<(string, int), int> AccountInFlight = new();
    private static readonly Dictionary<string, int> AddressInFlight = new();

    /// <summary>
    /// Atomically admits one in-flight attempt if the account and address are both below their limits
    /// (failures plus currently in-flight attempts). Returns false when saturated.
    /// </summary>
    public static bool TryEnter(string address, int userId)
    {
        // The limit check and the increment share one lock; without it two callers could both see
        // 4 of 5 and both be admitted.
        lock (Gate)
        {
            // This also drops expired failure entries, so the counts read below belong to the
            // current window.
            if (IsBlocked(address, userId)) return false;

            var accountInFlight = AccountInFlight.GetValueOrDefault((address, userId));
            var addressInFlight = AddressInFlight.GetValueOrDefault(address);

            var accountFailures = AccountFailures.TryGetValue((address, userId), out var af) ? af.Count : 0;
            var addressFailures = AddressFailures.TryGetValue(address, out var xf) ? xf.Count : 0;

            // In-flight attempts count as possible failures. For example, 3 failures plus 2 in
            // flight already reaches 5, so a sixth concurrent attempt is refused.
            if (accountFailures + accountInFlight >= MaxFailuresPerAccount
                || addressFailures + addressInFlight >= MaxFailuresPerAddress)
            {
                return false;
            }

            AccountInFlight[(address, userId)] = accountInFlight + 1;
            AddressInFlight[address] = addressInFlight + 1;
            return true;
        }
    }

    /// <summary>
    /// Call once for each attempt TryEnter admitted, after its outcome is recorded; a key absent
    /// from the counters is ignored.
    /// </summary>
    public static void Leave(string address, int userId)
    {
        lock (Gate)
        {
            if (AccountInFlight.TryGetValue((address, userId), out var a))
            {
                // Entries are removed at zero so the in-flight maps hold only keys with live
                // attempts.
                if (a <= 1) AccountInFlight.Remove((address, userId)); else AccountInFlight[(address, userId)] = a - 1;
            }
            if (AddressInFlight.TryGetValue(address, out var x))
            {
                if (x <= 1) AddressInFlight.Remove(address); else AddressInFlight[address] = x - 1;
            }
        }
    }

    /// <summary>True when this address has exhausted its allowance (per-account or per-address).</summary>
    public static bool IsBlocked(string address, int userId)
    {
        var now = DateTime.UtcNow;

        if (AccountFailures.TryGetValue((address, userId), out var account))
        {
            // An expired entry is removed here rather than reset, so the next failure starts a
            // fresh window.
            if (now - account.WindowStart >= Window) AccountFailures.TryRemove((address, userId), out _);
            else if (account.Count >= MaxFailuresPerAccount) return true;
        }

        if (AddressFailures.TryGetValue(address, out var addr))
        {
            if (now - addr.WindowStart >= Window) AddressFailures.TryRemove(address, out _);
            else if (addr.Count >= MaxFailuresPerAddress) return true;
        }

        return false;
    }

    public static void Failed(string address, int userId)
    {
        var now = DateTime.UtcNow;
        PruneIfNeeded(AccountFailures, now);
        PruneIfNeeded(AddressFailures, now);

        // When a failure reaches the limit, WindowStart moves to now, so the block lasts a full
        // window from that failure. Five failures with the last at minute 4 stay blocked until
        // minute 9.
        AccountFailures.AddOrUpdate(
            (address, userId),
            _ => (1, now),
            (_, f) => now - f.WindowStart >= Window
                ? (1, now)
                : (f.Count + 1, f.Count + 1 >= MaxFailuresPerAccount ? now : f.WindowStart));

        AddressFailures.AddOrUpdate(
            address,
            _ => (1, now),
            (_, f) => now - f.WindowStart >= Window
                ? (1, now)
                : (f.Count + 1, f.Count + 1 >= MaxFailuresPerAddress ? now : f.WindowStart));
    }

    public static void Succeeded(string address, int userId)
    {
        // A good PIN clears the account's count; the address count decays with the rest of the window.
        AccountFailures.TryRemove((address, userId), out _);
    }

    /// <summary>Forgets all counters and in-flight admissions.</summary>
    public static void Clear()
    {
        AccountFailures.Clear();
        AddressFailures.Clear();
        // The concurrent maps are cleared without the lock; the in-flight maps are only touched
        // under it.
        lock (Gate)
        {
            AccountInFlight.Clear();
            AddressInFlight.Clear();
        }
    }

    /// <summary>
    /// Drops expired entries once a dictionary is near its bound; if every entry is still live (a burst
    /// from many distinct keys), evicts the oldest. Keeps memory bounded against key-spraying.
    /// </summary>
    private static void PruneIfNeeded<TKey>(
        ConcurrentDictionary<TKey, (int Count, DateTime WindowStart)> dict, DateTime now)
        where TKey : notnull
    {
        if (dict.Count < MaxTrackedEntries) return;

        foreach (var (key, value) in dict)
        {
            if (now - value.WindowStart >= Window) dict.TryRemove(key, out _);
        }

        // Everything left is still live, so the oldest entries by WindowStart are evicted.
        if (dict.Count >= MaxTrackedEntries)
        {
            // Evicting to one below the bound leaves room for the entry about to be added; 1024
            // live entries lose 1.
            var excess = dict.Count - MaxTrackedEntries + 1;
            foreach (var stale in dict.OrderBy(kvp => kvp.Value.WindowStart).Take(excess))
            {
                dict.TryRemove(stale.Key, out _);
            }
        }
    }
}
