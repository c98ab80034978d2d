/*
 * Exposes preference endpoints under /api/user-preferences. They read a value by key, set a value
 * without a user id, or set a value for a given user id. The per-user route accepts only the
 * App_Language key with the values ar, fr or en, matched case-insensitively. Any other key gets a
 * localized 403 JSON message and a bad value gets a localized 400, both before the service is
 * resolved.
 */
using Microsoft.AspNetCore.Mvc;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;

namespace JalneVik.Server
{
    internal static class UserPreferencesEndpoints
    {
        public static void Map(WebApplication app, IServiceProvider appServices)
        {
            var group = app.MapGroup("/api/user-preferences");

            group.MapGet("/{key}", async (string key) =>
            {
                var service = appServices.GetRequiredService<IUserPreferencesService>();
                var value = await service.GetPreferenceAsync(key);
                // A null value means no stored preference and returns 404.
                return value == null ? Results.NotFound() : Results.Ok(value);
            });

            group.MapPost("/", async ([FromBody] SetUserPreferenceRequest r) =>
            {
                var service = appServices.GetRequiredService<IUserPreferencesService>();
                // No user id is passed here, so which user's preference is written depends on the
                // service.
                await service.SetPreferenceAsync(r.Key, r.Value);
                return Results.Ok();
            });

            group.MapPost("/for-user", async ([FromBody] SetUserPreferenceForUserRequest r) =>
            {
                // The key match is ordinal and case-sensitive, so "app_language" is rejected with
                // 403.
                if (!string.Equals(r.Key, "App_Language", StringComparison.Ordinal))
                {
                    var localizer = appServices.GetRequiredService<IStringLocalizer>();
                    return Results.Json(new { message = localizer.Get("NetErr_LanguageOnly") }, statusCode: 403);
                }
                // The whitespace check runs first, so Equals is never called on a null Value. "EN"
                // passes and is stored unchanged.
                if (string.IsNullOrWhiteSpace(r.Value) ||
                    (!r.Value.Equals("ar", StringComparison.OrdinalIgnoreCase) &&
                     !r.Value.Equals("fr", StringComparison.OrdinalIgnoreCase) &&
                     !r.Value.Equals("en", StringComparison.OrdinalIgnoreCase)))
                {
                    var localizer = appServices.GetRequiredService<IStringLocalizer>();
                    return Results.BadRequest(new { message = localizer.Get("NetErr_Language") });
                }
                var service = appServices.GetRequiredService<IUserPreferencesService>();
                await service.SetPreferenceForUserAsync(r.UserId, r.Key, r.Value);
                return Results.Ok();
            });
        }
    }

    internal record SetUserPreferenceRequest(string Key, string Value);
    internal record SetUserPreferenceForUserRequest(int UserId, string Key, string Value);
}
