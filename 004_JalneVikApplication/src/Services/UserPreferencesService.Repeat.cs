using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// Stores per-user preferences as one JSON object in the user's Preferences column and
    /// announces each saved change to the other computers.
    /// </summary>
    public class UserPreferencesService : IUserPreferencesService
    {
        private readonly IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext> _contextFactory;
        private readonly IAuthService _authService;
        private readonly INetworkChangeNotifier _changeNotifier;

        public UserPreferencesService(IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext> contextFactory, IAuthService authService, INetworkChangeNotifier changeNotifier)
        {
            _contextFactory = contextFactory;
            _authService = authService;
            _changeNotifier = changeNotifier;
        }

        // One place that turns whatever was stored in Preferences into a usable object.
        // An empty, unreadable or non-object JSON body all count as "no preferences yet"
        // rather than an error, because every reader here wants a default anyway.
        private static JsonObject ParsePreferences(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return new JsonObject();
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
            if (user is null)
                return Task.FromResult<string?>(null);

            var json = ParsePreferences(user.Preferences);
            // A stored JSON string comes back through ToString, so it is the bare text; a number
            // or object comes back as its JSON text.
            return Task.FromResult<string?>(json.TryGetPropertyValue(key, out var node) && node is not null
                ? node.ToString()
                : null);
        }

        public Task<T?> GetPreferenceAsync<T>(string key, T? defaultValue = default)
        {
            var user = _authService.CurrentUser;
            if (user is null)
                return Task.FromResult(defaultValue);

            var json = ParsePreferences(user.Preferences);
            // A missing key and a stored JSON null both give the caller's default.
            if (!json.TryGetPropertyValue(key, out var node) || node is null)
                return Task.FromResult(defaultValue);

            try
            {
                // A value of the wrong JSON kind for T throws here and is read again as text below,
                // falling back to the default when that text does not convert either.
                return Task.FromResult(node.GetValue<T>());
            }
            catch
            {
                // A value saved as text by the generic setter is converted back to T here.
                try
                {
                    return Task.FromResult((T?)Convert.ChangeType(node.GetValue<string>(), Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)));
                }
                catch
                {
                    return Task.FromResult(defaultValue);
                }
            }
        }

        public Task SetPreferenceAsync<T>(string key, T value)
        {
            // Null is stored as an empty string, and the value is always saved as text, so a later
            // typed read of T must cope with a string node.
            return SetPreferenceAsync(key, value?.ToString() ?? string.Empty);
        }

        public Task SetPreferenceAsync(string key, string value)
        {
            // Writing for "the current user" without a session is an error, whereas reading
            // without one just returns the default.
            var user = _authService.CurrentUser
                ?? throw new UnauthorizedAccessException("No current user logged in.");
            return SavePreferenceAsync(user.Id, key, value);
        }

        public Task SetPreferenceForUserAsync(int userId, string key, string value)
        {
            return SavePreferenceAsync(userId, key, value);
        }

        // Runs the whole read-modify-write inside one transaction, so a failed save
        // leaves the stored preferences untouched.
        private async Task SavePreferenceAsync(int userId, string key, string value)
        {
            // Captured before the context is created so the session copy can be refreshed after
            // commit.
            var sessionUser = _authService.CurrentUser;
            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
            var committed = false;
            try
            {
                var user = await context.Users.FindAsync(userId);
                // An unknown user id is ignored quietly, and no notification is sent.
                if (user is null)
                {
                    await transaction.RollbackAsync();
                    return;
                }

                var json = ParsePreferences(user.Preferences);
                json[key] = value;
                user.Preferences = json.ToJsonString();

                await context.SaveChangesAsync();
                await transaction.CommitAsync();
                committed = true;

                // Keep the session's copy of this user in step, so a later
                // GetPreferenceAsync in the same session sees the new value.
                if (sessionUser is not null && sessionUser.Id == userId)
                    sessionUser.Preferences = user.Preferences;

                // Sent only after commit, so other registers never hear of a value that was rolled
                // back.
                await _changeNotifier.NotifyUserPreferenceChangedAsync(userId, key, value);
            }
            catch
            {
                if (!committed)
                    await transaction.RollbackAsync();
                throw;
            }
        }
    }
}
