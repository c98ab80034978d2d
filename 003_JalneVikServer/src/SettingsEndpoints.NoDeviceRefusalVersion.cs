/*
 * Serves reads and writes of key/value settings under /api/settings through ISettingsService.
 * Reads are open to anyone, and writes are open to any signed-in user. A caller with no current
 * user may set only three first-run keys, and two of those only while their stored value is null,
 * empty or whitespace.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;

namespace JalneVik.Server;

internal record SetSettingRequest(string Key, string Value);

internal static class SettingsEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/settings");

        group.MapGet("/{key}", async (string key) =>
        {
            var svc = appServices.GetRequiredService<ISettingsService>();
            var value = await svc.GetSettingAsync(key);
            // Only a null value becomes 404; an empty string is still returned as 200.
            return value is null ? Results.NotFound() : Results.Ok(value);
        });

        group.MapPost("/", async (SetSettingRequest req) =>
        {
            var auth = appServices.GetRequiredService<IAuthService>();
            // Signed-in callers skip every check below and may set any key.
            if (auth.CurrentUser is null)
            {
                // Without a user, only App_Language, Business_Type and
                // Clothing_CatalogDefaultsSeeded are accepted, compared without regard to case.
                // Any other key answers 403 with a localized message.
                if (!string.Equals(req.Key, "App_Language", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(req.Key, "Business_Type", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(req.Key, "Clothing_CatalogDefaultsSeeded", StringComparison.OrdinalIgnoreCase))
                    return Results.Json(
                        new { Error = appServices.GetRequiredService<IStringLocalizer>().Get("Network_SignInAgain") },
                        statusCode: 403);

                // Bootstrap keys may be set without sign-in only while they are still empty.
                var bootstrapTrack = string.Equals(req.Key, "Business_Type", StringComparison.OrdinalIgnoreCase)
                    ? "Business_Type"
                    : string.Equals(req.Key, "Clothing_CatalogDefaultsSeeded", StringComparison.OrdinalIgnoreCase)
                        ? "Clothing_CatalogDefaultsSeeded"
                        : null;
                // bootstrapTrack is null for App_Language, so that key can be changed without
                // sign-in at any time. The other two are read back under their canonical spelling,
                // so a request for "business_type" checks the stored "Business_Type".
                if (bootstrapTrack != null)
                {
                    // Any stored value that is not blank counts as already set, so the unsigned
                    // write is refused with 403.
                    var alreadyBootstrapped = !string.IsNullOrWhiteSpace(
                        await appServices.GetRequiredService<ISettingsService>().GetSettingAsync(bootstrapTrack));
                    if (alreadyBootstrapped)
                        return Results.Json(
                            new { Error = appServices.GetRequiredService<IStringLocalizer>().Get("Network_SignInAgain") },
                            statusCode: 403);
                }
            }
            var svc = appServices.GetRequiredService<ISettingsService>();
            await svc.SetSettingAsync(req.Key, req.Value);
            return Results.Ok();
        });
    }
}
