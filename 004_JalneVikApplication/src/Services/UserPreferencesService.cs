/*
 * Stores per-user preferences as one JSON object serialized into the user's Preferences column.
 * Reads come from the signed-in user that the auth service already holds, without a database call.
 * Writes open a fresh context and rewrite the whole JSON document inside a transaction. After
 * commit, the result is copied onto the in-memory signed-in user when it is the same account, so
 * later reads see it, and a change notification is sent. Writing for another user is limited to
 * one key and a fixed set of values.
 */
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using PB = Localization.Messages;

namespace JalneVik.Application.Services;

public class UserPreferencesService : IUserPreferencesService
{
    private readonly IDbContextFactory<JalneVikDbContext> _dbFactory;
    private readonly IAuthService _authService;
    private readonly INetworkChangeNotifier _changeNotifier;
    /// <summary>
    /// The comparison ignores case, so an upper-case value passes here; SetPreferenceForUserAsync
    /// then stores it lower-cased.
    /// </summary>
    private static readonly HashSet<string> AllowedValues = new(StringComparer.OrdinalIgnoreCase)
    {
        PB.Ed(),
        PB.Ee(),
        PB.EE(),
    };

    public UserPreferencesService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuthService authService,
        INetworkChangeNotifier changeNotifier)
    {
        _dbFactory = contextFactory;
        _authService = authService;
        _changeNotifier = changeNotifier;
    }

    private static JsonObject Parse(string? raw)
    {
        // Blank text, malformed JSON or JSON that is not an object all yield an empty object, so
        // the next save starts from nothing and drops that text.
        if (string.IsNullOrWhiteSpace(raw)) return new JsonObject();
        try
        {
            return JsonNode.Parse(raw) as JsonObject ?? new JsonObject();
        }
        catch
        {
            return new JsonObject();
        }
    }

    public Task<string?> GetPreferenceAsync(string key)
    {
        var user = _authService.CurrentUser;
        if (user == null) return Task.FromResult<string?>(null);
        // Gives null for a missing key or when no user is signed in; a stored string node reads
        // back as its plain text.
        var node = Parse(user.Preferences)[key];
        return Task.FromResult(node?.ToString());
    }

    /// <summary>
    /// Any value is stored as its ToString text; null becomes an empty string rather than removing
    /// the key.
    /// </summary>
    public Task SetPreferenceAsync<T>(string key, T value) =>
        SetPreferenceAsync(key, value?.ToString() ?? string.Empty);

    public Task SetPreferenceAsync(string key, string value)
    {
        var target = _authService.CurrentUser
            ?? throw UserErrors.WithText(new UnauthorizedAccessException(PB.FP()), PB.bM());
        return SaveAsync(target.Id, key, value);
    }

    public Task SetPreferenceForUserAsync(int userId, string key, string value)
    {
        // Only one key may be set for another user, and the match is ordinal, so a key spelled
        // with different case is rejected.
        if (!string.Equals(key, PB.Fp(), StringComparison.Ordinal))
        {
            throw new UnauthorizedAccessException(PB.FQ());
        }

        if (string.IsNullOrWhiteSpace(value) || !AllowedValues.Contains(value))
        {
            throw new ArgumentException(PB.Fq(), PB.FR());
        }

        // Lower-casing after the case-insensitive check keeps stored values in one form, e.g.
        // "DARK" is saved as "dark".
        return SaveAsync(userId, PB.Fp(), value.ToLowerInvariant());
    }

    private async Task SaveAsync(int userId, string key, string value)
    {
        var currentUser = _authService.CurrentUser;
        await using var context = await _dbFactory.CreateDbContextAsync();
        await using var tx = await context.Database.BeginTransactionAsync();
        var committed = false;

        try
        {
            var user = await context.Users.FindAsync(userId);
            if (user == null)
            {
                // An unknown user id is a no-op: nothing is saved and no notification is sent.
                await tx.RollbackAsync();
                return;
            }

            var prefs = Parse(user.Preferences);
            prefs[key] = value;
            // The whole document is replaced, so other keys survive only because they were parsed
            // back in above.
            user.Preferences = prefs.ToJsonString();

            await context.SaveChangesAsync();
            await tx.CommitAsync();
            committed = true;

            if (currentUser != null && currentUser.Id == userId)
            {
                currentUser.Preferences = user.Preferences;
            }

            // This runs only after the commit succeeds, so listeners never hear of a change that
            // was rolled back.
            await _changeNotifier.NotifyUserPreferenceChangedAsync(userId, key, value);
        }
        catch
        {
            if (!committed) await tx.RollbackAsync();
            throw;
        }
    }
}
