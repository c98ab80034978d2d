/*
 * Serves shared settings as plain string values: GET reads one key and POST writes one, and both
 * refuse device-only keys with a localized 403. Writes require a user reported by IAuthService.
 * Without one, only three bootstrap keys may be written, and two of those only while their stored
 * value is still blank.
 */
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;

namespace JalneVik.Server;

/// <summary>
/// مسارات المزامنة للإعدادات العامة كسلسلة (اللغة أولاً).
/// </summary>
internal static class SettingsEndpoints
{
    /// <summary>
    /// appServices is captured by both handlers and supplies the settings, auth and localizer
    /// services on each call.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var g = app.MapGroup("/api/settings");

        g.MapGet("/{key}", async (string key) =>
        {
            // Whitespace-only keys get 400; the device-only check below trims the key, so a padded
            // device key is refused the same way as an exact one.
            if (string.IsNullOrWhiteSpace(key)) return Results.BadRequest();
            if (DeviceOnlySettingsKeys.Keys.Contains(key.Trim()))
                return Results.Json(
                    new { Error = appServices.GetRequiredService<IStringLocalizer>().Get("NetErr_DeviceSetting") },
                    statusCode: 403);
            var svc = appServices.GetRequiredService<ISettingsService>();
            var v = await svc.GetSettingAsync(key);
            // Only a null stored value maps to 404; an empty string is returned with 200.
            return v is null ? Results.NotFound() : Results.Ok(v);
        });

        g.MapPost("/", async (SetSettingRequest r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Key)) return Results.BadRequest();
            var key = r.Key.Trim();
            if (DeviceOnlySettingsKeys.Keys.Contains(key))
                return Results.Json(
                    new { Error = appServices.GetRequiredService<IStringLocalizer>().Get("NetErr_DeviceSetting") },
                    statusCode: 403);
            var auth = appServices.GetRequiredService<IAuthService>();
            // App_Language passes straight through to the write; Business_Type and
            // Clothing_CatalogDefaultsSeeded get the extra check below.
            if (auth.CurrentUser is null)
            {
                if (!string.Equals(key, "App_Language", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(key, "Business_Type", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(key, "Clothing_CatalogDefaultsSeeded", StringComparison.OrdinalIgnoreCase))
                    return Results.Json(
                        new { Error = appServices.GetRequiredService<IStringLocalizer>().Get("Network_SignInAgain") },
                        statusCode: 403);

                // Bootstrap keys may be set without sign-in only while they are still empty.
                // مفاتيح التهيئة تُضبط دون تسجيل دخول فقط ما دامت فارغة.
                var bootstrapTrack = string.Equals(key, "Business_Type", StringComparison.OrdinalIgnoreCase)
                    ? "Business_Type"
                    : string.Equals(key, "Clothing_CatalogDefaultsSeeded", StringComparison.OrdinalIgnoreCase)
                        ? "Clothing_CatalogDefaultsSeeded"
                        : null;
                // bootstrapTrack maps a case-variant key to its canonical name for the read, so
                // "business_type" reads "Business_Type". A non-blank stored value refuses the
                // anonymous write with 403, and a blank one lets it proceed. App_Language yields
                // null and skips this check.
                if (bootstrapTrack != null)
                {
                    var alreadyBootstrapped = !string.IsNullOrWhiteSpace(
                        await appServices.GetRequiredService<ISettingsService>().GetSettingAsync(bootstrapTrack));
                    if (alreadyBootstrapped)
                        return Results.Json(
                            new { Error = appServices.GetRequiredService<IStringLocalizer>().Get("Network_SignInAgain") },
                            statusCode: 403);
                }
            }
            var svc = appServices.GetRequiredService<ISettingsService>();
            // r.Value is stored exactly as received, with no trimming or null check here.
            await svc.SetSettingAsync(key, r.Value);
            return Results.Ok();
        });
    }
}

/// <summary>
/// Both members bind from the POST's JSON body; the handler trims Key before any check or write.
/// </summary>
internal record SetSettingRequest(string Key, string Value);
