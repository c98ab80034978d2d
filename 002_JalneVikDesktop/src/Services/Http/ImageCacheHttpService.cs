using System.Net.Http.Json;
using Serilog;
using JalneVik.Application.Helpers;
using JalneVik.Core.Constants;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Desktop implementation of IImageCacheService.
/// Resolves image paths into local cache files, downloading missing ones
/// from the server, and uploads local image files to the server.
/// </summary>
public class ImageCacheHttpService : IImageCacheService
{
    private readonly HttpClient _http;

    public ImageCacheHttpService(HttpClient http)
    {
        _http = http;
    }

    public async Task<string?> ResolveAndCacheAsync(string imagePath)
    {
        var resolved = PathResolver.Resolve(imagePath);
        if (string.IsNullOrEmpty(resolved)) return null;
        if (File.Exists(resolved)) return resolved;

        var fileName = Path.GetFileName(resolved);
        if (string.IsNullOrEmpty(fileName)) return null;

        try
        {
            var bytes = await _http.GetByteArrayAsync(
                $"api/images/{Uri.EscapeDataString(fileName)}");

            var cacheDir = Path.GetDirectoryName(resolved);
            if (!string.IsNullOrEmpty(cacheDir))
                Directory.CreateDirectory(cacheDir);

            await File.WriteAllBytesAsync(resolved, bytes);
            return resolved;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to download image {FileName} from server", fileName);
            return null;
        }
    }

    /// <summary>Loads file bytes and sends them to the server's cache/image endpoint.</summary>
    public async Task<string?> UploadAsync(string sourceFilePath)
    {
        var fileBytes    = await File.ReadAllBytesAsync(sourceFilePath);
        var extension    = Path.GetExtension(sourceFilePath);
        using var content = new ByteArrayContent(fileBytes);

        var response = await _http.PostAsync(
            $"api/images?ext={Uri.EscapeDataString(extension)}", content);
        await response.EnsureSuccess();

        var result = await response.Content
            .ReadFromJsonAsync<UploadResult>();

        if (string.IsNullOrEmpty(result?.FileName)) return null;

        // Mirror the file into the local persistent cache so the rest of
        // the session can resolve it without another round trip.
        var cacheDir = Path.Combine(AppFolders.LocalApplicationData, "JalneVik", "images_cache");
        Directory.CreateDirectory(cacheDir);
        var cachePath = Path.Combine(cacheDir, result.FileName);
        await File.WriteAllBytesAsync(cachePath, fileBytes);

        return cachePath;
    }

    private record UploadResult(string? FileName);
}
