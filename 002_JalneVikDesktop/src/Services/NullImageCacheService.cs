/*
 * Resolves image paths without caching and copies uploads locally; both methods do their work
 * synchronously and return an already completed task.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalneVik.Application.Helpers;
using JalneVik.Core.Constants;

namespace JalneVik.Desktop.Services;

public class NullImageCacheService : IImageCacheService
{
    public Task<string> ResolveAndCacheAsync(string imagePath)
    {
        return Task.FromResult(PathResolver.Resolve(imagePath));
    }

    public Task<string> UploadAsync(string sourceFilePath)
    {
        var destinationFolder = Path.Combine(AppFolders.LocalApplicationData, "ProductImages");
        Directory.CreateDirectory(destinationFolder);
        // Naming the copy with a fresh GUID plus the source extension (photo.png becomes
        // <guid>.png) keeps repeated uploads of one file as separate copies.
        var destFilePath = Path.Combine(destinationFolder, $"{Guid.NewGuid()}{Path.GetExtension(sourceFilePath)}");
        File.Copy(sourceFilePath, destFilePath, true);
        return Task.FromResult(destFilePath);
    }
}
