using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Security.Claims;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using BCrypt.Net;

namespace JalneVik.Application.Services;

/// <summary>
/// Translation keys for user-facing service errors. The key travels in exception Data so the thrower
/// stays I/O-free; callers map key-to-text through a localize function. The base message is the
/// already-formatted text.
/// </summary>
public static partial class UserErrors
{
    private const string TextKey = "JalneVik.TextKey";
    private const string TextArgs = "JalneVik.TextArgs";

    public static T WithText<T>(this T exception, string key, params object[] args) where T : Exception
    {
        exception.Data[TextKey] = key;
        exception.Data[TextArgs] = args;
        return exception;
    }

    /// <summary>
    /// Resolves an exception to a localized message by its translation key (plain message fallback when
    /// the key has no translation). Returns null for exceptions without a key.
    /// </summary>
    public static string? Translate(Exception exception, Func<string, string> localize)
    {
        // Exceptions never tagged through WithText return null here, so callers can fall back to
        // their own handling.
        if (exception.Data[TextKey] is not string key) return null;
        var template = localize(key);
        // A localizer that echoes the key back, or returns nothing, is treated as having no
        // translation, and the already-formatted Message is used instead.
        if (string.IsNullOrEmpty(template) || template == key) return exception.Message;
        // Arguments are those captured by WithText; a missing array formats with none, so a
        // template with placeholders would throw FormatException.
        return string.Format(template, exception.Data[TextArgs] as object[] ?? Array.Empty<object>());
    }
}

/// <summary>
/// Persists per-user UI preferences into the existing user.Preferences JSON object.
/// </summary>
public partial class UserPreferencesService : IUserPreferencesService
{
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuthService _authService;
    private readonly INetworkChangeNotifier _changeNotifier;

    public UserPreferencesService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuthService authService,
        INetworkChangeNotifier changeNotifier)
    {
        _contextFactory = contextFactory;
        _authService = authService;
        _changeNotifier = changeNotifier;
    }

    private static System.Text.Json.Nodes.JsonObject Parse(string raw)
    {
        if (string.IsNullOrWhiteSpace(raw)) return new System.Text.Json.Nodes.JsonObject();
        // Malformed JSON or a non-object root such as an array yields an empty object, so the next
        // write replaces the stored value with only the new key.
        try { return (System.Text.Json.Nodes.JsonNode.Parse(raw) as System.Text.Json.Nodes.JsonObject) ?? new System.Text.Json.Nodes.JsonObject(); }
        catch { return new System.Text.Json.Nodes.JsonObject(); }
    }

    public Task<string?> GetPreferenceAsync(string key)
    {
        var user = _authService.CurrentUser;
        if (user == null) return Task.FromResult<string?>(null);

        // Reads the session's in-memory copy of the user, not the database; the write path keeps
        // that copy in sync.
        var obj = Parse(user.Preferences);
        return Task.FromResult(obj.TryGetPropertyValue(key, out var node) && node != null ? node.ToString() : null);
    }

    /// <summary>
    /// Null becomes an empty string; other values are stored as their ToString text.
    /// </summary>
    public Task SetPreferenceAsync<T>(string key, T value) => SetPreferenceAsync(key, value?.ToString() ?? string.Empty);

    public Task SetPreferenceAsync(string key, string value)
    {
        var user = _authService.CurrentUser ?? throw new UnauthorizedAccessException(AuthStrings.UserNotInSession);
        return PersistPreferenceAsync(user.Id, key, value);
    }

    private static readonly HashSet<string> AllowedThemeModes = new(StringComparer.OrdinalIgnoreCase) { ThemeModes.Light, ThemeModes.Dark, ThemeModes.System };

    public Task SetPreferenceForUserAsync(int userId, string key, string value)
    {
        // Only the self-service theme pref is writable via this entry point; anything else is
        // rejected so callers can't pollute arbitrary user.Preferences keys.
        if (!string.Equals(key, PreferenceKeys.ThemeMode, StringComparison.Ordinal))
            throw new UnauthorizedAccessException(AuthStrings.OnlyThemeSettableHere);

        // Whitelist the value too, so arbitrary payloads can't be stuffed into the
        // user's persisted preferences JSON blob.
        if (string.IsNullOrWhiteSpace(value) || !AllowedThemeModes.Contains(value))
            throw new ArgumentException(AuthStrings.InvalidThemeMode, nameof(value));

        // The set matches any casing, so the value is stored lowercased: "Dark" is persisted as
        // "dark".
        return PersistPreferenceAsync(userId, PreferenceKeys.ThemeMode, value.ToLowerInvariant());
    }

    /// <summary>
    /// Shared read-modify-write of User.Preferences + broadcast.
    /// </summary>
    private async Task PersistPreferenceAsync(int userId, string key, string value)
    {
        // The session user is captured so its cached Preferences can be updated after the commit.
        var user = _authService.CurrentUser;

        await using var context = await _contextFactory.CreateDbContextAsync();
        await using var transaction = await context.Database.BeginTransactionAsync();

        var committed = false;
        try
        {
            var targetUser = await context.Users.FindAsync(userId);
            if (targetUser == null)
            {
                // An unknown user id is a silent no-op, with nothing saved and nothing broadcast.
                await transaction.RollbackAsync();
                return;
            }

            var obj = Parse(targetUser.Preferences);
            obj[key] = value;
            targetUser.Preferences = obj.ToJsonString();

            await context.SaveChangesAsync();
            await transaction.CommitAsync();
            committed = true;

            // Only when the target is the session's own user, so GetPreferenceAsync sees the new
            // value without reloading.
            if (user != null && user.Id == userId) user.Preferences = targetUser.Preferences;

            // The broadcast runs only after a successful commit, so listeners never hear of an
            // unsaved change.
            await _changeNotifier.NotifyUserPreferenceChangedAsync(userId, key, value);
        }
        catch (Exception)
        {
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }
}

