/*
 * Stores uploaded images on local disk and serves them back by name. An upload names its type in
 * the ext query value, which must be one of five image extensions. The body is read under a 10 MB
 * cap and written to the images folder under a new GUID name, and that name is returned for later
 * GETs. A download refuses names with separators, "..", or a rooted form, then chooses the content
 * type from the file's extension.
 */
using Microsoft.AspNetCore.Http.Features;
using JalneVik.Core.Constants;
using JalneVik.Core.Interfaces;
using System;
using System.IO;
using System.Linq;

namespace JalneVik.Server;

internal static class ImageEndpoints
{
    private static readonly string[] AllowedExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };

    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // ext is not in the route, so it binds from the query string, while the body is read
        // directly from HttpRequest.
        app.MapPost("/api/images", async (HttpRequest request, string ext) =>
        {
            if (string.IsNullOrWhiteSpace(ext))
                return Results.BadRequest();

            // Both "png" and ".PNG" pass, since only the comparison is lowercased. The name saved
            // keeps the caller's case, as in ext=PNG becoming guid.PNG.
            var normalizedExt = ext.StartsWith(".") ? ext : "." + ext;

            if (Array.IndexOf(AllowedExtensions, normalizedExt.ToLowerInvariant()) < 0)
                return Results.BadRequest();

            // Enforced while reading, so a body without Content-Length is cut off before it is
            // buffered whole.
            var (bytes, tooLarge) = await RequestBodyLimits.ReadBoundedBytesAsync(
                request, 10 * 1024 * 1024);
            // Responds 413 with a message looked up by key in the localizer.
            if (tooLarge)
                return Results.Json(
                    new { error = appServices.GetRequiredService<IStringLocalizer>().Get("NetErr_FileTooLarge") },
                    statusCode: StatusCodes.Status413PayloadTooLarge);

            // A present but empty body is refused with 400.
            if (bytes == null || bytes.Length == 0)
                return Results.BadRequest();

            var imagesFolder = Path.Combine(AppFolders.LocalApplicationData, "JalneVik", "images");
            // This succeeds even if the folder is already there, so it can run on every upload.
            Directory.CreateDirectory(imagesFolder);

            // A fresh GUID per upload means two uploads never share a name and the caller's text
            // never becomes the file name.
            var fileName = $"{Guid.NewGuid()}{normalizedExt}";
            var filePath = Path.Combine(imagesFolder, fileName);

            await File.WriteAllBytesAsync(filePath, bytes);

            return Results.Ok(new { fileName = fileName });
        });

        app.MapGet("/api/images/{fileName}", (string fileName) =>
        {
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(new[] { '/', '\\' }) >= 0 || fileName.Contains("..") || Path.IsPathRooted(fileName))
            {
                return Results.BadRequest();
            }

            var imagesFolder = Path.Combine(AppFolders.LocalApplicationData, "JalneVik", "images");
            var path = Path.Combine(imagesFolder, fileName);

            if (!File.Exists(path))
            {
                return Results.NotFound();
            }

            // Lowercasing here lets guid.PNG be served as image/png. Any other extension falls
            // back to octet-stream.
            var ext = Path.GetExtension(path).ToLowerInvariant();
            string contentType = ext switch
            {
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".gif" => "image/gif",
                ".bmp" => "image/bmp",
                _ => "application/octet-stream"
            };

            // The whole file is loaded into memory before the response is sent.
            return Results.File(File.ReadAllBytes(path), contentType);
        });
    }
}
