using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Core.Constants;
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

internal static class BrandingEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // Upload a logo. Body is raw image bytes. Admins or users with the
        // settings permission only. The extension is passed via the "ext"
        // query string and validated for safety (only allows known image
        // extensions; no path components).
        app.MapPost("/api/branding/logo", async (HttpRequest request, string? ext) =>
        {
            var auth = appServices.GetRequiredService<IAuthService>();
            var user = auth.CurrentUser;
            // Inactive users are refused even when admin. This runs before the body is read, so
            // refused callers never make the server buffer up to 5 MB.
            if (user is null || !user.IsActive
                || (!user.IsAdmin && !auth.HasPermission(user, "Settings.Manage")))
            {
                var t = appServices.GetRequiredService<JalneVik.Core.Interfaces.IStringLocalizer>();
                return Results.Json(new { Error = t.Get("Settings_Legacy_230") }, statusCode: 403);
            }

            if (string.IsNullOrWhiteSpace(ext))
            {
                return Results.BadRequest();
            }
            // Accepts "png" or ".png". A value like "PNG" becomes ".PNG" and matches
            // case-insensitively, but SaveLogoAsync gets the original casing.
            var normalizedExt = ext.StartsWith(".") ? ext : "." + ext;
            if (Array.IndexOf(AllowedExtensions, normalizedExt.ToLowerInvariant()) < 0)
            {
                return Results.BadRequest();
            }

            // 5 * 1024 * 1024 = 5,242,880 bytes; anything larger gets a 413 with a localized
            // message.
            var (bytes, tooLarge) = await RequestBodyLimits.ReadBoundedBytesAsync(request, 5 * 1024 * 1024);
            if (tooLarge)
            {
                var t = appServices.GetRequiredService<JalneVik.Core.Interfaces.IStringLocalizer>();
                return Results.Json(new { Error = t.Get("NetErr_FileTooLarge") }, statusCode: 413);
            }
            // An empty body is rejected rather than saved as a logo.
            if (bytes is null || bytes.Length == 0)
            {
                return Results.BadRequest();
            }
            var settings = appServices.GetRequiredService<ISettingsService>();
            var id = await settings.SaveLogoAsync(bytes, normalizedExt);
            return Results.Ok(new { Id = id });
        });

        // Serve a logo by filename. Public endpoint — no authentication
        // required so the auth page (and desktop app) can show the logo.
        // Only returns the logo file from our local app data branding folder.
        app.MapGet("/api/branding/{fileName}", (string fileName) =>
        {
            // Guard against path traversal and absolute paths.
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(new[] { '/', '\\' }) >= 0 || fileName.Contains("..") || Path.IsPathRooted(fileName))
            {
                return Results.BadRequest();
            }
            var dir = Path.Combine(AppFolders.LocalApplicationData, "JalneVik", "branding");
            var path = Path.Combine(dir, fileName);
            if (!File.Exists(path))
            {
                return Results.NotFound();
            }
            // These cases cover the same six extensions as AllowedExtensions; keep both lists in
            // step. Anything else is served as octet-stream.
            var contentType = Path.GetExtension(path).ToLowerInvariant() switch
            {
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".gif" => "image/gif",
                ".bmp" => "image/bmp",
                ".webp" => "image/webp",
                _ => "application/octet-stream"
            };
            // The whole file is read into memory on each request.
            return Results.File(File.ReadAllBytes(path), contentType);
        });
    }

    /// <summary>
    /// Entries are lowercase with a leading dot, matching the normalized form they are compared
    /// against.
    /// </summary>
    private static readonly string[] AllowedExtensions = { ".png", ".jpg", ".jpeg", ".webp", ".bmp", ".gif" };
}
