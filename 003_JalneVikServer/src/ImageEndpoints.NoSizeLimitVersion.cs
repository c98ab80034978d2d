/*
 * Stores uploaded images as randomly named files under a JalneVik/images folder in the user's
 * local application data, and serves them back by name. An upload takes the raw request body plus
 * an extension from the query string. It returns the generated file name, which is the key the
 * download route expects.
 */
namespace JalneVik.Server;

internal static class ImageEndpoints
{
    /// <summary>
    /// Lowercased input is compared against this list, so entries must stay lowercase with leading
    /// dots.
    /// </summary>
    private static readonly string[] AllowedExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };

    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        app.MapPost("/api/images", async (HttpRequest request, string ext) =>
        {
            if (string.IsNullOrWhiteSpace(ext))
                return Results.BadRequest();

            // The dot is added if missing but case is kept: ext=JPG passes the check as .jpg, yet
            // the file is saved with a .JPG suffix.
            var normalizedExt = ext.StartsWith(".") ? ext : "." + ext;
            if (Array.IndexOf(AllowedExtensions, normalizedExt.ToLowerInvariant()) < 0)
                return Results.BadRequest();

            // The whole body is buffered in memory before anything is written, so an empty upload
            // is rejected without creating a file.
            using var ms = new MemoryStream();
            await request.Body.CopyToAsync(ms);
            var bytes = ms.ToArray();

            if (bytes.Length == 0)
                return Results.BadRequest();

            var imagesDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "JalneVik", "images");

            // CreateDirectory does nothing if the folder already exists, so it can run on every
            // upload.
            Directory.CreateDirectory(imagesDir);

            var fileName = $"{Guid.NewGuid()}{normalizedExt}";
            var filePath = Path.Combine(imagesDir, fileName);

            await File.WriteAllBytesAsync(filePath, bytes);

            return Results.Ok(new { fileName });
        });

        app.MapGet("/api/images/{fileName}", (string fileName) =>
        {
            // Names with a path separator, a '..' sequence or a rooted form are refused, so the
            // combined path stays a direct child of the images folder.
            if (string.IsNullOrWhiteSpace(fileName) || fileName.IndexOfAny(new[] { '/', '\\' }) >= 0 || fileName.Contains("..") || Path.IsPathRooted(fileName))
                return Results.BadRequest();

            var imagesDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "JalneVik", "images");

            var filePath = Path.Combine(imagesDir, fileName);

            if (!File.Exists(filePath))
                return Results.NotFound();

            // Lowercasing here lets uploads saved with an uppercase suffix, such as .JPG, still
            // map to image/jpeg. Unknown suffixes fall back to a generic binary type.
            var contentType = Path.GetExtension(filePath).ToLowerInvariant() switch
            {
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".gif" => "image/gif",
                ".bmp" => "image/bmp",
                _ => "application/octet-stream"
            };

            var bytes = File.ReadAllBytes(filePath);
            return Results.File(bytes, contentType);
        });
    }
}
