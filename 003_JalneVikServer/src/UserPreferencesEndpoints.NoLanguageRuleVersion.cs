/*
 * Maps get-and-set endpoints for user preferences under /api/user-preferences, each resolving
 * IUserPreferencesService from the provider given to Map.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

internal static class UserPreferencesEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/user-preferences");

        group.MapGet("/{key}", async (string key) =>
        {
            var service = appServices.GetRequiredService<IUserPreferencesService>();
            var value = await service.GetPreferenceAsync(key);
            // A null value from the service becomes 404; any other value, even an empty string, is
            // returned with 200.
            return value is null ? Results.NotFound() : Results.Ok(value);
        });

        group.MapPost("/", async (SetUserPreferenceRequest r) =>
        {
            var service = appServices.GetRequiredService<IUserPreferencesService>();
            await service.SetPreferenceAsync(r.Key, r.Value);
            return Results.Ok();
        });

        group.MapPost("/for-user", async (SetUserPreferenceForUserRequest r) =>
        {
            // Only the exact, case-sensitive key App_Language is accepted; for example,
            // app_language gets 400 before the service is resolved or any value is written.
            if (!string.Equals(r.Key, "App_Language", StringComparison.Ordinal))
                return Results.BadRequest();
            var service = appServices.GetRequiredService<IUserPreferencesService>();
            await service.SetPreferenceForUserAsync(r.UserId, r.Key, r.Value);
            return Results.Ok();
        });
    }
}

internal record SetUserPreferenceRequest(string Key, string Value);
internal record SetUserPreferenceForUserRequest(int UserId, string Key, string Value);
