using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace JalneVik.Server;

/// <summary>
/// Central store for web-session tokens (issue/revoke lifecycle + idle TTL).
/// Single-process only.
/// متجر مركزي لرموز جلسة الويب (إصدار/إلغاء + انتهاء الخمول). لعملية واحدة فقط.
/// </summary>
internal static class SessionTokenStore
{
    private sealed class Entry
    {
        /// <summary>Assigned at token issue; each entry is a new instance.</summary>
        public required int UserId;
        public DateTime LastSeenUtc;
    }

    private static readonly ConcurrentDictionary<string, Entry> Tokens = new();
    private static readonly TimeSpan IdleTtl = TimeSpan.FromHours(12);

    /// <summary>
    /// Issue a new random 32-character hex token for a user; when the store is large, idle tokens are purged first.
    /// يصدر توكن جديد عشوائي، ويحذف الرموز المنتهية أولاً عند امتلاء المتجر.
    /// </summary>
    public static string IssueToken(int userId)
    {
        var now = DateTime.UtcNow;
        if (Tokens.Count > 256)
        {
            foreach (var kv in Tokens)
            {
                if (now - kv.Value.LastSeenUtc > IdleTtl)
                    Tokens.TryRemove(kv.Key, out _);
            }
        }

        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        Tokens[token] = new Entry { UserId = userId, LastSeenUtc = now };
        return token;
    }

    /// <summary>
    /// Resolve a non-null bearer to a user id (and refresh idle timer), or null if invalid/expired/removed.
    /// يعيد معرّف المستخدم ويجدد مؤقت الخمول، أو null عند الرمز الخاطئ/المنتهي.
    /// </summary>
    public static int? ResolveAndTouch(string? token)
    {
        if (string.IsNullOrEmpty(token) || !Tokens.TryGetValue(token, out var e))
            return null;
        if (DateTime.UtcNow - e.LastSeenUtc > IdleTtl)
        {
            Tokens.TryRemove(token, out _);
            return null;
        }

        e.LastSeenUtc = DateTime.UtcNow;
        return e.UserId;
    }

    /// <summary>
    /// Explicitly revoke a token (logout / server-side invalidation).
    /// إلغاء صريح لرمز واحد (تسجيل خروج/إبطال).
    /// </summary>
    public static void Revoke(string? token)
    {
        if (!string.IsNullOrEmpty(token))
            Tokens.TryRemove(token, out _);
    }

    /// <summary>
    /// Revoke all tokens for a specific user (e.g. forced logout across devices).
    /// إلغاء جميع رموز مستخدم معيّن (خروج قسري من جميع الأجهزة).
    /// </summary>
    public static void RevokeForUser(int userId)
    {
        foreach (var (tok, entry) in Tokens)
        {
            if (entry.UserId == userId)
                Tokens.TryRemove(tok, out _);
        }
    }

    /// <summary>
    /// Clear the entire store (server shutdown or forced logout all).
    /// مسح المتجر بالكامل (إغلاق الخادم أو خروج قسري عام).
    /// </summary>
    public static void Clear() => Tokens.Clear();
}
