using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace JalneVik.Server;

/// <summary>
/// Maps issued <c>X-Session-Token</c> values to a user id for server-side endpoint authz.
/// HTTP clients send it as a standard <c>X-Session-Token</c> header so the
/// per-request middleware can hydrate
/// <see cref="JalneVik.Application.Services.UserSession.EnterHttpRequestScope"/>.
///
/// Tokens idle for more than <see cref="IdleTtl"/> are considered expired and
/// removed lazily on lookup. There is no hard expiry — an active session
/// stays logged in indefinitely.
/// </summary>
internal static class SessionTokenStore
{
    private sealed class Entry
    {
        public required int UserId { get; init; }
        public DateTime LastSeenUtc { get; set; }
    }

    private static readonly ConcurrentDictionary<string, Entry> Tokens = new();
    private static readonly TimeSpan IdleTtl = TimeSpan.FromHours(12);

    /// <summary>Issue a new opaque token for the given user id.</summary>
    public static string IssueToken(int userId)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        Tokens[token] = new Entry
        {
            UserId = userId,
            LastSeenUtc = DateTime.UtcNow,
        };
        return token;
    }

    /// <summary>
    /// Resolve a token to its user id. Returns <c>null</c> when the token is
    /// unknown or has been idle for longer than <see cref="IdleTtl"/>; expired
    /// entries are removed on access. Successful resolution touches the entry's
    /// <c>LastSeenUtc</c> so active sessions stay alive indefinitely.
    /// </summary>
    public static int? ResolveAndTouch(string? token)
    {
        if (string.IsNullOrEmpty(token) || !Tokens.TryGetValue(token, out var entry))
        {
            return null;
        }

        if (DateTime.UtcNow - entry.LastSeenUtc > IdleTtl)
        {
            Tokens.TryRemove(token, out _);
            return null;
        }

        entry.LastSeenUtc = DateTime.UtcNow;
        return entry.UserId;
    }

    /// <summary>Explicitly remove a token (e.g. on logout).</summary>
    public static void Revoke(string? token)
    {
        if (!string.IsNullOrEmpty(token))
        {
            Tokens.TryRemove(token, out _);
        }
    }
}