/// <summary>
/// Per-operation current-user carrier. Outside a request scope there is one ambient user, refreshed per
/// login/request. The server additionally enters a per-request scope (<see cref="EnterHttpRequestScope"/>)
/// so the authenticated user is confined to that request.
/// </summary>
public class UserSession : IUserSession
{
    /// <summary>
    /// Ambient current user. During an HTTP-request scope it is a scope-local slot (so concurrent requests are
    /// isolated); otherwise the plain field.
    /// </summary>
    private static readonly AsyncLocal<RequestScope?> RequestUser = new();
    public User? CurrentUser
    {
        // Outside a request scope, reads and writes use this instance's field.
        get => RequestUser.Value is { } s ? s.User : _fallbackUser;
        set { if (RequestUser.Value is { } s) s.User = value; else _fallbackUser = value; }
    }

    private User? _fallbackUser;
    public string? SessionToken { get; set; }

    /// <summary>
    /// Server-only: revokes every live session of a user. Static + no-op default when no revoker is registered.
    /// </summary>
    private static Action<int>? _revokeUser;
    /// <summary>
    /// A later registration replaces the earlier one.
    /// </summary>
    public static void RegisterSessionRevoker(Action<int> revoker) => _revokeUser = revoker;
    public static void RevokeUserSessions(int userId) => _revokeUser?.Invoke(userId);

    /// <summary>
    /// Confines <see cref="CurrentUser"/> to this HTTP request until the returned handle is disposed.
    /// </summary>
    public static IDisposable EnterHttpRequestScope(User? user)
    {
        // The scope is a mutable box, so a CurrentUser set deep in an awaited call is seen by the
        // whole request; reassigning the AsyncLocal itself would not flow back to callers.
        RequestUser.Value = new RequestScope { User = user };
        return new RequestScopeExit();
    }
    private sealed class RequestScope { public User? User; }
    /// <summary>
    /// After disposal CurrentUser falls back to the instance field.
    /// </summary>
    private sealed class RequestScopeExit : IDisposable { public void Dispose() => RequestUser.Value = null; }
}
