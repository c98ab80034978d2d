using JalneVik.Application.Interfaces;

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
            return value is null ? Results.NotFound() : Results.Ok(value);
        });

        group.MapPost("/", async (SetSettingRequest req) =>
        {
            var svc = appServices.GetRequiredService<ISettingsService>();
            await svc.SetSettingAsync(req.Key, req.Value);
            return Results.Ok();
        });
    }
}
