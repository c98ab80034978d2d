using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

/// <summary>
/// Anonymous endpoints for uploading and downloading the company logo.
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
    /// POST /api/branding/logo: raw uploaded bytes, with the file's extension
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
            if (string.IsNullOrWhiteSpace(ext))
                return Results.BadRequest();

            var normalizedExt = ext.StartsWith(".") ? ext : "." + ext;
            if (Array.IndexOf(AllowedExtensions, normalizedExt.ToLowerInvariant()) < 0)
                return Results.BadRequest();

            using var ms = new MemoryStream();
            await request.Body.CopyToAsync(ms);
            var bytes = ms.ToArray();
            if (bytes.Length == 0) return Results.BadRequest();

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
