using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

/// <summary>
/// Endpoints for uploading (admins or the Settings.Manage permission only) and
/// downloading (anonymous) the company logo.
///
/// Images are kept as a separate file on disk under this process's own
/// LocalApplicationData branding folder.
/// </summary>
internal static class BrandingLogoEndpoints
{
    /// <summary>Extensions accepted on upload.</summary>
    private static readonly string[] AllowedExtensions =
        [".png", ".jpg", ".jpeg", ".webp", ".bmp", ".gif"];

    /// <summary>
    /// Adds this module's two routes to <paramref name="app"/>.
    ///
    /// POST /api/branding/logo: raw uploaded bytes (at most 5 MB), with the file's extension
    /// passed as the ext parameter rather than taken from the uploaded
    /// filename or forced to one type. Returns the path the settings service
    /// wrote the file to.
    ///
    /// GET /api/branding/{fileName}: serves that same file back byte-for-byte.
    /// fileName is restricted to a strict character check here rather than
    /// passed straight through to Path.Combine, so a crafted name can't
    /// escape the branding folder with ../ segments.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        app.MapPost("/api/branding/logo", async (HttpRequest request, string ext) =>
        {
            var auth = appServices.GetRequiredService<IAuthService>();
            var user = auth.CurrentUser;
            if (user is null || !user.IsActive
                || (!user.IsAdmin && !auth.HasPermission(user, "Settings.Manage")))
                return Results.Json(new { Error = appServices.GetRequiredService<JalneVik.Core.Interfaces.IStringLocalizer>().Get("Settings_Legacy_230") }, statusCode: 403);

            if (string.IsNullOrWhiteSpace(ext))
                return Results.BadRequest();

            var normalizedExt = ext.StartsWith(".") ? ext : "." + ext;
            if (Array.IndexOf(AllowedExtensions, normalizedExt.ToLowerInvariant()) < 0)
                return Results.BadRequest();

            var (bytes, tooLarge) = await RequestBodyLimits.ReadBoundedBytesAsync(request, RequestBodyLimits.MaxBrandingBytes);
            if (tooLarge)
                return Results.Json(new { Error = appServices.GetRequiredService<JalneVik.Core.Interfaces.IStringLocalizer>().Get("NetErr_FileTooLarge") }, statusCode: 413);
            if (bytes is null || bytes.Length == 0) return Results.BadRequest();

            var settings = appServices.GetRequiredService<ISettingsService>();
            var serverPath = await settings.SaveLogoAsync(bytes, normalizedExt);
            return Results.Ok(new { path = serverPath });
        });

        app.MapGet("/api/branding/{fileName}", (string fileName) =>
        {
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(['/', '\\']) >= 0 || fileName.Contains("..") || Path.IsPathRooted(fileName))
                return Results.BadRequest();

            var root = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalneVik", "branding");
            var target = Path.Combine(root, fileName);
            if (!File.Exists(target)) return Results.NotFound();

            var contentType = Path.GetExtension(target).ToLowerInvariant() switch
            {
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".gif" => "image/gif",
                ".bmp" => "image/bmp",
                ".webp" => "image/webp",
                _ => "application/octet-stream"
            };
            return Results.File(File.ReadAllBytes(target), contentType);
        });
    }
}
